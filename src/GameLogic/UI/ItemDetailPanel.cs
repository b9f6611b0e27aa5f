/*
 * Shows a popup with the icon, description and action area for a single item, which may come in as
 * any of several data types. OnStart finds the shared controls once; OnShow then reads the object
 * in slot 0 of the VarStore, fills the icon, takes an item ID and a description, and picks a
 * sub-UI from that ID. A medal config for the ID selects the Collections sub-UI and anything else
 * selects Normal; the ID is handed to the sub-UI and to the drop-source button logic. Every close
 * request, whether from the mask, the close button or a sub-UI event, ends in a UIEVENT_CLOSE
 * dispatched by the panel.
 */
using System;
using Civilization.Core.Interface;
using Civilization.Core.UI;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Event;
using Civilization.Core.Event;
using Civilization.Core.Var;
using System.Collections.Generic;
using System.Collections;
using Civilization.GameLogic.Xml.Serializer;
using System.Text;
using UnityEngine;
using Civilization.GameLogic.Model;
using UnityEngine.UI.Extends;
using UnityEngine.UI;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Panel that resolves an item to an ID and description, then shows a matching sub-UI and an
    /// optional drop-source button.
    /// </summary>
    public class ItemDetailPanel : IPanel
    {
        public const int ON_USE_ITEM = 1000;

        #region member fields
        /// <summary>
        /// Button that opens the drop-source UI; ShowDrop decides whether it is visible for the
        /// current item.
        /// </summary>
        protected CButton mDropBtn;

        private CText mDescText;
        private CButton mBtnCancel;
        private CButton mBtnClose;

        /// <summary>
        /// Icon component added at runtime to the "UI/Item/PropItem" child; it stays null when that
        /// child is missing, so every use is null-checked.
        /// </summary>
        private PropItemBase mPropItem;

        /// <summary>
        /// Sub-UI created by SubUIFactory on each OnShow; it holds the action buttons and any
        /// quantity controls.
        /// </summary>
        private ItemSubUIBase mSubUI;

        /// <summary>
        /// ID of the item shown now; it is reset to empty at the start of each OnShow and read
        /// later by the click handler for the drop button.
        /// </summary>
        private string mStrItemID;

        #endregion

        public ItemDetailPanel()
            : base("ItemDetailPanel", true)
        {
        }

        public override void OnStart()
        {
            // PropItemBase is added here instead of being found, so the prefab child needs no such
            // component of its own; Init(null) readies it before SetData is called in OnShow.
            GameObject item = GetChild("UI/Item/PropItem");
            if (item != null)
            {
                mPropItem = item.AddComponent<PropItemBase>();
                mPropItem.Init(null);
            }

            mDescText = GetChild<CText>("UI/txtDesc");         

            // The full-screen mask and the close button share one handler, so a tap outside the
            // panel closes it the same way as the close button.
            mBtnCancel = GetChild<CButton>("Mask");
            mBtnCancel.onClick.AddListener(OnClickCancel);

            mBtnClose = GetChild<CButton>("UI/Close");
            mBtnClose.onClick.AddListener(OnClickCancel);

            // The drop button is only looked up here; its listener is attached per item in
            // ShowDrop.
            mDropBtn = GetChild<CButton>("UI/btnShowDrop");
        }

        public override void OnShow(VarStore varStore = null)
        {
            // The base class gets null rather than the incoming store, so only this method reads
            // the item data.
            base.OnShow(null);

            // 装备通过 AwardItemCellData 传进来, 材料通过 MaterialCard 传进来
            string desc = string.Empty;
            mStrItemID = string.Empty;
            // Only slot 0 selects the branch; each branch sets the icon, mStrItemID and desc for
            // its type. When the store is null or empty, both stay empty and the panel closes
            // below.
            if (varStore != null && varStore.GetCount() > 0)
            {
                if (varStore.GetObject(0) is MaterialCard)
                {
                    MaterialCard matCard = varStore.GetObject(0) as MaterialCard;
                    if (matCard != null)
                    {
                        if (mPropItem != null)
                        {
                            mPropItem.SetData(matCard);
                        }
                        mStrItemID = matCard.strID;
                        desc = HeroManager.Instance.GetDesc(matCard);
                    }
                }
                else if (varStore.GetObject(0) is AwardItemCellData)
                {
                    AwardItemCellData awardCell = varStore.GetObject(0) as AwardItemCellData;
                    if (awardCell != null)
                    {
                        if (mPropItem != null)
                        {
                            mPropItem.SetData(awardCell);
                        }
                        mStrItemID = awardCell.strID;
                        desc = HeroManager.Instance.GetDesc(awardCell);
                    }
                }
                else if (varStore.GetObject(0) is ClientActivityItem)
                {
                    ClientActivityItem item = varStore.GetObject(0) as ClientActivityItem;
                    if (item != null)
                    {
                        if (mPropItem != null)
                        {
                            mPropItem.SetData(item);
                        }
                        mStrItemID = item.ItemID;
                        desc = HeroManager.Instance.GetDesc(item);
                    }
                }
                else if (varStore.GetObject(0) is AwardItemData)
                {
                    AwardItemData item = varStore.GetObject(0) as AwardItemData;
                    if (item != null)
                    {
                        if (mPropItem != null)
                        {
                            mPropItem.SetData(item);
                        }
                        mStrItemID = item.ItemID;
                        desc = HeroManager.Instance.GetDesc(item);
                    }
                }
                else if (varStore.GetObject(0) is GernalRewardItemData)
                {
                    GernalRewardItemData item = varStore.GetObject(0) as GernalRewardItemData;
                    if (item != null)
                    {
                        if (mPropItem != null)
                        {
                            mPropItem.SetData(item);
                        }
                        mStrItemID = item.ItemID;
                        desc = HeroManager.Instance.GetDesc(item);
                    }
                }
                else if (varStore.GetObject(0) is HeroInfo)
                {
                    HeroInfo item = varStore.GetObject(0) as HeroInfo;
                    if (item != null)
                    {
                        if (mPropItem != null)
                        {
                            // For HeroInfo, DSuperItemInfo and DItemPropInfo, slot 1 holds an int
                            // that goes to the icon together with the item.
                            mPropItem.SetData(item, varStore.GetInt(1));
                        }
                        mStrItemID = item.ID;
                        desc = HeroManager.Instance.GetDesc(item);
                    }
                }
                else if (varStore.GetObject(0) is DSuperItemInfo)
                {
                    DSuperItemInfo item = varStore.GetObject(0) as DSuperItemInfo;
                    if (item != null)
                    {
                        if (mPropItem != null)
                        {
                            mPropItem.SetData(item, varStore.GetInt(1));
                        }
                        mStrItemID = item.ID;
                        desc = HeroManager.Instance.GetDesc(item);
                    }
                }
                else if (varStore.GetObject(0) is DItemPropInfo)
                {
                    DItemPropInfo item = varStore.GetObject(0) as DItemPropInfo;
                    if (item != null)
                    {
                        if (mPropItem != null)
                        {
                            mPropItem.SetData(item, varStore.GetInt(1));
                        }
                        mStrItemID = item.ID;
                        desc = HeroManager.Instance.GetDesc(item);
                    }
                }
                else if (varStore.GetObject(0) is DDrawRollsMainInfo)
                {
                    DDrawRollsMainInfo item = varStore.GetObject(0) as DDrawRollsMainInfo;
                    if (item != null)
                    {
                        if (mPropItem != null)
                        {
                            mPropItem.SetData(item);
                        }
                        // This type has no ID field used here, so its Name serves as the item ID
                        // for the medal lookup and the drop logic.
                        mStrItemID = item.Name;
                        desc = HeroManager.Instance.GetDesc(item);
                    }
                }

                else if (varStore.GetObject(0) is DFreeTalentItemInfo)
                {
                    DFreeTalentItemInfo item = varStore.GetObject(0) as DFreeTalentItemInfo;
                    if (item != null)
                    {
                        if (mPropItem != null)
                        {
                            // The icon is built from the ID alone with a fixed 1 as the second
                            // argument.
                            mPropItem.SetData(item.ID, 1);
                        }
                        mStrItemID = item.ID;
                        desc = HeroManager.Instance.GetDesc(item);
                    }
                }
                else if (varStore.GetObject(0) is General)
                {
                    General item = varStore.GetObject(0) as General;
                    if (mPropItem != null)
                    {
                        // The second argument here is true, unlike the int passed by the other
                        // two-argument branches.
                        mPropItem.SetData(item, true);
                    }
                    mStrItemID = item.strID;
                    desc = HeroManager.Instance.GetDesc(item);
                }
                
            }
            // An empty description asks the panel to close. The method does not return here, so
            // the sub-UI and drop steps below still run with the current mStrItemID.
            if (string.IsNullOrEmpty(desc))
            {
                DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE));
            }
            else
            {
                mDescText.text = desc;
            }

            ShowType showType = ShowType.Normal;
            DMedalInfoSer medalser = API.Serial.GetXmlSerializer<DMedalInfoSer>(string.Empty);
            // An item counts as a collection when the medal config has an entry for its ID. If the
            // serializer is missing or has no entry, the Normal layout is used.
            if (medalser != null && medalser.GetByConfigID(mStrItemID) != null)
            {
                showType = ShowType.Collections;
            }

            // The sub-UI gets the item ID as string slot 0, which ItemSubUIBase.Open reads into
            // mStrID.
            VarStore vars = VarStore.CreateVarStore();
            vars.AddString(mStrItemID);

            mSubUI = SubUIFactory(showType);
            if (mSubUI != null)
            {
                mSubUI.Open(vars);
            }
            ShowDrop(mStrItemID);
        }



        /// <summary>
        /// Maps a ShowType to the child object of the same name and wraps it in the matching sub-UI
        /// class. It returns null if that child is missing or the type has no case. A non-null
        /// sub-UI gets a listener that turns its UIEVENT_CLOSE into a close of this whole panel.
        /// </summary>
        protected ItemSubUIBase SubUIFactory(ShowType showType)
        {
            GameObject go = null;
            ItemSubUIBase iSubUI = null;
            switch (showType)
            {
                case ShowType.Collections:
                    go = GetChild("Collections");
                    if (go != null)
                    {
                        iSubUI = new Item_Collections(go);
                    }
                    break;
                case ShowType.Normal:
                    go = GetChild("Normal");
                    if (go != null)
                    {
                        iSubUI = new Item_Normal(go);
                    }
                    break;

            }

            if (iSubUI != null)
            {
                iSubUI.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnClickCancel);
            }
            return iSubUI;
        }

        //--------------------------  掉落 start -------------------------------
        private void ShowDrop(string id)
        {
            if (mDropBtn == null)
            {
                return;
            }
            mDropBtn.gameObject.SetActive(false);
            HeroSerializer ser = API.Serial.GetSerializer<HeroSerializer>();
            if (ser == null)
            {
                return;
            }
            HeroInfo itemInfo = ser.GetHeroInfoByHeroId(id);
            if (itemInfo == null)
            {
                return;
            }
            DHeroCardFragmentSer serXml = API.Serial.GetXmlSerializer<DHeroCardFragmentSer>(string.Empty);
            DRandTalentBookSer randBook = API.Serial.GetXmlSerializer<DRandTalentBookSer>(string.Empty);
            // Upgrade fragments, hero-card fragments and random talent books always show the
            // button; the checks run in this order and the first match wins.
            if (itemInfo.ID.Contains("UpgradeFragment"))
            {
                mDropBtn.gameObject.SetActive(true);
                // All old listeners are removed before adding one, so calling OnShow many times
                // leaves a single listener on the button.
                mDropBtn.onClick.RemoveAllListeners();
                mDropBtn.onClick.AddListener(OnClickShowDrop);
            }
            
            else if (serXml != null && serXml.GetByFragmentID(id) != null)
            {
                mDropBtn.gameObject.SetActive(true);
                mDropBtn.onClick.RemoveAllListeners();
                mDropBtn.onClick.AddListener(OnClickShowDrop);
            }
            else if (randBook != null && randBook.GetRandBookInfo(id) != null)
            {
                mDropBtn.gameObject.SetActive(true);
                mDropBtn.onClick.RemoveAllListeners();
                mDropBtn.onClick.AddListener(OnClickShowDrop);
            }
            else
            {
                // Any other item shows the button only if it has a drop group; for example,
                // DropGroupID 0 hides it and 12 shows it. The listener is attached either way.
                mDropBtn.gameObject.SetActive(itemInfo.DropGroupID == 0 ? false : true);
                mDropBtn.onClick.RemoveAllListeners();
                mDropBtn.onClick.AddListener(OnClickShowDrop);
            }
        }

        void OnClickShowDrop()
        {
            // The handler reads mStrItemID when clicked, not when the listener was added, so it
            // always uses the item shown last.
            if (mStrItemID == null)
            {
                return;
            }
            API.UITools.OnShowDropUI(mStrItemID);
        }
        //--------------------------  掉落 end   -------------------------------
        

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Frees the icon component and removes the listeners added in OnStart and ShowDrop. The
        /// drop button reference is cleared as well, so ShowDrop exits at once if it is called
        /// after this.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();

            if (mPropItem != null)
            {
                mPropItem.Destroy();
                mPropItem = null;
            }

            if (mBtnCancel != null)
            {
                mBtnCancel.onClick.RemoveListener(OnClickCancel);
            }

            if (mBtnClose != null)
            {
                mBtnClose.onClick.RemoveListener(OnClickCancel);
            }

            if (mDropBtn != null)
            {
                mDropBtn.onClick.RemoveAllListeners();
                mDropBtn = null;
            }
        }


        /// <summary>
        /// Matches the bubble-event listener signature so sub-UI close events can reuse the plain
        /// close handler.
        /// </summary>
        private void OnClickCancel(BubbleEventBase bEvent)
        {
            OnClickCancel();
        }
        private void OnClickCancel()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE));
        }

        private void OnClickOk()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE));
        }

        /// <summary>
        /// Shared base for the item sub-UIs: three action buttons, each of which closes by default,
        /// and an optional quantity selector in which the slider, input field and +/- buttons stay
        /// in step. Each control is optional; a missing child stays null and its handlers skip it.
        /// </summary>
        public class ItemSubUIBase : ISubUI
        {
            protected CButton mBtnRight;
            protected CButton mBtnMiddle;
            protected CButton mBtnLeft;

            protected UnityEngine.UI.Button mBtnMinus;
            protected UnityEngine.UI.Button mBtnAdd;
            protected UnityEngine.UI.Slider mNumSlider;
            protected CInputField mNumInputField;

            protected string mStrID;
            public ItemSubUIBase(GameObject go)
                : base(go,0,false,false)
            {

            }

            /// <summary>
            /// Takes the item ID from string slot 0 of the store; when the store is null or empty,
            /// mStrID keeps its earlier value.
            /// </summary>
            public override void Open(VarStore store)
            {
                base.Open(store);
                if (store != null && store.GetCount() > 0)
                {
                    mStrID = store.GetString(0);
                }

            }
            /// <summary>
            /// Sets the quantity range to 1 through the card's amount, starting at 1. For example,
            /// nAmount 7 gives a slider of 1..7 at 1 and input text "1". A null card leaves the
            /// controls unchanged.
            /// </summary>
            protected virtual void InitSlider(MaterialCard matCard)
            {
                if (matCard == null)
                {
                    return;
                }

                if (mNumSlider != null)
                {
                    mNumSlider.minValue = 1f;
                    mNumSlider.maxValue = matCard.nAmount;
                    mNumSlider.value = 1f;
                }

                if (mNumInputField != null)
                {
                    mNumInputField.text = 1.ToString();
                }

            }

            public override void Close()
            {
                base.Close();
            }

            public override void OnStart()
            {
                // Each control is looked up by a fixed child name and wired only if present, so
                // layouts without a quantity area work with the same class.
                mBtnRight = GetChild<CButton>("BtnRight");
                if (mBtnRight != null)
                {
                    mBtnRight.onClick.AddListener(OnClickRight);
                }

                mBtnMiddle = GetChild<CButton>("BtnMiddle");
                if (mBtnMiddle != null)
                {
                    mBtnMiddle.onClick.AddListener(OnClickMiddle);
                }

                 mBtnLeft = GetChild<CButton>("BtnLeft");
                if (mBtnLeft != null)
                {
                    mBtnLeft.onClick.AddListener(OnClickLeft);
                }
                
                mNumInputField = GetChild<CInputField>("InputField");
                if (mNumInputField != null)
                {
                    mNumInputField.onValueChanged.AddListener(OnInputFileChangeHandler);
                }

                mNumSlider = GetChild<Slider>("Slider");
                if (mNumSlider != null)
                {
                    mNumSlider.onValueChanged.AddListener(OnSliderDrag);
                }

                mBtnMinus = GetChild<UnityEngine.UI.Button>("BtnMinus");
                if (mBtnMinus != null)
                {
                    mBtnMinus.onClick.AddListener(OnClickMinus);
                }

                mBtnAdd = GetChild<UnityEngine.UI.Button>("BtnAdd");
                if (mBtnAdd != null)
                {
                    mBtnAdd.onClick.AddListener(OnClickAdd);
                }

            }

            /// <summary>
            /// Removes each listener added in OnStart and clears the reference, then calls the base
            /// teardown last.
            /// </summary>
            public override void OnDestroy()
            {
                if (mBtnRight != null)
                {
                    mBtnRight.onClick.RemoveListener(OnClickRight);
                    mBtnRight = null;
                }

                if (mBtnMiddle != null)
                {
                    mBtnMiddle.onClick.RemoveListener(OnClickMiddle);
                    mBtnMiddle = null;
                }

                if (mBtnLeft != null)
                {
                    mBtnLeft.onClick.RemoveListener(OnClickLeft);
                    mBtnLeft = null;
                }

                if (mNumInputField != null)
                {
                    mNumInputField.onValueChanged.RemoveListener(OnInputFileChangeHandler);
                    mNumInputField = null;
                }

                if (mNumSlider != null)
                {
                    mNumSlider.onValueChanged.RemoveListener(OnSliderDrag);
                    mNumSlider = null;
                }

                if (mBtnMinus != null)
                {
                    mBtnMinus.onClick.RemoveListener(OnClickMinus);
                    mBtnMinus = null;
                }

                if (mBtnAdd != null)
                {
                    mBtnAdd.onClick.RemoveListener(OnClickAdd);
                    mBtnAdd = null;
                }

                base.OnDestroy();
            }


            /// <summary>
            /// By default all three action buttons just dispatch UIEVENT_CLOSE; subclasses override
            /// them to add behaviour.
            /// </summary>
            protected virtual void OnClickRight()
            {
                DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE));
            }
            protected virtual void OnClickMiddle()
            {
                DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE));
                
            }
            protected virtual void OnClickLeft()
            {
                DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE));
                
            }


            /// <summary>
            /// Clamps typed input to the slider range and writes the value back, so the field shows
            /// the number actually used. For example, with maxValue 5, typing "9" sets the slider
            /// to 5 and the text to "5". An empty field is refilled with the maximum.
            /// </summary>
            protected virtual void OnInputFileChangeHandler(string vaule)
            {
                if (mNumSlider == null || mNumInputField == null)
                {
                    return;
                }
                if (!string.IsNullOrEmpty(vaule))
                {
                    int val = API.StringHelper.IntParse(vaule);
                    // The lower clamp here is 0, but the slider's own minValue (1 after
                    // InitSlider) is what applies to the value that is stored.
                    mNumSlider.value = Mathf.Clamp(val, 0, mNumSlider.maxValue);
                    mNumInputField.text = mNumSlider.value.ToString();
                }
                else
                {
                    mNumInputField.text = mNumSlider.maxValue.ToString();
                }
            }
            /// <summary>
            /// The slider value is cut to an int for display: 3.7 shows as "3".
            /// </summary>
            protected virtual void OnSliderDrag(float v)
            {
                if (mNumInputField != null)
                {
                    mNumInputField.text = ((int)v).ToString();
                }
            }
            /// <summary>
            /// Raises the quantity by one, but the slider never goes above maxValue: at value 5
            /// with max 5, num is 6 and the slider stays at 5.
            /// </summary>
            protected virtual void OnClickAdd()
            {
                if (mNumSlider != null && mNumInputField != null)
                {
                    float num = mNumSlider.value + 1f;
                    mNumSlider.value = num >= mNumSlider.maxValue ? mNumSlider.maxValue : num;
                    mNumInputField.text = num.ToString();
                }
            }
            /// <summary>
            /// Lowers the quantity by one with a floor of 1: at value 1, num is 0 and the slider
            /// stays at 1.
            /// </summary>
            protected virtual void OnClickMinus()
            {
                if (mNumSlider != null && mNumInputField != null)
                {
                    float num = mNumSlider.value - 1f;
                    mNumSlider.value = num < 1f ? 1f : num;
                    mNumInputField.text = num.ToString();
                }
            }

        }
        /// <summary>
        /// Default layout for items with no medal config; its left button only closes the panel.
        /// </summary>
        public class Item_Normal : ItemSubUIBase
        {
            public Item_Normal(GameObject go)
                :base(go)
            {

            }
            

            protected override void OnClickLeft()
            {
                DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE));
            }
        }

        /// <summary>
        /// Layout for items that have a medal config. It lists the medal's effect text in a looping
        /// scroll view.
        /// </summary>
        public class Item_Collections : ItemSubUIBase
        {
            protected LoopVerticalScrollRect mPropScroll;
            public Item_Collections(GameObject go)
                : base(go)
            {

            }

            /// <summary>
            /// Base OnStart runs first so the shared buttons and quantity controls are wired before
            /// the scroll view gets its cell class.
            /// </summary>
            public override void OnStart()
            {
                base.OnStart();
                mPropScroll = GetChild<LoopVerticalScrollRect>("PropScroll");
                if (mPropScroll != null)
                {
                    mPropScroll.SetCellClass<Coll_Detai_PropScrollCellClass>();
                }
            }
            protected override void OnClickLeft()
            {
                DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE));
            }

            /// <summary>
            /// Fills the scroll view with one description entry for the medal with ID mStrID. If
            /// the medal's buff is found, the entry shows the buff's description; if not, it shows
            /// the medal's own Desc text. It exits with the list unchanged when the serializer, the
            /// scroll view, the ID or the medal entry is missing.
            /// </summary>
            public override void Open(VarStore store)
            {
                base.Open(store);
                DMedalInfoSer medalser = API.Serial.GetXmlSerializer<DMedalInfoSer>(string.Empty);
                if (medalser == null)
                {
                    return;
                }
                if (mPropScroll != null && !string.IsNullOrEmpty(mStrID) && medalser != null)
                {
                    DMedalInfoInfo info = medalser.GetByConfigID(mStrID);
                    if (info != null)
                    {
                        BufferInfo buffeInfo = API.Buff.GetBufferInfo(info.buffID);
                        if (buffeInfo != null)
                        {
                            List<CollectionsPropData> props = new List<CollectionsPropData>();
                            props.Add(new CollectionsPropData(info.ConfigID, CollectionsPropData.Type.Desc, API.Text.GetBuffString(buffeInfo.BuffDes), UnityEngine.TextAnchor.MiddleLeft));
                            // Old cells are cleared before filling, so reopening for another medal
                            // does not keep the previous entries.
                            mPropScroll.ClearCells();
                            mPropScroll.SetObjectsToFill(new ArrayList(props));
                        }
                        else
                        {
                            List<CollectionsPropData> props = new List<CollectionsPropData>();
                            props.Add(new CollectionsPropData(info.ConfigID, CollectionsPropData.Type.Desc, API.Text.GetUIString(info.Desc), UnityEngine.TextAnchor.MiddleLeft));
                            mPropScroll.ClearCells();
                            mPropScroll.SetObjectsToFill(new ArrayList(props));
                        }
                        
                    }
                    

                }
            }
        }

        /// <summary>
        /// Chooses the sub-UI in SubUIFactory; each name matches the child object it uses.
        /// </summary>
        public enum ShowType
        {
            Normal,
            Collections
        }
    }
}
