/*
 * Replays a stored battle report one round at a time. OnShow reads a flow id and challenge type,
 * and ShowFight then starts a repeating 0.15 second timer. Each tick of ShowFightTimerH fetches
 * that flow's report units and shows the current unit's two commanders. It then rebuilds the log
 * with one line per unit up to the current index and advances the index. When every unit has been
 * shown, the timer is destroyed and canClose lets the mask close the panel. The sure button either
 * closes the panel or reopens the challenge panel matching the stored challenge type.
 */
using Civilization.Core.Event;
using Civilization.Core.Net;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Interface;
using System.Collections.Generic;

using System;
using Civilization.Core.Var;
using Civilization.Core.Timer;
using Civilization.Core.Helpers;
using UnityEngine;
using UnityEngine.Events;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    public class BattleDemoPanel : IPanel
    {
        /// <summary>
        /// Event id dispatched at the end of OnShow, after the first playback has been started and
        /// the button set.
        /// </summary>
        public const int AFTER_SHOW_PANEL = 1234;
        private LoopVerticalScrollRect mBattleScroll;
        private CButton mBtnSure;
        private CText mBtnSureTxt;
        protected CPhotoImage mMeHeroIcon;
        protected CPhotoImage mEnemyHeroIcon;
        protected CRawImage mimgBg;

        private CButton mMask;

        protected CText mMeHeroNameTxt;
        protected CText mEnemyHeroNameTxt;
        protected GameObject mBattleReportGo;
        protected AutoScaleMono mScaleMonoFight;
        protected CButton mOnBattleReportBtn;

        /// <summary>
        /// Shared timer key. ShowFight uses it to destroy an earlier playback before starting a new
        /// one, and the tick uses it to stop itself.
        /// </summary>
        private const string showTimer = "BattleDemoShowFightTimer";
        /// <summary>
        /// Index of the next report unit to reveal. ShowFight resets it to 0 and each successful
        /// tick increments it.
        /// </summary>
        private int mReportShowIndex = 0;
        /// <summary>
        /// Flow id of the report on screen. Record-change notifications are filtered against it.
        /// </summary>
        private int mReportFlowID = 0;

        /// <summary>
        /// Becomes true when playback stops on finishing or on missing data. Until then, mask
        /// clicks do nothing.
        /// </summary>
        private bool canClose;

        public BattleDemoPanel() : base("BattleDemoPanel", true) { }

        
        
        /// <summary>
        /// Looks up the widgets and hides the BattleReport header until the first unit is shown. It
        /// also subscribes to personal report record changes, which OnDestroy unsubscribes.
        /// </summary>
        override public void OnStart()
        {
            mimgBg = GetChild<CRawImage>("BG");
            if (mimgBg != null)
            {
                API.UITools.SetRawImage(mimgBg, ResourceDefine.BackgroundPath, "RankingChallenge", "default");
            }

            mMask = GetChild<CButton>("Mask");
            mMask.onClick.AddListener(OnCloseHandler);

            mBattleScroll = GetChild<LoopVerticalScrollRect>("Battle/BattleScroll");
            mBattleScroll.SetCellClass<BattleDemoCell>();

            mBtnSure = GetChild<CButton>("BtnSure");            
            mBtnSureTxt = GetChild<CText>("BtnSure/Text");

            mMeHeroIcon = GetChild<CPhotoImage>("Battle/BattleReport/Attack/General");
            mEnemyHeroIcon = GetChild<CPhotoImage>("Battle/BattleReport/Defend/General");
            mMeHeroNameTxt = GetChild<CText>("Battle/BattleReport/Attack/Name");
            mEnemyHeroNameTxt = GetChild<CText>("Battle/BattleReport/Defend/Name");
            mScaleMonoFight = GetChild<AutoScaleMono>("Battle/BattleReport/BattleType");

            mBattleReportGo = GetChild("Battle/BattleReport");
            mBattleReportGo.SetActive(false);
            mOnBattleReportBtn = GetChild<CButton>("Battle/BattleReport/ClickArea");
            mOnBattleReportBtn.onClick.AddListener(ClickReportBtn);

            BattleReportDataService battleReportDataService = API.DataService.Get<BattleReportDataService>();
            if (battleReportDataService != null && battleReportDataService.reportPersonallyRecord != null)
            {
                battleReportDataService.reportPersonallyRecord.RegistCallback(OnPersonalReportRecordChange);
            }
        }

        /// <summary>
        /// Dispatches UIEVENT_CLOSE only once canClose has been set by the timer.
        /// </summary>
        void OnCloseHandler()
        {
            if (canClose == true)
            {
                UIEvent uiEvent = new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null);
                DispatchEvent(uiEvent);
            }
        }

        /// <summary>
        /// Restarts playback from the first unit when the changed item belongs to the flow on
        /// screen, so updated report data is picked up. A null item or another flow's item is
        /// ignored.
        /// </summary>
        private void OnPersonalReportRecordChange(RecordMode mode, Record<BaseReportData> record, BaseReportData item, int row)
        {
            if (item != null && item.flowId == mReportFlowID)
            {
                ShowFight(mReportFlowID);
            }
        }

        /// <summary>
        /// True gives the "UIEnsure" label with OnClickSure, and false gives the continue label
        /// with OnClickContinue. RemoveAllListeners runs first so repeated calls never stack
        /// handlers.
        /// </summary>
        private void SetSureBtnState(bool bSure)
        {
            if (mBtnSureTxt == null || mBtnSure == null)
            {
                return;
            }
            if (bSure)
            {
                mBtnSureTxt.text = API.Text.GetUIString("UIEnsure");
                mBtnSure.onClick.RemoveAllListeners();
                mBtnSure.onClick.AddListener(OnClickSure);
            } else
            {
                mBtnSureTxt.text = API.Text.GetUIString("UI_BattleDemo_Continue");
                mBtnSure.onClick.RemoveAllListeners();
                mBtnSure.onClick.AddListener(OnClickContinue);
            }
        }
        /// <summary>
        /// Expects the flow id in slot 0 and the challenge type in slot 1. Without a VarStore, the
        /// flow id is 0 and mChallengeType keeps its previous value.
        /// </summary>
        override public void OnShow(VarStore varStore = null)
        {
            mReportFlowID = 0;
            if (varStore != null)
            {
                int offset = 0;
                mReportFlowID = varStore.GetInt(offset++);
                mChallengeType = (ChallengeType)varStore.GetInt(offset++);
            }
            base.OnShow(null);

            ShowFight(mReportFlowID);
            // This runs after ShowFight, so it overrides the state ShowFight chose from the reward
            // panels. The button reads Continue after showing until a record change reruns
            // ShowFight.
            SetSureBtnState(false);

            // 数据填充完毕后发送UI界面完成消息
            UIEvent afterShow = new UIEvent(AFTER_SHOW_PANEL, null);
            DispatchEvent(afterShow);
        }

        override public void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Undoes the subscriptions made in OnStart and clears the scroll cells before the base
        /// teardown.
        /// </summary>
        override public void OnDestroy()
        {
            BattleReportDataService battleReportDataService = API.DataService.Get<BattleReportDataService>();
            if (battleReportDataService != null && battleReportDataService.reportPersonallyRecord != null)
            {
                battleReportDataService.reportPersonallyRecord.UnRegistCallback(OnPersonalReportRecordChange);
            }

            if (mBtnSure != null)
            {
                mBtnSure.onClick.RemoveAllListeners();
                mBtnSure = null;
            }
            
            if (mOnBattleReportBtn != null)
            {
                mOnBattleReportBtn.onClick.RemoveListener(ClickReportBtn);
            }
            if (mBattleScroll != null)
            {
                mBattleScroll.ClearCells();
                mBattleScroll = null;
            }
            base.OnDestroy();
        }

        private void OnClickSure()
        {
            API.UIService.Close<BattleDemoPanelService>();
        }

        ChallengeType mChallengeType;
        /// <summary>
        /// Closes this panel, then opens the challenge panel for NPC or rank challenges, passing
        /// the challenge type as an int in slot 0. Any other challenge type only closes.
        /// </summary>
        private void OnClickContinue()
        {
            API.UIService.Close<BattleDemoPanelService>();
            VarStore varStore = VarStore.CreateVarStore();
            switch (mChallengeType)
            {
                case ChallengeType.CHALLENGE_FORMATION_NEW://新攻打NPC
                    {
                        varStore.AddInt((int)mChallengeType);
                        API.UIService.Open<NewFormationChallengePanelService>(varStore);
                    }
                    break;
                case ChallengeType.CHALLENGE_FORMATION_RANK:
                    {
                        varStore.AddInt((int)mChallengeType);
                        API.UIService.Open<RankChallengePanelService>(varStore);
                    }
                    break;
            }
        }
        
        private void ClickReportBtn()
        {
        }

        /// <summary>
        /// Any running playback is destroyed first, so two timers never feed the same list. The
        /// flow id travels to ShowFightTimerH as slot 0 of the timer's VarStore. The button shows
        /// sure while a reward panel is running and continue otherwise.
        /// </summary>
        public void ShowFight(int flowID)
        {
            if (Helper.Timer.IsHaveTimer(showTimer))
            {
                Helper.Timer.DestroyTimer(showTimer);
            }
            mReportShowIndex = 0;
            VarStore varFight = VarStore.CreateVarStore();
            varFight.AddInt(flowID);
            Helper.Timer.CreateRepeatTimer(showTimer, 0.15f, ShowFightTimerH, varFight);

            SetSureBtnState(API.UIService.StateRunning<CommonRewardPanelService>() || API.UIService.StateRunning<FullRewardPanelService>());
        }

        /// <summary>
        /// Fetched lazily and cached once non-null. While it is null, each access asks the
        /// serializer again.
        /// </summary>
        public HeroSerializer hs
        {
            get
            {
                if (_hs == null)
                    _hs = API.Serial.GetSerializer<HeroSerializer>();
                return _hs;
            }
        }
        HeroSerializer _hs;

        /// <summary>
        /// Returns an empty string when the serializer or the hero entry is missing, so callers
        /// always get a non-null name.
        /// </summary>
        private string GetHeroName(string id)
        {
            if (hs != null)
            {
                HeroInfo heroInfo = hs.GetHeroInfoByHeroId(id);
                if (heroInfo != null)
                {
                    return API.Text.GetNameString(heroInfo.Name);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// l fills the Attack side and r the Defend side. If either icon is missing, it returns
        /// before the header is made visible.
        /// </summary>
        public void ShowFightGeneral(General l, General r)
        {
            if (mMeHeroIcon == null || mEnemyHeroIcon == null)
            {
                return;
            }
            mMeHeroIcon.SetTexture(API.UITools.GetHeroPath(l.strID));
            mEnemyHeroIcon.SetTexture(API.UITools.GetHeroPath(r.strID));
            mMeHeroNameTxt.text = GetHeroName(l.strID);
            mEnemyHeroNameTxt.text = GetHeroName(r.strID);
            mBattleReportGo.SetActive(true);
        }

        /// <summary>
        /// One playback step per timer tick.
        /// </summary>
        private void ShowFightTimerH(VarStore var)
        {
            // These two early returns leave the timer running, so the next tick tries again.
            if (mBattleScroll == null)
            {
                return;
            }
            BattleReportDataService dataService = API.DataService.Get<BattleReportDataService>();
            if (dataService == null)
            {
                return;
            }

            DFormationSer sscDFormationSer = API.Serial.GetXmlSerializer<DFormationSer>();
            if (var == null || sscDFormationSer == null)
            {
                canClose = true;
                return;
            }

            // Slot 0 holds the flow id packed by ShowFight.
            int flowID = var.GetInt(0);
            List<BattleReportUnit> list = dataService.GetReportUnitDataByFlowID(flowID);
            // The flow has no report units, so playback stops at once and closing is allowed.
            if (list == null)
            {
                Helper.Timer.DestroyTimer(showTimer);
                canClose = true;
                return;
            }

            LogHelper.Log("BattleCount: " + list.Count);
            for (int i = 0; i < list.Count; i++)
            {
                LogHelper.Log("Battle, " + i.ToString() + " " + list[i].mstrBrrColEnemyName);
            }

            // All units are shown, or the header widgets are gone. The battle-type scale animation
            // is stopped and frozen at 0.8.
            if (mReportShowIndex >= list.Count || mMeHeroIcon == null)
            {
                Helper.Timer.DestroyTimer(showTimer);
                canClose = true;
                if (mScaleMonoFight != null)
                {
                    mScaleMonoFight.enabled = false;
                    mScaleMonoFight.transform.localScale = Vector3.one * 0.8f;
                }
                //弱化战报显示过程，直接关闭界面
                if (list.Count > 1)
                {
                    // For reports with more than one unit, the panel closes itself when a reward
                    // panel is running. A single-unit report stays open.
                    if (API.UIService.StateRunning<CommonRewardPanelService>() || API.UIService.StateRunning<FullRewardPanelService>())
                    {
                        API.UIService.Close<BattleDemoPanelService>();
                    }
                }
                return;
            }

            // Left general comes from the unit's Role fields and right from its Enemy fields.
            BattleReportUnit unit = list[mReportShowIndex];
            General LeftGeneral = new General();
            LeftGeneral.strID = unit.mstrBrrColRoleCmdr;
            LeftGeneral.nLevel = unit.mBrrColRoleCmdrLevel;
            LeftGeneral.nColor = unit.mBrrColRoleCmdrRankLevel;
            LeftGeneral.nStage = unit.mBrrColRoleRedRankLevel;
            LeftGeneral.nCharacterSuitID = unit.mstrBrrColRoleSuitID;
            LeftGeneral.nSoldierLvType=unit.mRoleSoldierLvType;

            General RightGeneral = new General();
            RightGeneral.strID = unit.mstrBrrColEnemyCmdr;
            RightGeneral.nLevel = unit.mBrrColEnemyCmdrLevel;
            RightGeneral.nColor = unit.mBrrColEnemyCmdrRankLevel;
            RightGeneral.nStage = unit.mBrrColEnemyRedRankLevel;
            RightGeneral.nCharacterSuitID = unit.mstrBrrColEnemySuitID;
            RightGeneral.nSoldierLvType=unit.mEnemySoliderLvType;

            ShowFightGeneral(LeftGeneral, RightGeneral);


            // The list is rebuilt from scratch on each tick, covering units 0 through
            // mReportShowIndex inclusive. Example: with 3 units, ticks show 1, 2 and 3 lines, and
            // the fourth tick takes the finished branch.
            List<BattleDemoCellData> cellDataList = new List<BattleDemoCellData>();
            for (int i = 0; i <= mReportShowIndex; i++)
            {
                unit = list[i];

                string selfName = API.Text.GetNameString(GetHeroName(unit.mstrBrrColRoleCmdr));
                string enemyName = API.Text.GetNameString(GetHeroName(unit.mstrBrrColEnemyCmdr));
                string selfFormationName = string.Empty;
                string enemyFormationName = string.Empty;

                DFormationInfo selfFormation = sscDFormationSer.GetFormationById(unit.mBrrColRoleFormation);
                DFormationInfo enemyFormation = sscDFormationSer.GetFormationById(unit.mBrrColEnemyFormation);
                // Formation names are filled only when both formations are found. Otherwise both
                // stay empty in the text.
                if (selfFormation != null && enemyFormation != null)
                {
                    selfFormationName = API.Text.GetUIString(selfFormation.Name);
                    enemyFormationName = API.Text.GetUIString(enemyFormation.Name);
                }

                if (unit.mBrrColResult == 1)//本方溃败
                {
                    // i + 1 makes the first round read 1.
                    cellDataList.Add(new BattleDemoCellData(API.Text.GetUIString("UI_BattleDemo_Defeat", (i + 1).ToString(), selfName, selfFormationName, enemyName, enemyFormationName)));
                }
                else if (unit.mBrrColResult == 0)
                {
                    // A result of 0 uses the draw template with the same argument order as the
                    // defeat line.
                    cellDataList.Add(new BattleDemoCellData(API.Text.GetUIString("UI_BattleDemo_Draw", (i + 1).ToString(), selfName, selfFormationName, enemyName, enemyFormationName)));
                }
                else
                {
                    // Any result other than 0 or 1 reuses the defeat template with the enemy named
                    // first. The text is then wrapped in the StaticsFontColorRed2 format.
                    cellDataList.Add(new BattleDemoCellData(API.Text.GetUIString("StaticsFontColorRed2", API.Text.GetUIString("UI_BattleDemo_Defeat", (i + 1).ToString(), enemyName, enemyFormationName, selfName, selfFormationName))));
                }
            }
            // The whole list replaces the scroll's contents each tick, and cells are then refilled
            // starting from the end.
            mBattleScroll.SetObjectsToFill(new System.Collections.ArrayList(cellDataList));
            mBattleScroll.RefillCellsFromEnd();

            // Advances so the next tick adds one more line.
            mReportShowIndex++;
        }
    }
}
