/*
 * Shows a detail view for a single inventory item and lets the player use, equip, unequip, display
 * or look up the drop source of that item. OnShow reads a MaterialCard from slot 0 of the VarStore
 * and an optional General from slot 1, and picks a UseType from the item table, the
 * evolution-material table and the card type. SubUIFactory wraps the matching named child object
 * in an ItemUse_SubBase subclass and hands it the same store. The sub-views share the base logic
 * for the slider, buttons, drop button and icon, and each button either sends a use request or
 * opens another panel. Every path ends by dispatching UIEVENT_CLOSE, which the panel re-dispatches
 * as its own close event.
 */
using UnityEngine.UI.Extends;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using Civilization.Core.Event;
using System;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using Civilization.Core.Interface;
using Civilization.GameLogic.Xml.Serializer;
using HeroManager = Civilization.GameLogic.Service.HeroManager;

namespace Civilization.GameLogic.UI
{
    public class ItemUsePanel : IPanel
    {
        /// <summary>
        /// Public event id constant kept on the panel type; this class never dispatches it itself.
        /// </summary>
        public const int ON_USE_ITEM = 1000;

        /// <summary>
        /// Selects which sub-view SubUIFactory builds. OnShow sets the negative members and CantUse
        /// from the card type or as a default. The positive members come straight from the item
        /// table's UseOne value by cast, so a table value of 2 becomes Multie and 5 becomes UseTen.
        /// A value that matches no member makes the factory return null, and then no sub-view
        /// opens.
        /// </summary>
        public enum UseType
        {
            EquipMat = -4,
            UseEquip = -3,
            ShowEquip = -2,
            Collections = -1,
            CantUse = 0,
            OnlyOne = 1,
            Multie,
            HeroOnlyOne,
            HeroMultie,
            UseTen,
        }

        /// <summary>
        /// Background click area. A click closes the whole panel through OnClickClose.
        /// </summary>
        private CButton mMask;
        /// <summary>
        /// The sub-view built on the latest OnShow. It is replaced on each show.
        /// </summary>
        private ItemUse_SubBase mSubUI;

        private MaterialCard mMaterialCard;

        /// <summary>
        /// Passes the panel's prefab name to IPanel. The second argument is forwarded unchanged.
        /// </summary>
        public ItemUsePanel()
            : base("ItemUsePanel", true)
        {

        }

        /// <summary>
        /// Child lookups happen here, so they rely on the panel's object already existing when
        /// OnStart runs.
        /// </summary>
        public override void OnStart()
        {
            mMask = GetChild<CButton>("Mask");
            mMask.onClick.AddListener(OnClickClose);
        }

        /// <summary>
        /// The store is not passed on to base.OnShow. This method reads it and then hands the same
        /// store to the sub-view's Open. Nothing is opened unless slot 0 holds a MaterialCard.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(null);

            if (varStore != null
                && varStore.GetCount() > 0
                && varStore.GetObject(0) is MaterialCard)
            {
                // The serializer is fetched with an empty key. If it is missing, no sub-view is
                // built at all, even for medals or equipment.
                DItemPropInfoSer ser = API.Serial.GetXmlSerializer<DItemPropInfoSer>(string.Empty);

                MaterialCard matCard = varStore.GetObject(0) as MaterialCard;
                General hero = null;
                // Slot 1 is optional. Its presence only matters for equipment, where it switches
                // between showing and using the item.
                if (varStore.GetCount() > 1)
                    hero = varStore.GetObject(1) as General;
                if (matCard != null
                    && ser != null)
                {
                    UseType type = UseType.CantUse;
                    //道具表
                    DItemPropInfo propInfo = ser.GetItemConfigInfo(matCard.strID);
                    // An item found in the prop table takes its use type from that table. Only
                    // items that are not there fall back to the evolution-material lookup.
                    if (propInfo != null)
                    {
                        type = (UseType)propInfo.UseOne;
                    }
                    else
                    {
                        //进化材料表
                        DHeroEvoInfo evoInfo = DSerMgr.Ins.GetEvoInfoByConsumeID(matCard.strID);
                        if (evoInfo != null)
                        {
                            // Evolution materials with no prop-table entry are treated as
                            // single-use, so they get the OnlyOne view.
                            type = UseType.OnlyOne;
                        }
                    }
                    // The card-type checks run after the table lookups, so for medals, equipment
                    // and equipment materials they win over whatever the tables returned.
                    if (matCard.nCardType == HeroManager.Card_Type.ITEMTYPE_MEDAL) // 勋章
                    {
                        type = UseType.Collections;
                    }
                    else if (matCard.nCardType == HeroManager.Card_Type.ITEMTYPE_EQUIPMENT) // 装备
                    {
                        // Example: an equipment card opened from the bag with no hero in slot 1
                        // gets ShowEquip. The same card opened with a hero gets UseEquip, which
                        // offers unequip.
                        if (hero == null)
                            type = UseType.ShowEquip;
                        else
                            type = UseType.UseEquip;
                    }
                    else if (matCard.nCardType == HeroManager.Card_Type.ITEMTYPE_EQUIPMENT_COMPOSE) // 装备材料
                    {
                        type = UseType.EquipMat;
                    }
                    // The factory result may be null when the child object is missing or the type
                    // is not handled. In that case the panel shows without any sub-view.
                    mSubUI = SubUIFactory(type);
                    if (mSubUI != null)
                    {
                        mSubUI.Open(varStore);
                    }
                }
            }
        }

        /// <summary>
        /// Maps each UseType to a child GameObject by name and wraps it in the matching subclass.
        /// Several types share a child: OnlyOne and HeroOnlyOne both use "OnlyOne", and Multie and
        /// HeroMultie both use "UseMultie". A missing child yields null instead of throwing.
        /// </summary>
        protected ItemUse_SubBase SubUIFactory(UseType useType)
        {
            GameObject go = null;
            ItemUse_SubBase subUI = null;
            switch (useType)
            {
                case UseType.EquipMat:
                    go = GetChild("EquipMat");
                    if (go != null)
                    {
                        subUI = new ItemUse_EquipMat(go);
                    }
                    break;
                case UseType.UseEquip:
                    go = GetChild("UseEquip");
                    if (go != null)
                    {
                        subUI = new ItemUse_UseEquip(go);
                    }
                    break;
                case UseType.ShowEquip:
                    go = GetChild("ShowEquip");
                    if (go != null)
                    {
                        subUI = new ItemUse_ShowEquip(go);
                    }
                    break;
                case UseType.Collections:
                    go = GetChild("Collections");
                    if (go != null)
                    {
                        subUI = new ItemUse_Collections(go);
                    }
                    break;
                case UseType.CantUse:
                    go = GetChild("CantUse");
                    if (go != null)
                    {
                        subUI = new ItemUse_CantUse(go);
                    }
                    break;
                // Hero-only items can be used only while the hero card info panel state is
                // running. From anywhere else they fall back to the CantUse view.
                case UseType.HeroOnlyOne:
                    if (API.UIService.StateRunning<HeroCardInfoPanelService>())
                    {
                        go = GetChild("OnlyOne");
                        if (go != null)
                        {
                            subUI = new ItemUse_OnlyOne(go);
                        }
                    }
                    else
                    {
                        go = GetChild("CantUse");
                        if (go != null)
                        {
                            subUI = new ItemUse_CantUse(go);
                        }
                    }                   
                    break;
                case UseType.OnlyOne:
                    go = GetChild("OnlyOne");
                    if (go != null)
                    {
                        subUI = new ItemUse_OnlyOne(go);
                    }
                    break;
                // Same rule as HeroOnlyOne, but the allowed case opens the multi-quantity view.
                case UseType.HeroMultie:
                    if (API.UIService.StateRunning<HeroCardInfoPanelService>())
                    {
                        go = GetChild("UseMultie");
                        if (go != null)
                        {
                            subUI = new ItemUse_Multie(go);
                        }
                    }
                    else
                    {
                        go = GetChild("CantUse");
                        if (go != null)
                        {
                            subUI = new ItemUse_CantUse(go);
                        }
                    }                   
                    break;
                case UseType.Multie:
                    go = GetChild("UseMultie");
                    if (go != null)
                    {
                        subUI = new ItemUse_Multie(go);
                    }
                    break;
                case UseType.UseTen:
                    go = GetChild("UseTen");
                    if (go != null)
                    {
                        subUI = new ItemUse_UseTen(go);
                    }
                    break;
            }
            // Subscribing here lets every sub-view close the panel. Its UIEVENT_CLOSE reaches
            // OnClickClose(BubbleEventBase), which dispatches the panel's own close event.
            if (subUI != null)
            {
                subUI.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnClickClose);
            }
            return subUI;
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Removes the mask listener added in OnStart and drops the reference. It does not touch
        /// mSubUI.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            if (mMask != null)
            {
                mMask.onClick.RemoveListener(OnClickClose);
                mMask = null;
            }
        }

        /// <summary>
        /// Adapter with the event-handler signature, so a close from a sub-view and a click on the
        /// mask end in the same panel-level close.
        /// </summary>
        private void OnClickClose(BubbleEventBase bEvent)
        {
            OnClickClose();
        }

        private void OnClickClose()
        {
            UIEvent evt = new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null);
            DispatchEvent(evt);
        }

        /// <summary>
        /// Shared behaviour for every item sub-view. OnStart looks up the optional child widgets
        /// and wires their listeners, Open fills them from the VarStore, and OnDestroy unwires them
        /// and returns the pooled hero item. Subclasses change behaviour mainly by overriding the
        /// three button handlers and Open.
        /// </summary>
        public class ItemUse_SubBase : ISubUI
        {
            /// <summary>
            /// Drop-source button. ShowDrop decides whether it is visible and which handler it has.
            /// </summary>
            protected CButton mDropBtn;
            
            /// <summary>
            /// Each of the three buttons is looked up three times under the same name: as a button,
            /// as a RectTransform for moving it, and as its Text child for relabelling.
            /// </summary>
            protected CButton mBtnRight;
            protected CButton mBtnMiddle;
            protected CButton mBtnLeft;
            protected RectTransform mRectTransBtnRight;
            protected RectTransform mRectTransBtnMiddle;
            protected RectTransform mRectTransBtnLeft;
            protected CText mTextBtnRight;
            protected CText mTextBtnMiddle;
            protected CText mTextBtnLeft;

            /// <summary>
            /// Quantity controls. The slider holds the chosen count, and the input field mirrors it
            /// as text.
            /// </summary>
            protected Button mBtnMinus;
            protected Button mBtnAdd;
            protected Slider mNumSlider;
            protected CInputField mNumInputField;
            protected CText mTitleText;
            protected CText mDescText;
            protected CButton mBtnClose;
            protected CText mTipText;

            /// <summary>
            /// Component of the dynamically loaded item icon. It is set by OnLoadedPropItem and
            /// destroyed in OnDestroy.
            /// </summary>
            protected PropItemBase mPropItem;
            protected GameObject mpropItemGo;
            /// <summary>
            /// Pooled HeroItem taken from API.CommonUI in OnStart and pushed back in OnDestroy.
            /// </summary>
            protected HeroItem mMatItem;

            /// <summary>
            /// Item and optional hero taken from slots 0 and 1 of the store in Open. The click
            /// handlers read them afterwards.
            /// </summary>
            protected MaterialCard mMaterialCard;
            protected General mHeroUsing;

            public ItemUse_SubBase(GameObject go):base(go)
            {

            }

            /// <summary>
            /// Runs after base.Open, so OnStart's lookups are expected to be done. Every step is
            /// skipped for an empty or null store.
            /// </summary>
            public override void Open(VarStore store)
            {
                base.Open(store);
                if (store != null
                    && store.GetCount() > 0)
                {
                    mMaterialCard = store.GetObject(0) as MaterialCard;
                    if (store.GetCount() > 1)
                    {
                        mHeroUsing = store.GetObject(1) as General;
                    }

                    // The slider is set up before the serializer check, so the quantity range is
                    // reset even when the item table is unavailable.
                    InitSlider(mMaterialCard);

                    DItemPropInfoSer ser = API.Serial.GetXmlSerializer<DItemPropInfoSer>(string.Empty);

                    if (mMaterialCard != null
                        && ser != null)
                    {
                        ShowDrop(mMaterialCard.strID);
                        // The icon loads asynchronously. Its component is only available to this
                        // class once OnLoadedPropItem is called back.
                        API.CommonUI.DynamicLoadPropItem(mpropItemGo, mMaterialCard.strID, mMaterialCard.nAmount, OnPropItemClick, OnLoadedPropItem);
                    }
                    if (mDescText != null)
                    {
                        mDescText.text = HeroManager.Instance.GetDesc(mMaterialCard.strID);
                    }
                }               
            }


            /// <summary>
            /// Icon click only acts on evolution cards. It finds the evolution entry consuming this
            /// item and the hero it produces, and opens that hero's info panel as a preview. Other
            /// card types do nothing.
            /// </summary>
            private void OnPropItemClick()
            {
                if (mMaterialCard == null)
                    return;
                var heroSer = API.Serial.GetSerializer<Lanuch.Serializer.HeroSerializer>();

                HeroManager.Card_Type type = mMaterialCard.nCardType;
                if (type == HeroManager.Card_Type.EvolveCard) // 进化卡
                {
                    DHeroEvoInfo leoEvoInfo = DSerMgr.Ins.GetEvoInfoByConsumeID(mMaterialCard.strID);
                    if (leoEvoInfo != null && heroSer != null)
                    {
                        Lanuch.Serializer.HeroInfo info = heroSer.GetHeroInfoByHeroId(leoEvoInfo.NewHeroID);
                        if (info != null)
                        {
                            // A General is built only for display, and the store passes it with
                            // the int 2 to the hero info panel exactly as given.
                            General heroCard = new General(info, true,1);
                            VarStore varStore = VarStore.CreateVarStore();
                            varStore.AddObject(heroCard);
                            varStore.AddInt(2);
                            API.UIService.Open<NewHeroCardInfoPanelSvr>(varStore);
                        }                        
                    }
                }
            }

            private void OnLoadedPropItem(GameObject go)
            {
                if (go == null)
                    return;

                mPropItem = go.GetComponent<PropItemBase>();
            }

            /// <summary>
            /// Sets the quantity range to 1..nAmount and starts at 1. Example: an item stack of 7
            /// gives min 1, max 7, value 1 and input text "1".
            /// </summary>
            protected virtual void InitSlider(MaterialCard matCard)
            {
                if (matCard == null)
                {
                    return;
                }
                if (mNumSlider != null)
                {
                    mNumSlider.minValue = 1;
                    mNumSlider.maxValue = matCard.nAmount;
                    mNumSlider.value = 1;
                }
                if (mNumInputField != null)
                {
                    mNumInputField.text = (1).ToString();
                }
            }

            public override void Close()
            {
                base.Close();
            }

            /// <summary>
            /// Every lookup is optional, and a listener is added only when its widget exists, so a
            /// sub-view prefab can leave out any control.
            /// </summary>
            public override void OnStart()
            {
                mDropBtn = GetChild<CButton>("btnShowDrop");
                mpropItemGo = GetChild("Item");
                mDescText = GetChild<CText>("txtDesc");
                mBtnClose = GetChild<CButton>("Close");
                if (mBtnClose != null)
                {
                    mBtnClose.onClick.AddListener(OnClickClose);
                }
                mTitleText = GetChild<CText>("Title");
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
                mRectTransBtnRight = GetChild<RectTransform>("BtnRight");
                mRectTransBtnMiddle = GetChild<RectTransform>("BtnMiddle");
                mRectTransBtnLeft = GetChild<RectTransform>("BtnLeft");

                mTextBtnRight = GetChild<CText>("BtnRight/Text");
                mTextBtnMiddle = GetChild<CText>("BtnMiddle/Text");
                mTextBtnLeft = GetChild<CText>("BtnLeft/Text");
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
                mBtnMinus = GetChild<Button>("BtnMinus");
                if (mBtnMinus != null)
                {
                    mBtnMinus.onClick.AddListener(OnClickMinus);
                }
                mBtnAdd = GetChild<Button>("BtnAdd");
                if (mBtnAdd != null)
                {
                    mBtnAdd.onClick.AddListener(OnClickAdd);
                }
                mTipText = GetChild<CText>("Tip");

                // The null check keeps a second OnStart from taking another pooled item and losing
                // the first one.
                if (mMatItem == null)
                {
                    GameObject nItemGo = GetChild("MatItem");
                    if (nItemGo != null)
                    {
                        mMatItem = API.CommonUI.PopHeroItem(nItemGo.transform);
                    }
                }
            }

            /// <summary>
            /// Undoes OnStart in reverse spirit: returns the pooled item, removes each listener and
            /// destroys the loaded icon before base.OnDestroy runs.
            /// </summary>
            public override void OnDestroy()
            {
                if (mMatItem != null)
                {
                    API.CommonUI.PushHeroItem(mMatItem);
                    mMatItem = null;
                }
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
                if (mPropItem != null)
                {
                    mPropItem.Destroy();
                    mPropItem = null;
                }
                if (mDropBtn != null)
                {
                    // RemoveAllListeners rather than a single removal, because ShowDrop adds
                    // OnClickShowDrop itself on every Open.
                    mDropBtn.onClick.RemoveAllListeners();
                    mDropBtn = null;
                }
                if (mBtnClose != null)
                {
                    mBtnClose.onClick.RemoveListener(OnClickClose);
                    mBtnClose = null;
                }
                base.OnDestroy();
            }
            /// <summary>
            /// Closing from a sub-view only dispatches the event. The panel's listener added in
            /// SubUIFactory turns it into a panel close.
            /// </summary>
            private void OnClickClose()
            {
                UIEvent evt = new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null);
                DispatchEvent(evt);
            }

            /// <summary>
            /// Reads mMaterialCard without a null check, so it relies on Open having stored a card.
            /// Draw boxes, evolution cards and training cards are sent to their own panels. Every
            /// other item sends a use request for quantity 1. Each branch ends with a close event.
            /// </summary>
            protected virtual void UseOne()
            {
                if (mMaterialCard.nCardType == HeroManager.Card_Type.Lottery 
                    || mMaterialCard.nCardType == HeroManager.Card_Type.WorldLottery 
                    || mMaterialCard.nCardType == HeroManager.Card_Type.HeroPacket 
                    || mMaterialCard.nCardType == HeroManager.Card_Type.HeroEvoPacket
                    )// 普通抽卡箱，称号抽卡箱, 武将礼包
                {
                    OnOpenDrawRolls();
                }
                else if (mMaterialCard.nCardType == HeroManager.Card_Type.EvolveCard) // 进化卡
                {
                    OnOpenHeroEvoPanel();
                }
                else if (mMaterialCard.nCardType == HeroManager.Card_Type.HeroTraining) // 特训卡
                {
                    OnOpenHeroSTrain();
                }

                else
                {
                    MaterialInfoService mService = API.DataService.Get<MaterialInfoService>();
                    if (mService != null)
                    {
                        mService.SendUseItem(mMaterialCard.strID, 1, string.Empty);
                    }

                    UIEvent evt = new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null);
                    DispatchEvent(evt);
                }
            }

            /// <summary>
            /// Looks up the item's draw-box config and opens the shared draw panel with it. The
            /// close event is dispatched even when that config serializer is missing, but not when
            /// no card is set.
            /// </summary>
            protected void OnOpenDrawRolls()
            {
                if (mMaterialCard == null)
                {
                    return;
                }

                if (DSerMgr.Ins.SuperItemSer != null
                    && mMaterialCard != null)
                {
                    DSuperItemInfo info = DSerMgr.Ins.SuperItemSer.GetItemConfigInfo(mMaterialCard.strID);
                    VarStore varStore = VarStore.CreateVarStore();
                    varStore.AddObject(info);
                    API.UIService.Open<CommonDrawRollsPanelService>(varStore);
                }
                
                UIEvent evt = new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null);
                DispatchEvent(evt);   
            }

            /// <summary>
            /// Only closes the sub-view, and only when a card is set. No draw panel is opened here.
            /// </summary>
            protected void OnOpenWroldDrawRolls()
            {
                if (mMaterialCard == null)
                {
                    return;
                }
                UIEvent evt = new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null);
                DispatchEvent(evt);
            }

            /// <summary>
            /// Hands the card itself to the hero evolution panel and then closes.
            /// </summary>
            private void OnOpenHeroEvoPanel()
            {
                if (mMaterialCard == null)
                {
                    return;
                }
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddObject(mMaterialCard);
                API.UIService.Open<HeroEvoPanelService>(varStore);

                UIEvent evt = new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null);
                DispatchEvent(evt);   
            }

            /// <summary>
            /// Opens the training panel without passing the item, then closes.
            /// </summary>
            private void OnOpenHeroSTrain()
            {
                if (mMaterialCard == null)
                    return;
                API.UIService.Open<STrainGeneralPanelService>();

                UIEvent evt = new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null);
                DispatchEvent(evt);
            }

            /// <summary>
            /// The default for all three buttons is to close. Subclasses override the one that
            /// performs their action.
            /// </summary>
            protected virtual void OnClickRight()
            {
                OnClickClose();
            }

            protected virtual void OnClickMiddle()
            {
                OnClickClose();
            }

            protected virtual void OnClickLeft()
            {
                OnClickClose();
            }

            /// <summary>
            /// Keeps the text and the slider consistent. Example: with max 7, typing "12" clamps to
            /// 7, the slider becomes 7 and the text is rewritten to "7". Typing "0" clamps to 0,
            /// but the slider's own minimum of 1 holds, so the text becomes "1". Clearing the field
            /// fills it with the maximum.
            /// </summary>
            protected virtual void OnInputFileChangeHandler(string vaule)
            {
                if (mNumSlider == null || mNumInputField == null)
                    return;
                if (!string.IsNullOrEmpty(vaule))
                {
                    int num = API.StringHelper.IntParse(vaule);
                    mNumSlider.value = Mathf.Clamp(num, 0, mNumSlider.maxValue);
                    mNumInputField.text = mNumSlider.value.ToString();
                }
                else
                {
                    mNumInputField.text = mNumSlider.maxValue.ToString();
                }
            }

            /// <summary>
            /// The slider value is truncated to int for display. Example: a value of 3.0 shows "3".
            /// </summary>
            protected virtual void OnSliderDrag(float v)
            {
                if (mNumInputField != null)
                {
                    mNumInputField.text = ((int)v).ToString();
                }
            }

            /// <summary>
            /// Raises the slider by 1, with the slider capped at maxValue.
            /// </summary>
            protected virtual void OnClickAdd()
            {
                if (mNumSlider != null && mNumInputField != null)
                {
                    float v = mNumSlider.value + 1;
                    mNumSlider.value = v >= mNumSlider.maxValue ? mNumSlider.maxValue : v;
                    mNumInputField.text = v.ToString();
                }
            }

            /// <summary>
            /// Lowers the slider by 1, with the slider kept at 1 or above.
            /// </summary>
            protected virtual void OnClickMinus()
            {
                if (mNumSlider != null && mNumInputField != null)
                {
                    float v = mNumSlider.value - 1;
                    mNumSlider.value = v < 1 ? 1 : v;
                    mNumInputField.text = v.ToString();
                }
            }

            /// <summary>
            /// The button is hidden first, and stays hidden when the hero serializer or the item's
            /// hero info is missing. The first three branches always show the button and reset its
            /// listeners: upgrade fragments by id, entries in the hero fragment table and entries
            /// in the random talent book table. Any other item shows the button only when its
            /// DropGroupID is non-zero.
            /// </summary>
            private void ShowDrop(string id)
            {
                if (mDropBtn == null)
                    return;
                mDropBtn.gameObject.SetActive(false);
                Lanuch.Serializer.HeroSerializer heroService = API.Serial.GetSerializer<Lanuch.Serializer.HeroSerializer>();
                if (heroService == null)
                    return;

                Lanuch.Serializer.HeroInfo info = heroService.GetHeroInfoByHeroId(id);
                if (info == null)
                    return;

                DHeroCardFragmentSer ser = API.Serial.GetXmlSerializer<DHeroCardFragmentSer>(string.Empty);
                DRandTalentBookSer sers = API.Serial.GetXmlSerializer<DRandTalentBookSer>(string.Empty);

                if (info.ID.Contains("UpgradeFragment"))
                {
                    mDropBtn.gameObject.SetActive(true);
                    mDropBtn.onClick.RemoveAllListeners();
                    mDropBtn.onClick.AddListener(OnClickShowDrop);
                }
                //处理武将碎片协同 
                else if (ser != null && ser.GetByFragmentID(id) != null)
                {
                    mDropBtn.gameObject.SetActive(true);
                    mDropBtn.onClick.RemoveAllListeners();
                    mDropBtn.onClick.AddListener(OnClickShowDrop);
                }
                else if (sers != null && sers.GetRandBookInfo(id) != null)
                {
                    mDropBtn.gameObject.SetActive(true);
                    mDropBtn.onClick.RemoveAllListeners();
                    mDropBtn.onClick.AddListener(OnClickShowDrop);
                }
                else
                {
                    mDropBtn.gameObject.SetActive(info.DropGroupID != 0);
                    mDropBtn.onClick.AddListener(OnClickShowDrop);
                }

            }
            /// <summary>
            /// Opens the drop-source UI for the current item id.
            /// </summary>
            private void OnClickShowDrop()
            {
                if (mMaterialCard == null)
                    return;
               API.UITools.OnShowDropUI(mMaterialCard.strID);
            }
        }

        /// <summary>
        /// View for items that have no use action. Its left button only closes.
        /// </summary>
        public class ItemUse_CantUse : ItemUse_SubBase
        {
            public ItemUse_CantUse(GameObject go) : base(go)
            {

            }
            protected override void OnClickLeft()
            {
                UIEvent evt = new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null);
                DispatchEvent(evt);
            }
        }


        /// <summary>
        /// Single-use view. The left button runs the shared UseOne dispatch.
        /// </summary>
        public class ItemUse_OnlyOne : ItemUse_SubBase
        {
            public ItemUse_OnlyOne(GameObject go)
                : base(go)
            {

            }
            protected override void OnClickLeft()
            {
                UseOne();
            }
        }

        /// <summary>
        /// Multi-use view. The left button sends the slider's quantity truncated to int. Example:
        /// slider at 4 sends SendUseItem(id, 4, empty string). Nothing is sent when there is no
        /// card or no slider.
        /// </summary>
        public class ItemUse_Multie : ItemUse_SubBase
        {
            public ItemUse_Multie(GameObject go) : base(go)
            {

            }

            protected override void OnClickLeft()
            {
                if (mMaterialCard == null || mNumSlider == null)
                    return;
                MaterialInfoService mService = API.DataService.Get<MaterialInfoService>();
                if (mService != null)
                {
                    mService.SendUseItem(mMaterialCard.strID, (int)mNumSlider.value, string.Empty);
                }

                UIEvent evt = new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null);
                DispatchEvent(evt);
            }
        }

        /// <summary>
        /// Offers both options: the middle button uses exactly 10 in one request, and the left
        /// button goes through UseOne like the single-use view.
        /// </summary>
        public class ItemUse_UseTen : ItemUse_SubBase
        {
            public ItemUse_UseTen(GameObject go)
                : base(go)
            {

            }
            protected override void OnClickMiddle()
            {
                if (mMaterialCard == null)
                    return;
                MaterialInfoService mService = API.DataService.Get<MaterialInfoService>();
                if (mService != null)
                {
                    mService.SendUseItem(mMaterialCard.strID, 10, string.Empty);
                }

                UIEvent evt = new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null);
                DispatchEvent(evt);
            }

            protected override void OnClickLeft()
            {
                UseOne();
            }


        }

        /// <summary>
        /// Medal view. It lists the medal's effect text, relabels the left button and opens the
        /// collections panel from it.
        /// </summary>
        public class ItemUse_Collections : ItemUse_SubBase
        {
            protected CText mSenderTxt;
            protected LoopVerticalScrollRect mPropScroll;

            protected DMedalInfoInfo mMedalInfo;
            
            public ItemUse_Collections(GameObject go)
                : base(go)
            {

            }

            public override void OnStart()
            {
                base.OnStart();

                // Both lookups are optional. The scroll is given its cell class before Open fills
                // it.
                mSenderTxt = GetChild<CText>("Sender");
                mPropScroll = GetChild<LoopVerticalScrollRect>("PropScroll");
                if (mPropScroll != null)
                {
                    mPropScroll.SetCellClass<Coll_Detai_PropScrollCellClass>();
                }
            }

            /// <summary>
            /// The early return when the medal serializer is missing also skips the button label
            /// and layout changes below. A medal with buff info shows one row holding the buff
            /// description. Otherwise it shows one row holding the medal's own description text.
            /// </summary>
            public override void Open(VarStore store)
            {
                base.Open(store);

                DMedalInfoSer ser = API.Serial.GetXmlSerializer<DMedalInfoSer>(string.Empty);
                if (ser == null)
                    return;

                if (mPropScroll != null
                    && mMaterialCard != null
                    && ser != null)
                {
                    DMedalInfoInfo info = ser.GetByConfigID(mMaterialCard.strID);
                    if (info != null)
                    {
                        mMedalInfo = info;
                        Lanuch.Serializer.BufferInfo bufinfo = API.Buff.GetBufferInfo(info.buffID);
                        if(bufinfo != null)
                        {
                            List<CollectionsPropData> propList = new List<CollectionsPropData>();
                            propList.Add(new CollectionsPropData(info.ConfigID, CollectionsPropData.Type.Desc, API.Text.GetBuffString(bufinfo.BuffDes), TextAnchor.MiddleLeft));

                            // Old cells are cleared before filling, so reopening shows only the
                            // current medal's row.
                            mPropScroll.ClearCells(false);
                            mPropScroll.SetObjectsToFill(new ArrayList(propList));
                        }
                        else
                        {
                            List<CollectionsPropData> propList = new List<CollectionsPropData>();
                            propList.Add(new CollectionsPropData(info.ConfigID, CollectionsPropData.Type.Desc, API.Text.GetUIString(info.Desc), TextAnchor.MiddleLeft));

                            mPropScroll.ClearCells(false);
                            mPropScroll.SetObjectsToFill(new ArrayList(propList));
                        }
                    }
                }
                if (mTextBtnLeft != null)
                {
                    mTextBtnLeft.text = API.Text.GetUIString("UI_DisplayCollections");
                }

                if (mSenderTxt != null)
                {
                    mSenderTxt.gameObject.SetActive(false);
                }
                // Both buttons are moved to y = -150 while keeping their x, since this view
                // repositions them compared with the other sub-views.
                if (mRectTransBtnLeft != null)
                {
                    mRectTransBtnLeft.anchoredPosition = new Vector2(mRectTransBtnLeft.anchoredPosition.x, -150);
                }
                if (mRectTransBtnRight != null)
                {
                    mRectTransBtnRight.anchoredPosition = new Vector2(mRectTransBtnRight.anchoredPosition.x, -150);
                }
            }

 
            /// <summary>
            /// Opens the collections panel at this medal's config id only when Open found the
            /// medal. It always closes afterwards.
            /// </summary>
            protected override void OnClickLeft()
            {
                if (mMedalInfo != null)
                {
                    VarStore varStore = VarStore.CreateVarStore();
                    varStore.AddString(mMedalInfo.ConfigID);
                    API.UIService.Open<CollectionsPanelService>(varStore);
                }

                UIEvent evt = new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null);
                DispatchEvent(evt);
            }
        }

        /// <summary>
        /// Shared equipment view. It fills a detail list from the equipment effect table. Its left
        /// button opens the compound panel with the card, the hero from slot 1 (possibly null) and
        /// true.
        /// </summary>
        public class ItemUse_EquipBase : ItemUse_SubBase
        {
            protected LoopVerticalScrollRect mPropScroll;
            
            public ItemUse_EquipBase(GameObject go)
                : base(go)
            {

            }

            public override void OnStart()
            {
                base.OnStart();
                mPropScroll = GetChild<LoopVerticalScrollRect>("Detail/PropScroll");
                if (mPropScroll != null)
                {
                    mPropScroll.SetCellClass<EquipDetailCell>();
                }
            }

            /// <summary>
            /// base.OnDestroy runs first, and the scroll cells are cleared afterwards.
            /// </summary>
            public override void OnDestroy()
            {
                base.OnDestroy();
                if (mPropScroll != null)
                {
                    mPropScroll.ClearCells(false);
                    mPropScroll = null;
                }
            }

            protected override void OnClickLeft()
            {
                if (mMaterialCard != null)
                {
                    VarStore varStore = VarStore.CreateVarStore();
                    varStore.AddObject(mMaterialCard);
                    varStore.AddObject(mHeroUsing);
                    varStore.AddBool(true);
                    API.UIService.Open<EquipCompoundPanelService>(varStore);
                }

                UIEvent evt = new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null);
                DispatchEvent(evt);
            }

            public override void Open(VarStore store)
            {
                base.Open(store);
                if (mMaterialCard != null)
                {
                    ShowEquipDetail(mMaterialCard);
                }
            }

            /// <summary>
            /// Expects mPropScroll to have been found in OnStart, because it is used without a
            /// check once effect info exists. The row list is one title, one wear-level row and
            /// then one row per ListDes entry. Example: two ListDes entries give four rows.
            /// </summary>
            private void ShowEquipDetail(General matCard)
            {
                if (matCard == null)
                    return;

                if (mMatItem != null)
                {
                    mMatItem.SetData(mMaterialCard, false);
                    // The level label on the item display is cleared, so it shows no level.
                    mMatItem.SetLv(string.Empty);
                }

                DEquipmentEffectSer ser = API.Serial.GetXmlSerializer<DEquipmentEffectSer>(string.Empty);
                if (ser == null)
                    return;
                string id = matCard.strID;
                DEquipmentEffectInfo info = ser.GetByID(id);
                if (info == null)
                    return;

                if (mTipText != null)
                {
                    mTipText.text = API.Text.GetUIString("UI_Equip17", info.WearLevel.ToString()); 
                }

                List<EquipDetailData> propList = new List<EquipDetailData>();
                //添加标题属性
                propList.Add(new EquipDetailData(EquipDetailData.Type.Title, API.Text.GetUIString("UI_Equip05"), TextAnchor.UpperRight));
                propList.Add(new EquipDetailData(EquipDetailData.Type.Desc, API.Text.GetUIString("UI_Equip15", info.WearLevel.ToString()), TextAnchor.UpperRight));
                //添加装备描述
                string[] props = info.ListDes;
                if (props != null
                    && props.Length > 0)
                {
                    for (int i = 0, imax = props.Length; i < imax; i++)
                    {
                        propList.Add(new EquipDetailData(EquipDetailData.Type.Desc, props[i], TextAnchor.UpperRight));
                    }
                }

                mPropScroll.ClearCells(false);
                mPropScroll.SetObjectsToFill(new ArrayList(propList));
                mPropScroll.RefreshCells();
            }
        }

        /// <summary>
        /// Display-only equipment, chosen when no hero came with the item. It adds nothing to
        /// ItemUse_EquipBase.
        /// </summary>
        public class ItemUse_ShowEquip : ItemUse_EquipBase
        {
            public ItemUse_ShowEquip(GameObject go)
                : base(go)
            {

            }
        }

        /// <summary>
        /// Equipment already worn by a hero. It also shows the hero's icon and adds unequip on the
        /// right button.
        /// </summary>
        public class ItemUse_UseEquip : ItemUse_EquipBase
        {
            protected PropItemBase mHeroPropItem;
            protected GameObject mHeroPropItemGo;

            public ItemUse_UseEquip(GameObject go)
                : base(go)
            {

            }

            public override void OnStart()
            {
                base.OnStart();
                mHeroPropItemGo = GetChild("PropHero");
            }

            public override void Open(VarStore store)
            {
                base.Open(store);

                // The hero icon loads only when a hero came in slot 1.
                if (mHeroUsing != null)
                {
                    API.CommonUI.DynamicLoadPropItem(mHeroPropItemGo, mHeroUsing, OnPropItemClick, OnLoadedPropItem);
                }
            }
            /// <summary>
            /// Keeps the loaded hero icon component in its own field, separate from the item icon
            /// the base class stores.
            /// </summary>
            private void OnLoadedPropItem(GameObject go)
            {
                if (go == null)
                    return;

                mHeroPropItem = go.GetComponent<PropItemBase>();
            }
            private void OnPropItemClick()
            { 

            }

            /// <summary>
            /// Sends the unequip request with the hero's uid and the item id only when the service,
            /// card and hero all exist. It closes either way.
            /// </summary>
            protected override void OnClickRight()
            {
                HeroEquipDataService service = API.DataService.Get<HeroEquipDataService>();
                if (service != null
                    && mMaterialCard != null
                    && mHeroUsing != null)
                {
                    service.SendEquipRemoveMsg(mHeroUsing.strUID, mMaterialCard.strID);
                }

                UIEvent evt = new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null);
                DispatchEvent(evt);
            }
        }
        /// <summary>
        /// Equipment-material view. It lists only the ListDes rows, with no title, wear-level row
        /// or tip text. Its left button opens the compound panel with no hero and false.
        /// </summary>
        public class ItemUse_EquipMat : ItemUse_SubBase
        {
            protected LoopVerticalScrollRect mPropScroll;
            public ItemUse_EquipMat(GameObject go)
                : base(go)
            {

            }

            public override void OnStart()
            {
                base.OnStart();
                mPropScroll = GetChild<LoopVerticalScrollRect>("Detail/PropScroll");
                if (mPropScroll != null)
                {
                    mPropScroll.SetCellClass<EquipDetailCell>();
                }
            }

            public override void OnDestroy()
            {
                base.OnDestroy();
                if (mPropScroll != null)
                {
                    mPropScroll.ClearCells(false);
                    mPropScroll = null;
                }
            }

            public override void Open(VarStore store)
            {
                base.Open(store);
                if (mMaterialCard != null)
                {
                    ShowEquipDetail(mMaterialCard);
                }
            }

            /// <summary>
            /// Same lookup as in ItemUse_EquipBase, without the header rows or tip. Example: three
            /// ListDes entries give three rows.
            /// </summary>
            private void ShowEquipDetail(General matCard)
            {
                if (matCard == null)
                    return;

                if (mMatItem != null)
                {
                    mMatItem.SetData(mMaterialCard, false);
                    mMatItem.SetLv(string.Empty);
                }

                DEquipmentEffectSer ser = API.Serial.GetXmlSerializer<DEquipmentEffectSer>(string.Empty);
                if (ser == null)
                    return;
                string id = matCard.strID;
                DEquipmentEffectInfo info = ser.GetByID(id);
                if (info == null)
                    return;

                List<EquipDetailData> propList = new List<EquipDetailData>();
                //添加装备描述
                string[] props = info.ListDes;
                if (props != null
                    && props.Length > 0)
                {
                    for (int i = 0, imax = props.Length; i < imax; i++)
                    {
                        propList.Add(new EquipDetailData(EquipDetailData.Type.Desc, props[i], TextAnchor.UpperRight));
                    }
                }

                mPropScroll.ClearCells(false);
                mPropScroll.SetObjectsToFill(new ArrayList(propList));
                mPropScroll.RefreshCells();
            }

            protected override void OnClickLeft()
            {
                if (mMaterialCard == null)
                    return;
                // The null in slot 1 keeps the same store layout as ItemUse_EquipBase, whose slot
                // 1 is the hero.
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddObject(mMaterialCard);
                varStore.AddObject(null);
                varStore.AddBool(false);
                API.UIService.Open<EquipCompoundPanelService>(varStore);

                UIEvent evt = new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null);
                DispatchEvent(evt);
            }
        }
    }
}
