/*
 * Lets the player pick which army to send to a target for a given march purpose, then passes the
 * choice on as UI events. The caller opens the panel with a VarStore holding a ChooseArmyLogicBase
 * and an optional property-limit name. OnShow reads these, sets the title and requests hero assist
 * data. ShowArmy then fills the scrolling list and stores the army list that UpdateTip, UpdateArmy
 * and UpdateArmyInfo read and modify. A tap on a cell arrives through OnSelectedArmy, which either
 * sends the choice straight to the logic object in quick-attack mode or runs the tired,
 * property-limit and reach checks before ShowChuZhengInfo builds a target name and dispatches a
 * payload whose field order depends on the march type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Lanuch;
using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// mChooseArmyLogic and mPropLimitType are set by OnShow, and mArmyList and mSelectArmy by
    /// ShowArmy and the later updates; every handler reads these shared fields, so until ShowArmy
    /// runs after OnShow, UpdateTip works from whatever list the previous ShowArmy call stored, or
    /// from none.
    /// </summary>
    public class ChooseArmyPanel : IPanel
    {
        /// <summary>
        /// Event codes this panel dispatches; receivers tell the payload layouts apart by code:
        /// 1000 carries the study-singularity payload, 1001 the general-selection payload, 1002 the
        /// alliance-transport payload, and 1003 carries no payload.
        /// </summary>
        public const int CLICK_STUDY_SINGULARITY = 1000;
        public const int CLICK_SHOWARMYGENERAL = 1001;
        public const int CLICK_SHOW_TRANSPORT = 1002;
        public const int CLICK_CREATE_ARMY = 1003;

        /// <summary>
        /// The army that dispatched payloads refer to; ShowArmy sets it to the first list entry,
        /// UpdateArmy to the updated item and OnSelectedArmy to the tapped item, and Attackable and
        /// ShowChuZhengInfo read it.
        /// </summary>
        private ArmyItem mSelectArmy;
        private Button mBtnClose;
        private Button mBtnCloseBG;
        /// <summary>
        /// Whichever of the small or big list views OnStart picked from
        /// API.Setting.ShowSmallArmyItem; the other view is hidden, so all list calls go through
        /// this one reference.
        /// </summary>
        private LoopScrollRect mArmyListScrollRect;
        private ScrollRectPool mArmyListScrollRectPool;
        private CButton mCreatArmy;
        private CText mTextTitle;
        private CText mTipText;
        private GameObject mObjHelp;
        private Button mBtnHelpClose;
        private Button mBtnHelpMask;
        private Button mBtnSure;

        /// <summary>
        /// Toggled opposite to the tip box by UpdateTip: shown only while no tip text exists.
        /// </summary>
        private GameObject mObjChoosenArmyFlag;

        private ChooseArmyLogicBase mChooseArmyLogic;
        /// <summary>
        /// Name of a general stat ("AtkResAdd", "DefResAdd", "DevelopResAdd" or "PolicyResAdd")
        /// read as the optional second OnShow value; when empty, OnSelectedArmy skips the
        /// Attackable check entirely.
        /// </summary>
        private string mPropLimitType;
        /// <summary>
        /// The same list object passed to ShowArmy is kept here, so the edits made by UpdateArmy
        /// and UpdateArmyInfo also change the caller's list.
        /// </summary>
        private List<ArmyItem> mArmyList;

        public ChooseArmyPanel()
            : base("ChooseArmyPanel", true)
        {
        }

        /// <summary>
        /// Resolves child widgets and wires their listeners; OnShow and ShowArmy null-check the
        /// list, title and tip widgets resolved here, so without this step they silently skip all
        /// work on them.
        /// </summary>
        public override void OnStart()
        {
            mBtnClose = this.GetChild<Button>("UI/BtnClose");
            mBtnClose.onClick.AddListener(OnClickBtnCloseHandler);
            mBtnCloseBG = this.GetChild<Button>("UI/BGMask");
            mBtnCloseBG.onClick.AddListener(OnClickBtnCloseHandler);

            GameObject objSamll = GetChild("UI/SmallArmyList");
            GameObject objBig = GetChild("UI/BigArmyList");

            // Both list objects are fetched so the unused one can be switched off below: with the
            // setting true the small list is active and the big list hidden, and the reverse when
            // false.
            if (API.Setting.ShowSmallArmyItem == true)
            {
                mArmyListScrollRect = this.GetChild<LoopScrollRect>("UI/SmallArmyList");
            }
            else
            {
                mArmyListScrollRect = this.GetChild<LoopScrollRect>("UI/BigArmyList");
            }

            if (objSamll != null)
            {
                objSamll.SetActive(API.Setting.ShowSmallArmyItem);
            }
            if (objBig != null)
            {
                objBig.SetActive(!API.Setting.ShowSmallArmyItem);
            }

            if (mArmyListScrollRect != null)
            {
                // Cells are built as ChooseArmyLoopScrollItem, and their
                // ChooseArmyPanel_ChooseArmy bubble event is routed to OnSelectedArmy, which is
                // how a tap on an army reaches this panel.
                mArmyListScrollRect.SetCellClass<ChooseArmyLoopScrollItem>();
                mArmyListScrollRect.SelectedIndex = 0;
                mArmyListScrollRect.AddEventListener(ChooseArmyLoopScrollItem.ChooseArmyPanel_ChooseArmy, OnSelectedArmy);
            }

            mObjChoosenArmyFlag = GetChild("UI/ChoosenArmyFlag");
            mTextTitle = this.GetChild<CText>("UI/Text (1)");
            mTipText = this.GetChild<CText>("UI/Tip/Text");
            // The tip box starts hidden; UpdateTip shows it again only when it computes a
            // non-empty message.
            if (mTipText != null && mTipText.transform.parent != null)
            {
                mTipText.transform.parent.gameObject.SetActive(false);
            }

            mCreatArmy = this.GetChild<CButton>("UI/BtnCreatArmy");
            mCreatArmy.onClick.AddListener(OnCreateArmyHandler);

            // Help overlay, opened by OnSelectedArmy for a tired army outside the main city scene;
            // the close, background and Sure buttons all hide it again.
            mObjHelp = GetChild("HelpPanel");

            mBtnHelpClose = this.GetChild<Button>("HelpPanel/BtnClose");
            mBtnHelpClose.onClick.AddListener(OnCloseHelp);
            mBtnHelpMask = this.GetChild<Button>("HelpPanel/BG");
            mBtnHelpMask.onClick.AddListener(OnCloseHelp);
            mBtnSure = this.GetChild<Button>("HelpPanel/BtnSure");
            mBtnSure.onClick.AddListener(OnCloseHelp);
        }

        /// <summary>
        /// Shared by all three help-panel buttons; a missing overlay is ignored.
        /// </summary>
        private void OnCloseHelp()
        {
            if (mObjHelp != null)
            {
                mObjHelp.SetActive(false);
            }
        }

        /// <summary>
        /// Passes a null payload; the receiver of CLICK_CREATE_ARMY decides what to open.
        /// </summary>
        private void OnCreateArmyHandler()
        {
            DispatchEvent(new UIEvent(CLICK_CREATE_ARMY, null));
        }

        public override void OnShow(VarStore varStore)
        {
            base.OnShow(varStore);
            // The payload is read from the start. The first object is the ChooseArmyLogicBase that
            // drives every later check, and a second entry, when present, is the property-limit
            // name. For example, a two-entry store yields the logic object plus "AtkResAdd", while
            // a one-entry store leaves the limit empty. A first object of another type becomes
            // null, which leaves the title unchanged and makes most handlers do nothing.
            varStore.Position = 0;
            mChooseArmyLogic = varStore.GetObject() as ChooseArmyLogicBase;
            // Reset on every show so a limit name from an earlier opening does not carry over.
            mPropLimitType = string.Empty;
            if (varStore.GetCount() > 1)
            {
                mPropLimitType = varStore.GetString();
            }
            if (mChooseArmyLogic != null)
            {
                // Title text is chosen by march purpose. The two talking-trade purposes share one
                // string. Any purpose not listed, such as FIGHT, STORM, TRADE_SRC_TO_DST or
                // TRADE_DST_TO_SRC, gets the default title.
                switch (mChooseArmyLogic.MarchT)
                {
                    case MarchType.PURPOSE_TYPE_TRANSFER:
                        if (mTextTitle != null)
                        {
                            mTextTitle.text = API.Text.GetUIString("ArmyDynamicStatus3");
                        }
                        break;
                    case MarchType.PURPOSE_TYPE_ALLIANCETRANSPORT:
                        if (mTextTitle != null)
                        {
                            mTextTitle.text = API.Text.GetUIString("Redeploy_YunLiang");
                        }
                        break;
                    case MarchType.PURPOSE_TYPE_BUILD_FORT:
                        if (mTextTitle != null)
                        {
                            mTextTitle.text = API.Text.GetUIString("Redeploy_JianShe");
                        }
                        break;
                    case MarchType.PURPOSE_TYPE_Defend:
                        if (mTextTitle != null)
                        {
                            mTextTitle.text = API.Text.GetUIString("Redeploy_ZhuJun");
                        }
                        break;
                    case MarchType.PURPOSE_TYPE_AUTO_DEFEND:
                        if (mTextTitle != null)
                        {
                            mTextTitle.text = API.Text.GetUIString("UIRedeploy59");
                        }
                        break;
                    case MarchType.PURPOSE_TYPE_SWEEP:
                        if (mTextTitle != null)
                        {
                            mTextTitle.text = API.Text.GetUIString("Redeploy_SuppleSweep");
                        }
                        break;
                    case MarchType.PURPOSE_TYPE_AUTO_SAODANG:
                        if (mTextTitle != null)
                        {
                            mTextTitle.text = API.Text.GetUIString("UI_AutoSaoDang");
                        }
                        break;
                    case MarchType.PURPOSE_TYPE_AUTO_EXPEDITION:
                        if (mTextTitle != null)
                        {
                            mTextTitle.text = API.Text.GetUIString("UI_AutoExpedition");
                        }
                        break;
                    case MarchType.PURPOSE_TYPE_PVP:
                        if (mTextTitle != null)
                        {
                            mTextTitle.text = API.Text.GetUIString("UI_PVP");
                        }
                        break;
                    case MarchType.PURPOSE_TYPE_COLLECT:
                        if (mTextTitle != null)
                        {
                            mTextTitle.text = API.Text.GetUIString("UI_Collect");
                        }
                        break;
                    case MarchType.PURPOSE_TYPE_SEARCH:
                        if (mTextTitle != null)
                        {
                            mTextTitle.text = API.Text.GetUIString("UI_Search");
                        }
                        break;
                    case MarchType.PURPOSE_TYPE_TRAIN:
                        if (mTextTitle != null)
                        {
                            mTextTitle.text = API.Text.GetUIString("UI_Train");
                        }
                        break;
                    case MarchType.PURPOSE_TYPE_SALVAGE:
                        if (mTextTitle != null)
                        {
                            mTextTitle.text = API.Text.GetUIString("UI_Salvage");
                        }
                        break;
                    case MarchType.PURPOSE_TYPE_TRADE_HOME_TO_SRC:
                        if (mTextTitle != null)
                        {
                            mTextTitle.text = API.Text.GetUIString("UI_Trade20");
                        }
                        break;
                    case MarchType.PURPOSE_TYPE_TALKING_SRC_TO_DST_TRADE:
                    case MarchType.PURPOSE_TYPE_TALKING_DST_TO_SRC_TRADE:
                        if (mTextTitle != null)
                        {
                            mTextTitle.text = API.Text.GetUIString("UI_GrowthReward_04");
                        }
                        break;
                    // The five singularity purposes also request all hero assist records from
                    // HeroAssistDataService; a missing service is skipped without error.
                    case MarchType.PURPOSE_TYPE_STUDY_SINGULARTIY:
                        {
                            if (mTextTitle != null)
                            {
                                mTextTitle.text = API.Text.GetUIString("UI_SingularityStudy");
                            }
                            HeroAssistDataService assistService = API.DataService.Get<HeroAssistDataService>();
                            if (assistService != null)
                            {
                                assistService.QueryAllHeroAJRecordData();
                            }
                        }
                        break;
                    case MarchType.PURPOSE_TYPE_SINGULARITY_HUNT:
                        if (mTextTitle != null)
                        {
                            mTextTitle.text = API.Text.GetUIString("UI_SearchTreasure");
                        }

                        HeroAssistDataService assistService2 = API.DataService.Get<HeroAssistDataService>();
                        if (assistService2 != null)
                        {
                            assistService2.QueryAllHeroAJRecordData();
                        }
                        break;
                    case MarchType.PURPOSE_TYPE_SINGULARITY_SECRETS:
                        {
                            if (mTextTitle != null)
                            {
                                mTextTitle.text = API.Text.GetUIString("UI_SearchSecret");
                            }
                            HeroAssistDataService assistService = API.DataService.Get<HeroAssistDataService>();
                            if (assistService != null)
                            {
                                assistService.QueryAllHeroAJRecordData();
                            }
                        }
                        break;
                    case MarchType.PURPOSE_TYPE_SINGULARITY_ADDRESSING:
                        {
                            if (mTextTitle != null)
                            {
                                mTextTitle.text = API.Text.GetUIString("UI_SearchAddress");
                            }
                            HeroAssistDataService assistService = API.DataService.Get<HeroAssistDataService>();
                            if (assistService != null)
                            {
                                assistService.QueryAllHeroAJRecordData();
                            }
                        }
                        break;
                    case MarchType.PURPOSE_TYPE_SINGULARITY_PROBE:
                        {
                            if (mTextTitle != null)
                            {
                                mTextTitle.text = API.Text.GetUIString("UI_SearchInFog");
                            }
                            HeroAssistDataService assistService = API.DataService.Get<HeroAssistDataService>();
                            if (assistService != null)
                            {
                                assistService.QueryAllHeroAJRecordData();
                            }
                        }
                        break;
                    default:
                        if (mTextTitle != null)
                        {
                            mTextTitle.text = API.Text.GetUIString("MainPanel_MarchStateFight");
                        }
                        break;
                }
            }

            // UpdateTip here reads whatever mArmyList holds at this point: the list from the last
            // ShowArmy call, or null before the first one.
            QueryAJJob();

            UpdateTip();
        }

        /// <summary>
        /// Requests all hero assist records for the five singularity purposes only, and does
        /// nothing for other purposes or when no logic object is set; ShowArmy also calls it, so
        /// the records are requested again each time the list is refilled.
        /// </summary>
        private void QueryAJJob()
        {
            if (mChooseArmyLogic != null)
            {
                switch (mChooseArmyLogic.MarchT)
                {
                    case MarchType.PURPOSE_TYPE_STUDY_SINGULARTIY:
                    case MarchType.PURPOSE_TYPE_SINGULARITY_HUNT:
                    case MarchType.PURPOSE_TYPE_SINGULARITY_SECRETS:
                    case MarchType.PURPOSE_TYPE_SINGULARITY_ADDRESSING:
                    case MarchType.PURPOSE_TYPE_SINGULARITY_PROBE:
                        HeroAssistDataService assistService = API.DataService.Get<HeroAssistDataService>();
                        if (assistService != null)
                        {
                            assistService.QueryAllHeroAJRecordData();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Builds at most one tip message: a purpose-specific check first, then a reach check that
        /// can override it. For the purpose checks only armies whose move status is
        /// ARMY_DYNAMIC_STATUS_NULL are tested, and the scan stops at the first one that passes;
        /// the tip is set only when none pass. The tip box and the chosen-army flag are then
        /// toggled in opposite directions depending on whether the message is empty.
        /// </summary>
        protected void UpdateTip()
        {
            string tipStr = string.Empty;
            if (mChooseArmyLogic != null && mTipText != null && mArmyList != null)
            {
                int level = 0;
                bool useItem = false;
                bool existItem = false;
                // These ref values are filled by the HeroManager calls below but not read
                // afterwards; only the boolean each call returns decides the tip.
                Dictionary<string, HeroManager.AssistJobSkillCond> condDic = null;
                switch (mChooseArmyLogic.MarchT)
                {
                    case MarchType.PURPOSE_TYPE_COLLECT:
                    case MarchType.PURPOSE_TYPE_SEARCH:
                    case MarchType.PURPOSE_TYPE_SALVAGE:
                        bool exist = false;
                        bool allItem = false;
                        // Example: with three armies, where the first is marching, the second is
                        // idle but CalculateSearchEtcCond returns false, and the third is idle and
                        // returns true, the loop skips the first, tests the second, stops at the
                        // third, and no tip is set. allItem is overwritten by each call.
                        for (int i = 0; i < mArmyList.Count; i++)
                        {
                            // Only armies with no move status (staying put) count. Marching armies are ignored
                            // even if they would qualify.
                            if (mArmyList[i] != null && mArmyList[i].army != null &&
                                mArmyList[i].army.GetMoveStatus() == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_NULL)
                            {
                                exist = HeroManager.Instance.CalculateSearchEtcCond(mArmyList[i].army.strUID, ref allItem);
                                if (exist == true)
                                {
                                    break;
                                }
                            }
                        }

                        if (exist == false)
                        {
                            tipStr = API.Text.GetSysString("map_msg_error_68");
                        }
                        break;
                    case MarchType.PURPOSE_TYPE_TRADE_HOME_TO_SRC:
                    case MarchType.PURPOSE_TYPE_TRADE_SRC_TO_DST:
                    case MarchType.PURPOSE_TYPE_TRADE_DST_TO_SRC:
                    case MarchType.PURPOSE_TYPE_TALKING_SRC_TO_DST_TRADE:
                    case MarchType.PURPOSE_TYPE_TALKING_DST_TO_SRC_TRADE:
                        bool tradeExist = false;
                        bool allTradeItem = false;
                        for (int i = 0; i < mArmyList.Count; i++)
                        {
                            if (mArmyList[i] != null && mArmyList[i].army != null &&
                                mArmyList[i].army.GetMoveStatus() == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_NULL)
                            {
                                // Each item's own MarchT is passed to the check, not
                                // mChooseArmyLogic.MarchT.
                                tradeExist = HeroManager.Instance.CalculateTradeSkillCond(mArmyList[i].army.strUID, mArmyList[i].MarchT, ref condDic, ref allTradeItem);
                                if (tradeExist == true)
                                {
                                    break;
                                }
                            }
                        }

                        if (tradeExist == false)
                        {
                            tipStr = API.Text.GetSysString("tips_trade_house_error_100");
                        }
                        break;
                    case MarchType.PURPOSE_TYPE_STUDY_SINGULARTIY:
                        bool studyExist = false;
                        for (int i = 0; i < mArmyList.Count; i++)
                        {
                            if (mArmyList[i] != null && mArmyList[i].army != null &&
                                mArmyList[i].army.GetMoveStatus() == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_NULL)
                            {
                                // An idle army counts when its study rate per minute at the target
                                // coordinates is positive; a rate of exactly 0 or below does not.
                                float value = HeroManager.Instance.CalculateArmyStudySingularityValuePerMinute(mArmyList[i].army.strUID, mChooseArmyLogic.TargetX, mChooseArmyLogic.TargetY);
                                if (value > 0f)
                                {
                                    studyExist = true;
                                    break;
                                }
                            }
                        }

                        if (studyExist == false)
                        {
                            tipStr = API.Text.GetSysString("tips_singularity_error_100");
                        }
                        break;
                    case MarchType.PURPOSE_TYPE_SINGULARITY_HUNT:
                    case MarchType.PURPOSE_TYPE_SINGULARITY_SECRETS:
                    case MarchType.PURPOSE_TYPE_SINGULARITY_ADDRESSING:
                    case MarchType.PURPOSE_TYPE_SINGULARITY_PROBE:
                        bool huntExist = false;
                        for (int i = 0; i < mArmyList.Count; i++)
                        {
                            if (mArmyList[i] != null && mArmyList[i].army != null &&
                                mArmyList[i].army.GetMoveStatus() == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_NULL)
                            {
                                huntExist = HeroManager.Instance.CalculateAssistJobSkillCond(mArmyList[i].army.strUID, mArmyList[i].MarchT, ref condDic, ref level, ref useItem, ref existItem);
                                if (huntExist == true)
                                {
                                    break;
                                }
                            }
                        }

                        // Each of the four purposes that reach this point has its own failure
                        // message, since the outer case list matches this inner switch.
                        if (huntExist == false)
                        {
                            switch (mChooseArmyLogic.MarchT)
                            {
                                case MarchType.PURPOSE_TYPE_SINGULARITY_HUNT:
                                    tipStr = API.Text.GetSysString("tips_singularity_error_15");
                                    break;
                                case MarchType.PURPOSE_TYPE_SINGULARITY_PROBE:
                                    tipStr = API.Text.GetSysString("tips_singularity_error_26");
                                    break;
                                case MarchType.PURPOSE_TYPE_SINGULARITY_SECRETS:
                                    tipStr = API.Text.GetSysString("tips_singularity_error_11");
                                    break;
                                case MarchType.PURPOSE_TYPE_SINGULARITY_ADDRESSING:
                                    tipStr = API.Text.GetSysString("tips_singularity_error_19");
                                    break;
                            }
                        }
                        break;
                }
            }

            // The reach check runs for every purpose and replaces any earlier tip when no listed
            // army has CanReach equal to 1. For example, a search where no idle army qualifies and
            // none can reach shows only the path-blocked text. A null or empty list skips the
            // check.
            if (mArmyList != null && mArmyList.Count > 0)
            {
                bool isReach = false;
                for (int i = 0; i < mArmyList.Count; i++)
                {
                    if (mArmyList[i] != null && mArmyList[i].army != null && mArmyList[i].CanReach == 1)
                    {
                        isReach = true;
                        break;
                    }
                }

                if (!isReach && mArmyList.Count > 0)
                {
                    tipStr = API.Text.GetUIString("ChooseArmyPanel_PathBlock");
                }
            }

            if (mObjChoosenArmyFlag != null)
            {
                // A null or empty tip shows the flag; any message hides it.
                mObjChoosenArmyFlag.SetActive(string.IsNullOrEmpty(tipStr));
            }

            if (mTipText != null && mTipText.transform.parent != null)
            {
                mTipText.text = tipStr;
                mTipText.transform.parent.gameObject.SetActive(!string.IsNullOrEmpty(tipStr));
            }
        }

        /// <summary>
        /// A null list returns before anything changes, including the assist-record request. A
        /// non-empty list is stored as mArmyList with its first entry preselected. An empty one
        /// clears the cells and the selection but leaves mArmyList as it was, so UpdateTip still
        /// reads the previous armies.
        /// </summary>
        public void ShowArmy(List<ArmyItem> list)
        {
            if (list == null)
            {
                return;
            }

            QueryAJJob();
            if (mArmyListScrollRect != null)
            {
                mArmyListScrollRect.ClearCells(false);

                if (list != null && list.Count > 0)
                {
                    // The view gets its own ArrayList holding the same ArmyItem references. Field
                    // changes on an item, as UpdateArmyInfo makes, are seen through those shared
                    // references. Replacing an entry in mArmyList reaches the view only when
                    // UpdateArmy passes a new ArrayList.
                    mArmyListScrollRect.SetObjectsToFill(new ArrayList(list));
                    mSelectArmy = list[0];
                    mArmyList = list;
                }
                else
                {
                    mSelectArmy = null;
                }

                mArmyListScrollRect.RefreshCells();
                mArmyListScrollRect.RefillCells();
            }

            UpdateTip();
        }

        /// <summary>
        /// Puts the new ArmyInfo into every entry whose army has the same strUID, without stopping
        /// at the first match. It then redraws the cells and recomputes the tip from the updated
        /// move status and reach values. mSelectArmy, when it is one of these entries, sees the new
        /// army too.
        /// </summary>
        public void UpdateArmyInfo(ArmyInfo armyInfo)
        {
            if (mArmyList != null)
            {
                for (int i = 0; i < mArmyList.Count; i++)
                {
                    if (mArmyList[i] != null && mArmyList[i].army != null &&
                        mArmyList[i].army.strUID.Equals(armyInfo.strUID))
                    {
                        mArmyList[i].army = armyInfo;
                    }
                }
            }

            if (mArmyListScrollRect != null)
            {
                mArmyListScrollRect.RefreshCells();
            }

            UpdateTip();
        }

        /// <summary>
        /// Replaces the entry whose army strUID matches item's, selects item, and hands the view a
        /// fresh ArrayList so the replacement is displayed; unlike ShowArmy it does not refill
        /// cells. It expects ShowArmy to have stored a list and every entry and item to carry an
        /// army.
        /// </summary>
        public void UpdateArmy(ArmyItem item)
        {
            if (mArmyListScrollRect != null)
            {
                for (int i = 0; i < mArmyList.Count; i++)
                {
                    if (mArmyList[i].army.strUID.Equals(item.army.strUID))
                    {
                        mArmyList[i] = item;
                    }
                }

                mSelectArmy = item;
                mArmyListScrollRect.SetObjectsToFill(new ArrayList(mArmyList));
                mArmyListScrollRect.RefreshCells();
            }

            UpdateTip();
        }

        /// <summary>
        /// Handles a tap on an army cell; the event's first data object is the tapped ArmyItem. In
        /// quick-attack mode the choice goes straight to OnSendChooseArmy with the item, the march
        /// type and 1, skipping every check below. Otherwise the item becomes the selection, a
        /// tired army outside the main city scene opens the help overlay and stops, Attackable must
        /// pass when a limit name is set, and ShowChuZhengInfo dispatches the next step.
        /// </summary>
        private void OnSelectedArmy(BubbleEventBase oEvent)
        {
            BubbleEvent evt = oEvent as BubbleEvent;

            if (evt != null && mChooseArmyLogic != null)
            {
                ArmyItem item = evt.data.GetObject(0) as ArmyItem;
                if (item != null)
                {
                    if (API.Setting.QuickAttack == true)
                    {

                        if (mChooseArmyLogic != null)
                        {
                            var varStore = VarStore.CreateVarStore();
                            varStore.AddObject(item);
                            varStore.AddInt((int)mChooseArmyLogic.MarchT);
                            varStore.AddInt(1);
                            mChooseArmyLogic.OnSendChooseArmy(varStore);
                        }
                        return;
                    }

                    mSelectArmy = item;

                    // Tiredness is only checked outside the main city scene; inside it a tired
                    // army proceeds like any other.
                    if (item.army.Status == ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_TIRED && API.Scene.CurSceneType != Manager.SceneManager.SceneType.MainCityScene)
                    {
                        if (mObjHelp != null)
                        {
                            mObjHelp.SetActive(true);
                        }
                        return;
                    }
                }
                // Also reached when the event carried no ArmyItem, in which case mSelectArmy keeps
                // its previous value.
                if (!string.IsNullOrEmpty(mPropLimitType))
                {
                    bool attack = Attackable();
                    if (!attack)
                    {
                        return;
                    }
                }
                ShowChuZhengInfo();
            }
        }

        /// <summary>
        /// Decides whether any general of the selected army can still gain the stat named by
        /// mPropLimitType at the target. A missing world-trend service, missing age data, an army
        /// with no generals or an unknown stat name each log and return true, letting the selection
        /// proceed. A missing ArmyInfoService returns false.
        /// </summary>
        private bool Attackable()
        {
            if (mChooseArmyLogic == null)
            {
                return false;
            }
            if (!API.DataService.StateRunning<WorldTrendDataService>())
            {
                LogHelper.LogError("WorldTrendDataService is not running");
                return true;
            }
            var serializer = API.Serial.GetSerializer<PropTopLimitSerializer>();
            // The starting cap is the PropLimit of the entry keyed by the current age id.
            var info = serializer.Get((int)API.DataService.Get<WorldTrendDataService>().CurAgeId);
            if (info == null)
            {
                LogHelper.LogError("PropTopLimitInfo is nil! ");
                return true;
            }
            //最高资源采集提升上限
            int PropMaxLimit = info.PropLimit;

            var PropLimitByLevelSerializer = API.Serial.GetXmlSerializer<PropLimitByLevelSerializer>();

            var resBlockSerializer = API.Serial.GetSerializer<ResourcesBlockSerializer>();
            //访问位置的tile
            int x = 0;
            int y = 0;
            // Target data coordinates are converted to tile coordinates before the tile lookup;
            // with no tile, resource entry or level entry, the age cap stays in force.
            WorldMapManager.Instance.TileMap.GetTileCoordByData(mChooseArmyLogic.TargetX, mChooseArmyLogic.TargetY, ref x, ref y);
            Tile tile = Tile.Get(x, y);
            if (tile != null)
            {
                // The block key packs resource id and level in decimal, e.g. resId 12 and resLevel
                // 3 give 1203; keys stay distinct only for resLevel 0 to 99.
                int resourceBlockId = tile.resId * 100 + tile.resLevel;
                if (resBlockSerializer != null)
                {
                    var resInfo = resBlockSerializer.GetResourcesblockInfo(resourceBlockId);
                    if (resInfo != null)
                    {
                        //是资源地才会有最高资源采集提升上限限制
                        if (resInfo.ResType == 163 || resInfo.ResType == 164 || resInfo.ResType == 165 || resInfo.ResType == 166)
                        {
                            if (PropLimitByLevelSerializer != null)
                            {
                                var infoLevel = PropLimitByLevelSerializer.GetPropLimitByLevelInfoByLevel(resInfo.ResLevel);
                                if (infoLevel != null)
                                {
                                    //访问位置的资源采集提升上限
                                    PropMaxLimit = infoLevel.PropLimit;
                                }
                            }
                        }
                    }
                }
            }
            
            var service = API.DataService.Get<ArmyInfoService>();
            if (service == null)
            {
                return false;
            }

            // Reads mSelectArmy.army.strUID, so a selection must exist here; it comes from the
            // tapped item or from ShowArmy's preselection.
            List<General> armyGeneralInfo = service.GetGeneralsByArmy(mSelectArmy.army.strUID);
            // One general below the cap is enough. For example, with a cap of 50 and "AtkResAdd"
            // values of 50 and 42, the first general fails the test and the second returns true.
            // Only when every general is at or above the cap does the loop finish, show the limit
            // message and return false.
            if (armyGeneralInfo != null && armyGeneralInfo.Count > 0)
            {
                for (int i = 0; i < armyGeneralInfo.Count; i++)
                {
                    switch (mPropLimitType)
                    {
                        case "AtkResAdd":
                            if (armyGeneralInfo[i].AtkResAdd < PropMaxLimit)
                            {
                                return true;
                            }
                            break;
                        case "DefResAdd":
                            if (armyGeneralInfo[i].DefResAdd < PropMaxLimit)
                            {
                                return true;
                            }
                            break;
                        case "DevelopResAdd":
                            if (armyGeneralInfo[i].DevelopResAdd < PropMaxLimit)
                            {
                                return true;
                            }
                            break;
                        case "PolicyResAdd":
                            if (armyGeneralInfo[i].PolicyResAdd < PropMaxLimit)
                            {
                                return true;
                            }
                            break;
                        // An unrecognised name returns true at the first general, so the selection
                        // is not blocked.
                        default:
                            LogHelper.LogError("mPropLimitType is error");
                            return true;
                    }
                }
            }
            else
            {
                LogHelper.LogError("ArmyDataManager.Instance.armyGeneralInfo doesnt ContainsKey(mSelectArmy.army.generalUID)");
                return true;
            }

            // The message is formatted with the localized text looked up by the stat name itself.
            API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_WorldTreasure_13", API.Text.GetUIString(mPropLimitType)));
            return false;
        }

        /// <summary>
        /// Builds a localized display name for the target, then packs the payload for the next
        /// panel. A tile whose info exists and is not CONF_CITY_TYPE_BLOCK is named by its
        /// building's city type, found by build id and then by server coordinates. A tile without
        /// info, or a block tile, is named by terrain (river, empty or lake) or by its resource
        /// entry, each followed by the level text. The name stays empty when the tile or a lookup
        /// is missing.
        /// </summary>
        private void ShowChuZhengInfo()
        {
            string name = string.Empty;
            Tile tile = WorldMapManager.Instance.GetTileByDataCoord(mChooseArmyLogic.TargetX, mChooseArmyLogic.TargetY);
            var tileInfo = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)mChooseArmyLogic.TargetX, (ushort)mChooseArmyLogic.TargetY);
            if (tile != null)
            {
                ///城堡或据点   
                if (tileInfo != null && tileInfo.CityType != CityType.CONF_CITY_TYPE_BLOCK)
                {

                    var buildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo(tileInfo.BuildId);
                    if (buildInfo == null)
                    {
                        buildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo(tileInfo.ServerX, tileInfo.ServerY);
                    }
                    if (buildInfo != null)
                    {
                        name = API.UITools.GetBuildName(buildInfo.CityType);
                    }
                }
                else
                {
                    //河流
                    var tileType = tile.GetTerrainType();
                    if (tileType == LayerSetting.TypeEnum.River)
                    {
                        name = API.StringHelper.StringBuilder(
                            API.Text.GetUIString("River"),
                            " ",
                            API.Text.GetUIString("UIUnLockRegion007", tile.resLevel)
                        );
                    }
                    else if (tileType == LayerSetting.TypeEnum.NULL)
                    {
                        name = API.StringHelper.StringBuilder(
                            API.Text.GetUIString("Redeploy_Tip_ResourceDesc4"),
                            " ",
                            API.Text.GetUIString("UIUnLockRegion007", tile.resLevel)
                        );
                    }
                    //湖泊
                    else if (tileType == LayerSetting.TypeEnum.Lake)
                    {
                        name = API.StringHelper.StringBuilder(
                            API.Text.GetUIString("Lake"),
                            " ",
                            API.Text.GetUIString("UIUnLockRegion007", tile.resLevel)
                        );
                    }
                    else
                    {
                        //资源地
                        var serializer = API.Serial.GetSerializer<ResourcesBlockSerializer>();
                        if (serializer != null)
                        {
                            var resInfo = serializer.GetRessourceInfo(tile.resId, tile.resLevel);
                            if (resInfo != null)
                            {
                                name = API.StringHelper.StringBuilder(
                                    API.Text.GetUIString(resInfo.Remark),
                                    " ",
                                    API.Text.GetUIString("UIUnLockRegion007", tile.resLevel)
                                );
                            }
                        }
                    }
                }
            }
            // Every payload except alliance transport starts with purpose, target x and y, the
            // army, false, the logic object, RealArmy and the name, then ends with
            // purpose-specific values. Receivers read by position, so any change to the order here
            // has to match the receiving side.
            if (mSelectArmy != null && mChooseArmyLogic != null)
            {
                // Singularity study is dispatched before the reach check below, so an unreachable
                // army can still go on to the study step; it ends with BuildType.
                if (mChooseArmyLogic.MarchT == MarchType.PURPOSE_TYPE_STUDY_SINGULARTIY)
                {
                    var varStore = VarStore.CreateVarStore();
                    varStore.AddInt((int)mChooseArmyLogic.MarchT);
                    varStore.AddInt(mChooseArmyLogic.TargetX);
                    varStore.AddInt(mChooseArmyLogic.TargetY);
                    varStore.AddObject(mSelectArmy);
                    varStore.AddBool(false);
                    varStore.AddObject(mChooseArmyLogic);
                    varStore.AddBool(mChooseArmyLogic.RealArmy);
                    varStore.AddString(name);
                    varStore.AddInt(mChooseArmyLogic.BuildType);
                    DispatchEvent(new UIEvent(CLICK_STUDY_SINGULARITY, varStore));
                }
                else
                {
                    // An army outside the inner city with CanReach 0 is refused with a peace-world
                    // or path-blocked message unless the purpose is STORM; an army with bInnerCity
                    // set skips this check.
                    if (!mSelectArmy.bInnerCity && mSelectArmy.CanReach == 0 && mChooseArmyLogic.MarchT != MarchType.PURPOSE_TYPE_STORM)
                    {
                        var trendService = API.DataService.Get<WorldTrendDataService>();

                        if (trendService != null && trendService.InPeaceWorld())
                        {
                            API.CommonUI.ShowSystemText(API.Text.GetUIString("ChooseArmyPanel_InPeace"));
                        }
                        else
                        {
                            API.CommonUI.ShowSystemText(API.Text.GetUIString("ChooseArmyPanel_PathBlock"));
                        }

                        return;
                    }

                    // Transfers end with the destination city UID instead of a build type.
                    if (mChooseArmyLogic.MarchT == MarchType.PURPOSE_TYPE_TRANSFER)
                    {
                        var varStore = VarStore.CreateVarStore();
                        varStore.AddInt((int)mChooseArmyLogic.MarchT);
                        varStore.AddInt(mChooseArmyLogic.TargetX);
                        varStore.AddInt(mChooseArmyLogic.TargetY);
                        varStore.AddObject(mSelectArmy);
                        varStore.AddBool(false);
                        varStore.AddObject(mChooseArmyLogic);
                        varStore.AddBool(mChooseArmyLogic.RealArmy);
                        varStore.AddString(name);
                        varStore.AddString(mChooseArmyLogic.strCityUID);
                        DispatchEvent(new UIEvent(CLICK_SHOWARMYGENERAL, varStore));
                    }
                    else if (mChooseArmyLogic.MarchT == MarchType.PURPOSE_TYPE_Defend || mChooseArmyLogic.MarchT == MarchType.PURPOSE_TYPE_AUTO_DEFEND || mChooseArmyLogic.MarchT == MarchType.PURPOSE_TYPE_FIGHT
                            || mChooseArmyLogic.MarchT == MarchType.PURPOSE_TYPE_SWEEP
                            || mChooseArmyLogic.MarchT == MarchType.PURPOSE_TYPE_AUTO_SAODANG
                            || mChooseArmyLogic.MarchT == MarchType.PURPOSE_TYPE_AUTO_EXPEDITION
                            || mChooseArmyLogic.MarchT == MarchType.PURPOSE_TYPE_STORM
                            || mChooseArmyLogic.MarchT == MarchType.PURPOSE_TYPE_PVP
                            || mChooseArmyLogic.MarchT == MarchType.PURPOSE_TYPE_TRAIN
                            || mChooseArmyLogic.MarchT == MarchType.PURPOSE_TYPE_COLLECT)
                    {
                        // For FIGHT, Defend, AUTO_DEFEND, SWEEP, AUTO_SAODANG, AUTO_EXPEDITION,
                        // STORM, PVP, TRAIN and COLLECT, the payload ends with the target's Troops
                        // and then Level.
                        var varStore = VarStore.CreateVarStore();
                        varStore.AddInt((int)mChooseArmyLogic.MarchT);
                        varStore.AddInt(mChooseArmyLogic.TargetX);
                        varStore.AddInt(mChooseArmyLogic.TargetY);
                        varStore.AddObject(mSelectArmy);
                        varStore.AddBool(false);
                        varStore.AddObject(mChooseArmyLogic);
                        varStore.AddBool(mChooseArmyLogic.RealArmy);
                        varStore.AddString(name);
                        varStore.AddInt(mChooseArmyLogic.Troops);
                        varStore.AddInt(mChooseArmyLogic.Level);
                        DispatchEvent(new UIEvent(CLICK_SHOWARMYGENERAL, varStore));
                    }
                    else if (mChooseArmyLogic.MarchT == MarchType.PURPOSE_TYPE_ALLIANCETRANSPORT)
                    {
                        // Alliance transport has its own layout and event code: logic object,
                        // army, WorldBuildInfo, then target x and y.
                        var varStore = VarStore.CreateVarStore();
                        varStore.AddObject(mChooseArmyLogic);
                        varStore.AddObject(mSelectArmy);
                        varStore.AddObject(mChooseArmyLogic.WorldBuildInfo);
                        varStore.AddInt(mChooseArmyLogic.TargetX);
                        varStore.AddInt(mChooseArmyLogic.TargetY);

                        DispatchEvent(new UIEvent(CLICK_SHOW_TRANSPORT, varStore));
                    }
                    else
                    {
                        // All remaining purposes, such as search, salvage, trade and the
                        // singularity hunts, use the study layout ending in BuildType but with
                        // CLICK_SHOWARMYGENERAL.
                        var varStore = VarStore.CreateVarStore();
                        varStore.AddInt((int)mChooseArmyLogic.MarchT);
                        varStore.AddInt(mChooseArmyLogic.TargetX);
                        varStore.AddInt(mChooseArmyLogic.TargetY);
                        varStore.AddObject(mSelectArmy);
                        varStore.AddBool(false);
                        varStore.AddObject(mChooseArmyLogic);
                        varStore.AddBool(mChooseArmyLogic.RealArmy);
                        varStore.AddString(name);
                        varStore.AddInt(mChooseArmyLogic.BuildType);
                        DispatchEvent(new UIEvent(CLICK_SHOWARMYGENERAL, varStore));
                    }
                }
            }
        }

        /// <summary>
        /// Both the close button and the background mask dispatch the generic close event; the
        /// panel does not hide itself here.
        /// </summary>
        private void OnClickBtnCloseHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        /// <summary>
        /// Only defers to the base; mArmyList, mSelectArmy and mChooseArmyLogic keep their values
        /// until the next OnShow and ShowArmy.
        /// </summary>
        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Detaches the listeners added in OnStart and drops the widget references; the list is
        /// cleared with ClearCells(true) here, whereas ShowArmy passes false, and its event
        /// listeners are removed before the reference is released.
        /// </summary>
        public override void OnDestroy()
        {
            if (mBtnClose != null)
            {
                mBtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mBtnClose = null;
            }
            if (mBtnCloseBG != null)
            {
                mBtnCloseBG.onClick.RemoveListener(OnClickBtnCloseHandler);
                mBtnCloseBG = null;
            }
            if (mCreatArmy != null)
            {
                mCreatArmy.onClick.RemoveListener(OnCreateArmyHandler);
                mCreatArmy = null;
            }

            if (mArmyListScrollRect != null)
            {
                mArmyListScrollRect.ClearCells(true);
                mArmyListScrollRect.RemoveEventListeners();
                mArmyListScrollRect = null;
            }
            if (mBtnHelpClose != null)
            {
                mBtnHelpClose.onClick.RemoveListener(OnCloseHelp);
                mBtnHelpClose = null;
            }
            if (mBtnHelpMask != null)
            {
                mBtnHelpMask.onClick.RemoveListener(OnCloseHelp);
                mBtnHelpMask = null;
            }
            base.OnDestroy();
        }
    }
}
