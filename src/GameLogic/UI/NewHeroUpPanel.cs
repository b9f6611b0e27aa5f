/*
 * Shows hero upgrade items in a horizontal looping scroll list and switches between a level-up
 * sub-view and a level-breach sub-view to match the selected item. NewHeroItemScrollItem draws one
 * HeroItemData per cell. When its prop item is clicked, it bubbles an event carrying its cell
 * index. NewHeroUpPanel catches that event on the scroll rect, updates the selection and activates
 * the matching sub-view. FreshUI rebuilds and sorts the item list for the current general and
 * preselects the first usable item in stock; it runs on Open and again when a general-info event
 * for the same general arrives. Material-change events only refresh item counts in place, and
 * FreshUI relies on the children that OnStart resolves.
 */
namespace Civilization.GameLogic.UI
{
    using Civilization.Launch.Event;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.UI.Extends;

    /// <summary>
    /// One cell of the hero item list; Init looks up its children once, and SetData repaints them
    /// from a HeroItemData.
    /// </summary>
    public class NewHeroItemScrollItem : ScrollCellBase {
        private CText mDescText;
        private CImage mCheckMark;
        private CImage mMask;
        private CText mItemName;
        private PropItemBase mPropItem;
        /// <summary>
        /// Event id that GetBtnClick bubbles and NewHeroUpPanel subscribes to on the scroll rect;
        /// both sides must use this same constant.
        /// </summary>
        public const int GETBUTTONCLICK = 0x4e21;

        public override void Init()
        {
            // Reuses an existing PropItemBase on the PropItem child or adds one, so SetData has a
            // component to fill whenever that child exists.
            GameObject uiItemGo = GetChild("PropItem");
            if (uiItemGo != null)
            {
                mPropItem = uiItemGo.GetComponent<PropItemBase>();
                if (mPropItem == null)
                    mPropItem = uiItemGo.AddComponent<PropItemBase>();
                
            }

            // Any of these lookups may return null; SetData checks each one before using it.
            mDescText = GetChild<CText>("PropItem/CDesText");
            mCheckMark = GetChild<CImage>("PropItem/Checkmark");
            mMask = GetChild<CImage>("PropItem/Mask");
            mItemName = GetChild<CText>("PropItem/item/ResName");
        }

        public override void SetData(object value)
        {
            base.SetData(value);
            // Values that are not HeroItemData get only the base handling and leave the child
            // widgets untouched.
            HeroItemData itemdata = value as HeroItemData;
            if (itemdata != null)
            {
                if (mPropItem != null)
                {
                    mPropItem.SetData(itemdata);
                    // The prop item is given this cell's GetBtnClick, so a click on it turns into
                    // this cell's bubbled event.
                    mPropItem.Init(GetBtnClick);
                    RectTransform rt = mPropItem.GetComponent<RectTransform>();
                    if (rt != null)
                    {
                        // Only z is reset to 0; x and y are written back unchanged.
                        rt.anchoredPosition3D = new Vector3(rt.anchoredPosition3D.x, rt.anchoredPosition3D.y, 0f);
                    }
                }

                if (mCheckMark != null)
                {
                    // The checkmark reflects the base class's Selected flag at the moment the data
                    // is set.
                    mCheckMark.gameObject.SetActive(Selected);
                }

                if (mMask != null)
                {
                    // The mask shows for every use state other than CanUse, and the name below is
                    // greyed for the same states.
                    mMask.gameObject.SetActive(itemdata.CanUse() == HeroItemData.UseState.CanUse ? false : true);
                }

                if (mItemName != null)
                {
                    if (itemdata.CanUse() != HeroItemData.UseState.CanUse)
                    {
                        mItemName.color = Color.gray;
                    }
                    else
                    {
                        mItemName.color = Color.white;
                    }
                    mItemName.text = API.Text.GetNameString(itemdata.ItemID);
                }

                // Level-breach items hide the description, and exp cards fill it from
                // CardExpSerializer; for any other type the description keeps its previous state.
                if (itemdata.ItemType == GameLogic.Model.ItemType.HeroLevelBreach)
                {
                    if (mDescText != null)
                    {
                        mDescText.gameObject.SetActive(false);
                    }
                }
                else if (itemdata.ItemType == GameLogic.Model.ItemType.HeroExpCard)
                {
                    Lanuch.Serializer.CardExpSerializer serializer = API.Serial.GetSerializer<Lanuch.Serializer.CardExpSerializer>();
                    if (serializer != null)
                    {
                        Lanuch.Serializer.CardexpInfo info = serializer.GetCardexpInfo(itemdata.ItemID);
                        if (info != null && mDescText != null)
                        {
                            mDescText.gameObject.SetActive(true);
                            // Formats UIHeroLevelUp010 with the card's exp value; if the
                            // serializer or the info is missing, the description is left as it
                            // was.
                            mDescText.text = API.Text.GetUIString("UIHeroLevelUp010", info.Exp);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Packs this cell's index as the only int in a VarStore and bubbles it; the panel reads it
        /// back with GetInt() as the new selected index.
        /// </summary>
        void GetBtnClick()
        {
            HeroItemData data = GetData() as HeroItemData;
            Civilization.Core.Var.VarStore varStore = Civilization.Core.Var.VarStore.CreateVarStore();
            varStore.AddInt(this.index);
            BubbleEvent evt = new BubbleEvent(GETBUTTONCLICK, varStore);

            DispatchEvent(evt);
        }

        /// <summary>
        /// Destroys the prop item before the base teardown and nulls the reference, so a second
        /// Destroy skips it.
        /// </summary>
        public override void Destroy()
        {
            if (mPropItem != null)
            {
                mPropItem.Destroy();
                mPropItem = null;
            }
            base.Destroy();
        }
    }

    /// <summary>
    /// 新的英雄界面的上面的UI
    /// </summary>
    public class NewHeroUpPanel : ISubUI
    {
        UnityEngine.UI.Button mbtnClose;
        GameObject mNewLevelUpSubUIObj;
        /// <summary>
        /// Sub-view for exp cards; SelectItem sets its CardExpId and toggles it against the breach
        /// sub-view.
        /// </summary>
        NewLevelUpSubUI mNewLevelUpSubUI;

        GameObject mNewHeroLevelBreachUIObj;
        NewHeroLevelBreachUI mNewHeroLevelBreachUI;

        private LoopHorizontalScrollRect mHeroItemScrollRect;
        private CText mTipTxt;
        private Button mObtainBtn;

        /// <summary>
        /// General currently shown; FreshUI sets it, and OnGeneralInfoChange compares UIDs against
        /// it.
        /// </summary>
        private GameLogic.ServerData.General mGeneral;

        /// <summary>
        /// Items built by FreshUI; the scroll rect gets an ArrayList of the same object references,
        /// so count updates made here show after RefreshCells.
        /// </summary>
        private List<HeroItemData> mHeroItemData;

        private EffectWatcher mEffectWatcher;

        protected int mUIDeep;

        public NewHeroUpPanel(GameObject go, int deep) : base(go, deep, true,false)
        {
        }

        /// <summary>
        /// Looks up every child widget, wires the close and obtain buttons, and subscribes to the
        /// material and general data events that OnDestroy later removes.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            mbtnClose = GetChild<UnityEngine.UI.Button>("FF/Right/btnClose");
            if (mbtnClose != null)
            {
                mbtnClose.onClick.AddListener(OnClickBtnCloseHandler);
            }
            mNewLevelUpSubUIObj = GetChild("FF/Right/LevelUp");
            if (mNewLevelUpSubUIObj != null)
            {
                mNewLevelUpSubUI = new NewLevelUpSubUI(mNewLevelUpSubUIObj);
            }

            mNewHeroLevelBreachUIObj = GetChild("FF/Right/LevelBreach");
            if (mNewHeroLevelBreachUIObj != null)
            {
                mNewHeroLevelBreachUI = new NewHeroLevelBreachUI(mNewHeroLevelBreachUIObj);
            }

            mHeroItemScrollRect = GetChild<LoopHorizontalScrollRect>("FF/Right/HeroItemScrollRect");
            if (mHeroItemScrollRect != null)
            {
                // Cells are created as NewHeroItemScrollItem, and their bubbled click events are
                // caught on the scroll rect itself.
                mHeroItemScrollRect.SetCellClass<NewHeroItemScrollItem>();
                mHeroItemScrollRect.AddEventListener(NewHeroItemScrollItem.GETBUTTONCLICK, GetBtnClick);
            }

            mEffectWatcher = GetChild<EffectWatcher>("FF/Right/Effect_UI_HeroLvlUp");
            if (mEffectWatcher != null)
            {
                // The level-up effect stays hidden until a matching general update turns it on.
                mEffectWatcher.gameObject.SetActive(false);
            }

            mTipTxt = GetChild<CText>("FF/Right/LevelBreach/Tips");
            // The tip and obtain button sit under the breach sub-view; FreshUI is what turns them
            // on.
            mObtainBtn = GetChild<Button>("FF/Right/LevelBreach/BtnObtain");
            mObtainBtn.onClick.AddListener(OnClickObtain);

            API.Event.Add(Civilization.Launch.Event.EventDefine.MaterialInfoDataView_Change, OnMaterialInfoDataChange);
            API.Event.Add(Civilization.Launch.Event.EventDefine.GeneralInfoDataView_Change, OnGeneralInfoChange);
        }

        /// <summary>
        /// Acts only when payload slot 0 holds event type 5 and slot 1 is a General with the same
        /// UID as the one shown. It rebuilds the UI with that General in slot 0, the same layout
        /// Open receives, and then shows the effect.
        /// </summary>
        private void OnGeneralInfoChange(Event.ObjectEvent oEvent)
        {
            if (oEvent == null)
                return;
            int evtType = oEvent.data.GetInt(0);         
            var general = oEvent.data.GetObject(1) as GameLogic.ServerData.General;
            if (evtType == 5 && general.strUID.Equals(mGeneral.strUID))
            {
                Civilization.Core.Var.VarStore varStore = Civilization.Core.Var.VarStore.CreateVarStore();
                varStore.AddObject(general);
                FreshUI(varStore);
                if (mEffectWatcher != null)
                {
                    // The effect is reset before it is activated, so each matching update starts
                    // it from its reset state.
                    mEffectWatcher.ResetEffect();
                    mEffectWatcher.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Updates counts on the existing items instead of rebuilding, so item order and the
        /// selected index stay as they are even if an item's usability changes.
        /// </summary>
        private void OnMaterialInfoDataChange(Event.ObjectEvent oEvent)
        {
            if (mHeroItemData != null)
            {
                for (int i = 0; i < mHeroItemData.Count; i++)
                {
                    HeroItemData data = mHeroItemData[i];
                    if (data != null)
                    {
                        var service = API.DataService.Get<GameLogic.Service.MaterialInfoService>();
                        if (service != null)
                        {
                            data.ItemCount = service.GetMaterialCardCount(data.ItemID);
                        }
                    }
                }
            }

            if (mHeroItemScrollRect != null)
            {
                mHeroItemScrollRect.RefreshCells();
            }
        }

        /// <summary>
        /// FreshUI reads the General from slot 0 of this same store.
        /// </summary>
        public override void Open(Civilization.Core.Var.VarStore varStore = null)
        {
            base.Open(varStore);
            FreshUI(varStore);
        }

        void FreshUI(Civilization.Core.Var.VarStore varStore)
        {
            // The whole store is also passed to both sub-views, which are opened and then hidden
            // until SelectItem activates one of them.
            mGeneral = varStore.GetObject(0) as GameLogic.ServerData.General;
            if (mNewLevelUpSubUI != null)
            {
                mNewLevelUpSubUI.Open(varStore);
                mNewLevelUpSubUI.Active = false;
            }
            if (mNewHeroLevelBreachUI != null)
            {
                mNewHeroLevelBreachUI.Open(varStore);
                mNewHeroLevelBreachUI.Active = false;
            }

            // The list is rebuilt from scratch on each refresh from a single fixed award ID, which
            // GetAwardItemCellData expands into awardDatas.
            mHeroItemData = new List<HeroItemData>();
            List<string> awardIDs = new List<string>();
            awardIDs.Add("9500851");

            List<GameLogic.Model.AwardItemData> awardDatas = new List<GameLogic.Model.AwardItemData>();
            GameLogic.Model.AwardItemCellDataModel.GetAwardItemCellData(awardIDs, ref awardDatas, false);

            int selectIndex = 0;
            if (awardDatas.Count > 0)
            {
                for (int i = 0; i < awardDatas.Count; i++)
                {
                    // A null award entry still adds a default HeroItemData at that position.
                    HeroItemData itemData = new HeroItemData();

                    GameLogic.Model.AwardItemData awardData = awardDatas[i];
                    if (awardData != null)
                    {
                        // index keeps the award order, which the sort uses as the tie-break inside
                        // each group.
                        itemData.index = i;
                        itemData.ItemID = awardData.ItemID;
                        itemData.ItemNameStr = awardData.ItemNameStr;
                        itemData.ItemType = awardData.itemType;
                        itemData.ItemResPath = awardData.ItemResPath;
                        itemData.Color = awardData.Color;
                        itemData.mGeneral = mGeneral;

                        var service = API.DataService.Get<GameLogic.Service.MaterialInfoService>();
                        if (service != null)
                        {
                            itemData.ItemCount = service.GetMaterialCardCount(awardData.ItemID);
                        }
                    }
                    mHeroItemData.Add(itemData);
                }
            }

            // Two usable items, or two unusable ones, keep award order by index. A mixed pair is
            // ordered by the UseState values' CompareTo. The index tie-break makes the result
            // fixed even though List.Sort is not stable.
            mHeroItemData.Sort((x, y) =>
            {
                if (x.CanUse() == HeroItemData.UseState.CanUse && y.CanUse() == HeroItemData.UseState.CanUse)
                {
                    return x.index.CompareTo(y.index);
                }
                else if (x.CanUse() != HeroItemData.UseState.CanUse
                    && y.CanUse() != HeroItemData.UseState.CanUse)
                {
                    return x.index.CompareTo(y.index);
                }
                return x.CanUse().CompareTo(y.CanUse());

            });

            // Picks the first usable item with a count above 0. For example, usable items with
            // counts [0, 3] select position 1; if no item qualifies, position 0 is kept.
            for (int i = 0; i < mHeroItemData.Count; i++)
            {
                var item = mHeroItemData[i];
                if (item != null && item.CanUse() == HeroItemData.UseState.CanUse && item.ItemCount > 0)
                {
                    selectIndex = i;
                    break;
                }
            }
            if (mHeroItemScrollRect != null)
            {
                // Clears the list, fills it and sets SelectedIndex before RefillCells, so the
                // cells are built with the selection already in place. SelectItem then shows the
                // matching sub-view, and ChooseSelectedItem is queued through NextFrame with the
                // chosen index.
                mHeroItemScrollRect.ClearCells();
                mHeroItemScrollRect.SetObjectsToFill(new ArrayList(mHeroItemData));
                mHeroItemScrollRect.SelectedIndex = selectIndex;
                mHeroItemScrollRect.RefillCells();
                Civilization.Core.Var.VarStore selectedIndex = Civilization.Core.Var.VarStore.CreateVarStore();
                selectedIndex.AddInt(selectIndex);
                SelectItem(selectIndex);
                API.NextFrame.Add(5, ChooseSelectedItem, selectedIndex);
            }

            // Turns on the tip and obtain button when any usable breach item has no stock; this
            // loop only ever turns them on.
            for (int i = 0; i < mHeroItemData.Count; i++)
            {
                if (mHeroItemData[i].CanUse() == HeroItemData.UseState.CanUse &&
                mHeroItemData[i].ItemType == GameLogic.Model.ItemType.HeroLevelBreach &&
                mHeroItemData[i].ItemCount <= 0)
                {
                    mTipTxt.gameObject.SetActive(true);
                    mObtainBtn.gameObject.SetActive(true);
                }
            }
        }

        public void ChooseSelectedItem(Civilization.Core.Var.VarStore varstore)
        {
            if (varstore != null)
            {
            }
        }

        /// <summary>
        /// Removes the button listeners, destroys both sub-views, unhooks the scroll rect event and
        /// the two data events, and then calls the base teardown.
        /// </summary>
        public override void OnDestroy()
        {
            if (mbtnClose != null)
            {
                mbtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mbtnClose = null;
            }
            if (mObtainBtn != null)
            {
                mObtainBtn.onClick.RemoveListener(OnClickObtain);
                mObtainBtn = null;
            }
            mNewLevelUpSubUIObj = null;
            if (mNewLevelUpSubUI != null)
            {
                mNewLevelUpSubUI.OnDestroy();
                mNewLevelUpSubUIObj = null;
            }
            mNewHeroLevelBreachUIObj = null;
            if (mNewHeroLevelBreachUI != null)
            {
                mNewHeroLevelBreachUI.OnDestroy();
                mNewHeroLevelBreachUI = null;
            }

            if (mHeroItemScrollRect != null)
            {
                // Must use the same id and handler as the registration in OnStart.
                mHeroItemScrollRect.RemoveEventListener(NewHeroItemScrollItem.GETBUTTONCLICK, GetBtnClick);
                mHeroItemScrollRect = null;
            }
            API.Event.Remove(Civilization.Launch.Event.EventDefine.MaterialInfoDataView_Change, OnMaterialInfoDataChange);
            API.Event.Remove(Civilization.Launch.Event.EventDefine.GeneralInfoDataView_Change, OnGeneralInfoChange);

            base.OnDestroy();
        }

        public override void Close()
        {
            base.Close();
        }

        /// <summary>
        /// 获取BtnClick
        /// </summary>
        /// <param name="bEvent"></param>
        private void GetBtnClick(BubbleEventBase bEvent)
        {
            // Reads the index bubbled by a cell. Only a change of selection refreshes the cells
            // and switches the sub-view, so clicking the item already selected does nothing.
            BubbleEvent evt = bEvent as BubbleEvent;
            if (evt != null && evt.data != null)
            {
                int selectIndex = evt.data.GetInt();
                if(mHeroItemScrollRect!=null)
                { 
                    if(mHeroItemScrollRect.SelectedIndex  != selectIndex)
                    {
                        mHeroItemScrollRect.SelectedIndex = selectIndex;
                        mHeroItemScrollRect.RefreshCells();

                        SelectItem(selectIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the sub-view from the type of the entry at index in the scroll rect's data. Exp
        /// cards also hand their item ID over as CardExpId; other types leave both sub-views as
        /// they are.
        /// </summary>
        private void SelectItem(int index)
        {
            if (mHeroItemScrollRect != null && mHeroItemScrollRect.ObjectData != null)
            {
                var varStoreObj = mHeroItemScrollRect.ObjectData[index] as HeroItemData;
                if (varStoreObj != null)
                {
                    if (varStoreObj.ItemType == GameLogic.Model.ItemType.HeroExpCard)
                    {
                        mNewLevelUpSubUI.Active = true;
                        mNewLevelUpSubUI.CardExpId = varStoreObj.ItemID;
                        mNewHeroLevelBreachUI.Active = false;
                    }
                    else if (varStoreObj.ItemType == GameLogic.Model.ItemType.HeroLevelBreach)
                    {
                        mNewLevelUpSubUI.Active = false;
                        mNewHeroLevelBreachUI.Active = true;
                    }
                }
            }
        }

        void OnClickBtnCloseHandler()
        {
            Close();
        }

        /// <summary>
        /// Opens the dialog service with CDialogDataFromOuter built from 20101 and a title key,
        /// then closes this panel through the same path as the close button.
        /// </summary>
        void OnClickObtain()
        {
            Civilization.Core.Var.VarStore varstore = Civilization.Core.Var.VarStore.CreateVarStore();
            varstore.AddObject(new CDialogDataFromOuter(20101, "UI_ShopMeritorious_Title"));
            API.UIService.Open<GameLogic.Service.CDialogPanelService>(varstore);
            this.OnClickBtnCloseHandler();
        }
    }

}
