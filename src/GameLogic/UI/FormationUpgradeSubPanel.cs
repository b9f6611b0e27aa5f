/*
 * Shows a scrolling list of formations for one general and, for the selected entry, what it costs
 * to move to it. An upgrade costs materials, silver and a hero level; when no upgrade record
 * exists, a reset costs silver only. Open takes the general's current formation ID and the
 * general, fills the list and selects the first entry. A cell click bubbles up through the scroll
 * as SEL_FORMATION to OnClickFormation, which calls ShowFormation. ShowFormation stores the choice
 * in mSelFormationInfo and dispatches SEL_FORMATION again from the panel itself. The upgrade and
 * reset buttons later send that stored ID out and then close the panel.
 */
using System.Collections;
using System.Collections.Generic;
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using UnityEngine.Events;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Delegate;

namespace Civilization.GameLogic.UI
{
    public class FormationUpgradeSubPanel : ISubUI
    {
        /// <summary>
        /// 选择阵型
        /// </summary>
        public class FormationCellClass : ScrollCellBase
        {
            /// <summary>
            /// Event ID raised by a cell click and received through the scroll; ShowFormation
            /// reuses the same ID for the panel's own listeners.
            /// </summary>
            public const int SEL_FORMATION = 1234;
            private DFormationInfo mFormationInfo;
            /// <summary>
            /// Upgrade record whose source formation is this cell's formation ID, looked up in
            /// SetData and sent along with a click.
            /// </summary>
            private DFormationUpInfo mFormationUpInfo;
            private CText nameTxt;
            private GameObject mSelect;
            private CButton mActionBtn;

            public override void Init()
            {
                nameTxt = GetChild<CText>("Name");
                mActionBtn = GetChild<CButton>("BtnAction");
                mActionBtn.onClick.AddListener(OnClickFun);

                mSelect = GetChild("Select");
            }

            public override void Destroy()
            {
                mFormationInfo = null;
                if (mActionBtn != null)
                {
                    mActionBtn.onClick.RemoveListener(OnClickFun);
                    mActionBtn = null;
                }
                base.Destroy();
            }

            void OnClickFun()
            {
                // Packs the formation, the upgrade record and the cell's index in that order.
                // OnClickFormation reads the formation from slot 0 and the index from slot 2, so
                // the order must stay.
                VarStore store = VarStore.CreateVarStore();
                store.AddObject(mFormationInfo);
                store.AddObject(mFormationUpInfo);
                store.AddInt(index);

                DispatchEvent(new UIEvent(SEL_FORMATION, store));
            }

            public override void SetData(object value)
            {
                // Selected is applied on every SetData, so a RefreshCells after a SelectedIndex
                // change is what moves the mark between cells.
                if (mSelect != null)
                {
                    mSelect.SetActive(Selected);
                }
                mFormationInfo = value as DFormationInfo;
                nameTxt.text = API.Text.GetUIString(mFormationInfo.Name);

                DFormationUpSer formationUpSer = API.Serial.GetXmlSerializer<DFormationUpSer>();
                if (formationUpSer == null) return;

                mFormationUpInfo = formationUpSer.GetInfoByUpFormation(mFormationInfo.ID);
                if (mFormationUpInfo == null) return;
            }
        }

        /// <summary>
        /// Event IDs dispatched by this panel. Close carries no data, while switch and reset carry
        /// the selected formation ID as int slot 0. HeroFormationInfoPanel subscribes to each.
        /// </summary>
        public const int OnCloseFormationUp = 1567;
        public const int OnSwitchFormation = 1568;
        public const int OnResetFormation = 1569;
        private LoopVerticalScrollRect formationScroll;
        private Button mCloseBtn;
        private CText materialTxt;
        private CText mSilverTxt;
        private CText mLevelCondTxt;
        private CButton mUpgradeBtn;
        private CButton mResetBtn;
        private DFormationInfo mSelFormationInfo;
        /// <summary>
        /// ID of the general's present formation, taken from Open slot 0. It also selects which
        /// formations GetShowFormation lists.
        /// </summary>
        private int mGeneralCurrentFormationId;

        /// <summary>
        /// General taken from Open slot 1; its nLevel is checked against an upgrade's HeroLevel
        /// requirement.
        /// </summary>
        private General mGeneral;
        public FormationUpgradeSubPanel(GameObject go) : base(go, 0, false, false)
        {
            mLevelCondTxt = GetChild<CText>("HeroLevelCond");
            materialTxt = GetChild<CText>("Material");
            mSilverTxt = GetChild<CText>("Cost/Amount");
            formationScroll = API.UITools.GetChild<LoopVerticalScrollRect>("FormationScroll", mGo);
            // Cells are built as FormationCellClass, and their SEL_FORMATION clicks arrive here
            // through the scroll.
            formationScroll.SetCellClass<FormationCellClass>();
            formationScroll.AddEventListener(FormationCellClass.SEL_FORMATION, OnClickFormation);
            mCloseBtn = API.UITools.GetChild<Button>("BtnClose", mGo);
            mCloseBtn.onClick.AddListener(OnClickClose);
            mUpgradeBtn = API.UITools.GetChild<CButton>("UpgradeBtn", mGo);
            mUpgradeBtn.onClick.AddListener(OnClickUpgrade);
            mResetBtn = API.UITools.GetChild<CButton>("ResetBtn", mGo);
            mResetBtn.onClick.AddListener(OnClickReset);
        }

        void OnClickFormation(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if (uiEvent == null || uiEvent.data == null) return;

            DFormationInfo formationInfo = uiEvent.data.GetObject(0) as DFormationInfo;
            int index = uiEvent.data.GetInt(2);

            ShowFormation(formationInfo);
            // The index is set before RefreshCells so each redrawn cell reads the new Selected
            // state. ForceUpdateCanvases then applies the layout in the same frame instead of at
            // the next canvas update.
            formationScroll.SelectedIndex = index;
            formationScroll.RefreshCells();
            Canvas.ForceUpdateCanvases();
        }

        void ShowFormation(DFormationInfo formationInfo)
        {
            mSelFormationInfo = formationInfo;
            // The notice goes out before the null check, so listeners are told even when
            // formationInfo is null, with null in slot 0.
            VarStore store = VarStore.CreateVarStore();
            store.AddObject(formationInfo);
            DispatchEvent(new UIEvent(FormationCellClass.SEL_FORMATION, store));
            // cond starts true and each helper below can only clear it, so it ends true only when
            // every checked requirement is met.
            bool cond = true;
            if (formationInfo == null) return;
            DFormationUpSer formationUpSer = API.Serial.GetXmlSerializer<DFormationUpSer>();
            if (formationUpSer == null) return;

            // Choosing the formation the general already uses offers no action: both buttons, the
            // texts and the silver row are cleared or hidden.
            if(mGeneralCurrentFormationId == formationInfo.ID)
            {
                mResetBtn.gameObject.SetActive(false);
                mUpgradeBtn.gameObject.SetActive(false);
                materialTxt.text = string.Empty;
                mLevelCondTxt.text = string.Empty;
                mSilverTxt.transform.parent.gameObject.SetActive(false);
                return;
            }
            mSilverTxt.transform.parent.gameObject.SetActive(true);

            // An upgrade record whose source is this formation selects the upgrade path; without
            // one, the reset path below applies.
            DFormationUpInfo upInfo = formationUpSer.GetInfoByUpFormation(formationInfo.ID);
            if(upInfo != null)
            {
                if(upInfo.ConsumeItem != null)
                    materialTxt.text = GetConsumeItem(upInfo.ConsumeItem, ref cond);
                mSilverTxt.text = GetSilverString(upInfo.ConsumeSilver, ref cond);
                // Example: a hero at level 55 against a requirement of 60 turns the line red and
                // clears cond, so the upgrade button is shown but not clickable.
                mLevelCondTxt.text = GetHeroLvCondStr(mGeneral.nLevel, upInfo.HeroLevel, ref cond);
                mUpgradeBtn.interactable = cond;
                mUpgradeBtn.gameObject.SetActive(true);
                mResetBtn.gameObject.SetActive(false);
            }
            else
            {
                // On this path mUpgradeBtn is hidden, and the silver check decides whether
                // mResetBtn is interactable.
                mSilverTxt.text = GetSilverString(formationUpSer.GetResetSilver(), ref cond);
                materialTxt.text = string.Empty;
                mLevelCondTxt.text = string.Empty;
                mUpgradeBtn.gameObject.SetActive(false);
                mResetBtn.gameObject.SetActive(true);   
                mResetBtn.interactable = cond;
            }
        }

        /// <summary>
        /// Formats the level requirement. Only a shortfall is wrapped in the red style and clears
        /// cond; a met requirement keeps the default colour.
        /// </summary>
        private string GetHeroLvCondStr(int heroLv, int needHeroLv, ref bool cond)
        {
            string str = API.Text.GetUIString("HeroSoldierReachLevel", needHeroLv); ;
            if (heroLv < needHeroLv)
            {
                str = API.Text.GetUIString("StaticsFontColorRed", str);
                cond = false;
            }
            return str;
        }

        /// <summary>
        /// Builds one name-and-amount entry per item, each followed by a space, green when the
        /// owned count covers the need and red otherwise. Example: need 5 and own 3 gives a red
        /// entry and sets cond false; need 5 and own 8 gives green. A null or empty list yields an
        /// empty string and leaves cond as it was.
        /// </summary>
        private string GetConsumeItem(List<SI_ItemInfo> consumeItem, ref bool cond)
        {
            if (consumeItem == null) return string.Empty;
            string materialStr = string.Empty;
            foreach (SI_ItemInfo item in consumeItem)
            {
                int num = API.DataService.Get<MaterialInfoService>().GetMaterialCardCount(item.ItemName);
                var tStr = API.Text.GetUIString("UIFacility3", API.Tools.CurrencyToString(item.ItemVaule), API.Tools.CurrencyToString(num));
                if (num < item.ItemVaule)
                {
                    cond = false;
                    tStr = API.Text.GetUIString("StaticsFontColorRed", tStr);
                }
                else
                    tStr = API.Text.GetUIString("StaticsFontColorGreen", tStr);
                materialStr = API.StringHelper.StringBuilder(materialStr, API.Text.GetNameString(item.ItemName), tStr, " ");
            }

            return materialStr;
        }

        /// <summary>
        /// Compares the required silver with CapitalService.Copprer; example: 1000 required with
        /// 800 held gives red text and cond false. If the service is not running or not found, it
        /// returns an empty string and leaves cond unchanged, so silver then does not block the
        /// button.
        /// </summary>
        private string GetSilverString(int consume, ref bool cond)
        {
            if (API.DataService.StateRunning<CapitalService>())
            {
                var capitalService = API.DataService.Get<CapitalService>();
                if (capitalService != null)
                {
                    var str = API.Text.GetUIString("UIFacility3", API.Tools.CurrencyToString(consume), API.Tools.CurrencyToString(capitalService.Copprer));
                    if (capitalService.Copprer < consume)
                    {
                        str = API.Text.GetUIString("StaticsFontColorRed", str);
                        cond = false;
                        return str;
                    }
                    else
                        str = API.Text.GetUIString("StaticsFontColorGreen", str);
                    return str;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Sends the selected ID as OnSwitchFormation and then closes, so listeners receive the
        /// switch event before the close event.
        /// </summary>
        void OnClickUpgrade()
        {
            if (mSelFormationInfo == null) return;
            VarStore store = VarStore.CreateVarStore();
            store.AddInt(mSelFormationInfo.ID);
            DispatchEvent(new UIEvent(OnSwitchFormation, store));
            OnClickClose();
        }

        /// <summary>
        /// Same sequence as OnClickUpgrade, but the ID goes out as OnResetFormation.
        /// </summary>
        void OnClickReset()
        {
            if (mSelFormationInfo == null) return;
            VarStore store = VarStore.CreateVarStore();
            store.AddInt(mSelFormationInfo.ID);
            DispatchEvent(new UIEvent(OnResetFormation, store));
            OnClickClose();
        }
        /// <summary>
        /// Listeners are notified before the GameObject is hidden; HeroFormationInfoPanel reacts by
        /// closing its whole panel.
        /// </summary>
        void OnClickClose()
        {
            DispatchEvent(new UIEvent(OnCloseFormationUp, null));
            mGo.SetActive(false);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            Destroy();
        }

        /// <summary>
        /// Each field is cleaned up, nulled and guarded by a null check, so a second call skips
        /// what is already gone.
        /// </summary>
        private void Destroy()
        {
            if (formationScroll != null)
            {
                formationScroll.ClearCells(false);
                formationScroll.RemoveEventListeners();
                formationScroll = null;
            }

            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveAllListeners();
                mCloseBtn = null;
            }

            if (mUpgradeBtn != null)
            {
                mUpgradeBtn.onClick.RemoveAllListeners();
                mUpgradeBtn = null;
            }

            if(mResetBtn!=null)
            {
                mResetBtn.onClick.RemoveAllListeners();
                mResetBtn = null;
            }

            RemoveEventListeners();
        }

        /// <summary>
        /// Expects the current formation ID as int slot 0 and the General as object slot 1,
        /// matching the store built by HeroFormationInfoPanel.OnClickUpgrade. A null or empty store
        /// returns after base.Open without touching the list.
        /// </summary>
        public override void Open(VarStore store)
        {
            base.Open(store);
            if(store == null || store.GetCount() < 1)
            {
                return;
            }
            mGeneralCurrentFormationId = store.GetInt(0);
            mGeneral = store.GetObject(1) as General;
            DFormationSer formationSer = API.Serial.GetXmlSerializer<DFormationSer>();
            if (formationSer != null)
            {
                var formationlist = formationSer.GetShowFormation(mGeneralCurrentFormationId);
                // A null or empty list leaves any cells from an earlier Open in place and shows no
                // selection details.
                if (formationlist != null && formationScroll != null && formationlist.Count > 0)
                {
                    formationScroll.ClearCells(false);
                    formationScroll.SetObjectsToFill(new ArrayList(formationlist));
                    formationScroll.RefreshCells();
                    // Entry 0 is also passed to ShowFormation, so the costs and buttons are filled
                    // in without a click.
                    formationScroll.SelectedIndex = 0; //默认选择第一个
                    ShowFormation(formationlist[0]);
                }
            }
        }
    }
}
