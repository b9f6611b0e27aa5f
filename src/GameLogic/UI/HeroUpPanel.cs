/*
 * Drives a hero upgrade panel that lists upgrade items for one General in a looping horizontal
 * scroll and switches between a level-up subpanel and a breach subpanel depending on which item is
 * selected. OnStart finds the child widgets and subscribes to material and general change events;
 * OnShow passes the shown General to FreshUI, which builds, sorts and fills the item rows and
 * picks an initial selection. Clicks on scroll cells go through GetBtnClick to SelectItem, which
 * toggles the two subpanels. Material count changes update the rows in place, while a change in
 * the General's breach level rebuilds the whole panel and plays an effect. OnDestroy removes the
 * listeners that OnStart added.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Service;
using Civilization.Launch.Event;
using UnityEngine;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Model;

namespace Civilization.GameLogic.UI
{
    public class HeroUpPanel : IPanel
    {
        private Button mbtnClose;
        private GameObject mLevelUpSubUIObj;
        private LevelUpSubUI mLevelUpSubUI;
        private GameObject mHeroLevelBreachUIObj;
        private HeroLevelBreachUI mHeroLevelBreachUI;
        private UnityEngine.UI.Extends.LoopHorizontalScrollRect mHeroItemScrollRect;

        private UnityEngine.UI.Extends.CText mTipTxt;
        private Button mObtainBtn;
        /// <summary>
        /// The General currently shown; FreshUI sets it and OnGeneralInfoChange compares incoming
        /// updates against its UID and breach level.
        /// </summary>
        private General mGeneral;

        /// <summary>
        /// Rows built by FreshUI in sorted order; OnMaterialInfoDataChange rewrites their ItemCount
        /// values.
        /// </summary>
        private List<HeroItemData> mHeroItemData;

        private UnityEngine.UI.Extends.EffectWatcher mEffectWatcher;

        public HeroUpPanel() : base("HeroUpPanel", true)
        {
        }

        /// <summary>
        /// Each child is looked up by path, and each subpanel wrapper is created only if its object
        /// was found, so later code checks those fields before use.
        /// </summary>
        public override void OnStart()
        {
            mbtnClose = GetChild<Button>("btnClose");
            if (mbtnClose != null)
            {
                mbtnClose.onClick.AddListener(OnClickBtnCloseHandler);
            }
            mLevelUpSubUIObj = GetChild("LevelUp");
            if (mLevelUpSubUIObj != null)
            {
                mLevelUpSubUI = new LevelUpSubUI(mLevelUpSubUIObj);
            }
            mHeroLevelBreachUIObj = GetChild("LevelBreach");
            if (mHeroLevelBreachUIObj != null)
            {
                mHeroLevelBreachUI = new HeroLevelBreachUI(mHeroLevelBreachUIObj);
            }
            mHeroItemScrollRect = GetChild<UnityEngine.UI.Extends.LoopHorizontalScrollRect>("HeroItemScrollRect");
            if (mHeroItemScrollRect != null)
            {
                mHeroItemScrollRect.SetCellClass<HeroItemScrollItem>();
                mHeroItemScrollRect.AddEventListener(HeroItemScrollItem.GETBUTTONCLICK, GetBtnClick);
            }
            mEffectWatcher = GetChild<UnityEngine.UI.Extends.EffectWatcher>("Effect_UI_HeroLvlUp");
            if (mEffectWatcher != null)
            {
                // The effect starts hidden and is only turned on when OnGeneralInfoChange sees the
                // breach level change.
                mEffectWatcher.gameObject.SetActive(false);
            }
            mTipTxt = GetChild<UnityEngine.UI.Extends.CText>("LevelBreach/Tips");
            mObtainBtn = GetChild<Button>("LevelBreach/BtnObtain");
            mObtainBtn.onClick.AddListener(OnClickObtain);
            API.Event.Add(EventDefine.MaterialInfoDataView_Change, OnMaterialInfoDataChange);
            API.Event.Add(EventDefine.GeneralInfoDataView_Change, OnGeneralInfoChange);
        }

        void OnGeneralInfoChange(ObjectEvent oEvent)
        {
            if(oEvent != null)
            {               
                int type = oEvent.data.GetInt();
                General data = oEvent.data.GetObject() as General;
                // Only events whose int payload is 5 and whose General has the same UID as the one
                // on display are handled; other updates are ignored.
                if(type == 5 && data.strUID.Equals(mGeneral.strUID))
                {
                    // A changed breach level triggers a full rebuild with the new General, so the
                    // item list, selection and subpanels follow the new state.
                    if(data.BreachLevel != mGeneral.BreachLevel)
                    {
                        VarStore varStore = VarStore.CreateVarStore();
                        varStore.AddObject(data);
                        FreshUI(varStore);

                        if (mEffectWatcher != null)
                        {
                            // Resetting before activating makes the effect replay from its start
                            // each time the level changes.
                            mEffectWatcher.ResetEffect();
                            mEffectWatcher.gameObject.SetActive(true);
                        }                        
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes only the owned counts of the existing rows; the list is not re-sorted and the
        /// selection is kept, then RefreshCells redraws the visible cells.
        /// </summary>
        void OnMaterialInfoDataChange(ObjectEvent oEvent)
        {
            if (mHeroItemData != null)
            {               
                for (int i = 0; i < mHeroItemData.Count; i++)
                {
                    var data = mHeroItemData[i];
                    if (data != null)
                    {
                        var service = API.DataService.Get<MaterialInfoService>();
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

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();
            FreshUI(varStore);
        }

        private void FreshUI(VarStore varStore)
        {
            // Both subpanels are opened with the same store and then hidden, so neither shows
            // until SelectItem activates one.
            mGeneral = varStore.GetObject() as General;
            if (mLevelUpSubUI != null)
            {
                mLevelUpSubUI.Open(varStore);
                mLevelUpSubUI.Active = false;
            }
            if (mHeroLevelBreachUI != null)
            {
                mHeroLevelBreachUI.Open(varStore);
                mHeroLevelBreachUI.Active = false;
            }
            
            mHeroItemData = new List<HeroItemData>();
            List<string> awardListFormat = new List<string>
            {
                "9500851"
            };
            List<AwardItemData> awardItemDatalist = new List<AwardItemData>();
            // The item list comes from a single fixed award entry converted into AwardItemData
            // records.
            AwardItemCellDataModel.GetAwardItemCellData(awardListFormat, ref awardItemDatalist);

            int index = 0;
            if (awardItemDatalist.Count > 0)
            {
                for (int index2 = 0; index2 < awardItemDatalist.Count; index2++)
                {
                    // A row is added even when its source entry is null, so the row count always
                    // equals awardItemDatalist.Count and index2 matches the source position.
                    HeroItemData heroItemData = new HeroItemData();

                    AwardItemData materialCardItemData = awardItemDatalist[index2];
                    if (materialCardItemData != null)
                    {                     
                        heroItemData.index = index2;                        
                        heroItemData.ItemID = materialCardItemData.ItemID;
                        heroItemData.ItemNameStr = materialCardItemData.ItemNameStr;
                        heroItemData.ItemType = materialCardItemData.itemType;
                        heroItemData.ItemResPath = materialCardItemData.ItemResPath;
                        heroItemData.Color = materialCardItemData.Color;
                        heroItemData.mGeneral = mGeneral;
                        var service = API.DataService.Get<MaterialInfoService>();
                        if (service != null)
                        {
                            heroItemData.ItemCount = service.GetMaterialCardCount(materialCardItemData.ItemID);
                        }
                    }
                    mHeroItemData.Add(heroItemData);
                }
            }
            
            // Rows that are both usable, or both not usable, keep their source order by comparing
            // index.
            mHeroItemData.Sort((x, y) =>
            {
                if (x.CanUse() == HeroItemData.UseState.CanUse && y.CanUse() == HeroItemData.UseState.CanUse)
                {
                    return x.index.CompareTo(y.index);
                }
                else if (x.CanUse() != HeroItemData.UseState.CanUse && y.CanUse() != HeroItemData.UseState.CanUse)
                {
                    return x.index.CompareTo(y.index);
                }
                else
                {
                    // A list that holds both open and non-open items orders by the lock-type value
                    // itself, so which group comes first follows the UseState enum order;
                    // within each group the original index keeps the source order.
                    return x.CanUse().CompareTo(y.CanUse());
                }
            }); 

            // Selection defaults to 0 and moves to the first row that is usable and has a positive
            // count. Example: sorted rows [locked, usable with 0, usable with 2] give index 2; if
            // none qualify, row 0 is selected.
            for (int i = 0; i < mHeroItemData.Count; i++)
            {
                var data = mHeroItemData[i];
                if(data != null)
                {
                    if (data.CanUse() == HeroItemData.UseState.CanUse && data.ItemCount > 0)
                    {
                        index = i;
                        break;
                    }
                }               
            }
          
            if (mHeroItemScrollRect != null)
            {
                mHeroItemScrollRect.ClearCells();
                // The scroll rect receives its own ArrayList, and SelectItem later reads rows from
                // that ObjectData by position, so the index must stay within the filled list.
                mHeroItemScrollRect.SetObjectsToFill(new System.Collections.ArrayList(mHeroItemData));
                mHeroItemScrollRect.SelectedIndex = index;
                mHeroItemScrollRect.RefillCells(0);
                var _varStore = VarStore.CreateVarStore();
                _varStore.AddInt(index);
                // SelectItem is called directly so the matching subpanel is shown at once, and
                // ChooseSelectedItem is also queued through API.NextFrame with the index in a
                // VarStore.
                SelectItem(index);
                API.NextFrame.Add(5, ChooseSelectedItem, _varStore);
            }

            // If any usable breach item has no count, the tip text and the obtain button are
            // shown.
            for (int i = 0; i < mHeroItemData.Count; i++)
            {
                if (mHeroItemData[i].CanUse() == HeroItemData.UseState.CanUse && mHeroItemData[i].ItemType == ItemType.HeroLevelBreach && mHeroItemData[i].ItemCount <= 0)
                {
                    mTipTxt.gameObject.SetActive(true);
                    mObtainBtn.gameObject.SetActive(true);
                }
            }         
        }

        public void ChooseSelectedItem(VarStore varstore)
        {
            if(varstore != null)
            {
            }
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Listeners are removed in the same pairs they were added in OnStart, including the two
        /// global API.Event handlers, so they stop firing once the panel is gone.
        /// </summary>
        public override void OnDestroy()
        {
            if (mbtnClose != null)
            {
                mbtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mbtnClose = null;
            }
            if(mObtainBtn != null)
            {
                mObtainBtn.onClick.RemoveListener(OnClickObtain);
                mObtainBtn = null;
            }
            mLevelUpSubUIObj = null;
            if (mLevelUpSubUI != null)
            {
                mLevelUpSubUI.OnDestroy();
                mLevelUpSubUIObj = null;
            }
            mHeroLevelBreachUIObj = null;
            if(mHeroLevelBreachUI != null)
            {
                mHeroLevelBreachUI.OnDestroy();
                mHeroLevelBreachUI = null;
            }

            if (mHeroItemScrollRect != null)
            {
                mHeroItemScrollRect.RemoveEventListener(HeroItemScrollItem.GETBUTTONCLICK, GetBtnClick);
                mHeroItemScrollRect = null;
            }
            API.Event.Remove(EventDefine.MaterialInfoDataView_Change, OnMaterialInfoDataChange);
            API.Event.Remove(EventDefine.GeneralInfoDataView_Change, OnGeneralInfoChange);
            base.OnDestroy();
        }

        /// <summary>
        /// The clicked cell sends its position as an int; a click on the already selected index
        /// does nothing, so cells are only refreshed and subpanels switched when the selection
        /// actually changes.
        /// </summary>
        private void GetBtnClick(BubbleEventBase bEvent)
        {
            BubbleEvent evt = bEvent as BubbleEvent;
            if (evt != null && evt.data != null)
            {
                int index = evt.data.GetInt();
                if (mHeroItemScrollRect != null)
                {
                    if(mHeroItemScrollRect.SelectedIndex != index)
                    {
                        mHeroItemScrollRect.SelectedIndex = index;
                        mHeroItemScrollRect.RefreshCells();
                        SelectItem(index);
                    }                    
                }            
            }
        }

        /// <summary>
        /// An experience card shows the level-up subpanel and passes the card's ItemID as
        /// CardExpId; a breach item shows the breach subpanel; any other item type leaves both
        /// subpanels as they are.
        /// </summary>
        private void SelectItem(int index)
        {
            if(mHeroItemScrollRect != null && mHeroItemScrollRect.ObjectData != null)
            {
                var data = mHeroItemScrollRect.ObjectData[index] as HeroItemData;
                if (data != null)
                {
                    if (data.ItemType == ItemType.HeroExpCard)
                    {
                        mLevelUpSubUI.Active = true;
                        mLevelUpSubUI.CardExpId = data.ItemID;
                        mHeroLevelBreachUI.Active = false;
                    }
                    else if (data.ItemType == ItemType.HeroLevelBreach)
                    {
                        mLevelUpSubUI.Active = false;
                        mHeroLevelBreachUI.Active = true;
                    }                    
                }
            }
        }
        void OnClickBtnCloseHandler()
        {
            // Closing is requested by dispatching a UI event rather than by hiding the panel here.
            DispatchEvent(new UIEvent(UIEventDefine.Home_CloseHeroUpPanel));
        }

        /// <summary>
        /// Opens a dialog panel built from an id and a text key, then closes this panel through its
        /// service.
        /// </summary>
        void OnClickObtain()
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddObject(new CDialogDataFromOuter(20101, "UI_ShopMeritorious_Title"));
            API.UIService.Open<CDialogPanelService>(varStore);
            API.UIService.Close<HeroUpPanelService>();
        }
    }
}
