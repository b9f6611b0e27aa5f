/*
 * Drives a formation challenge screen: it binds its child widgets in OnStart, then on each show
 * fits the layout to the screen, fills the top and bottom texts from the first challenge data
 * entry, and lays that challenge's guards out over a horizontally scrolling strip of background
 * cells. Record changes rerun the texts and the guard layout, and screen change events rerun
 * ScreenAdaption, which rebuilds the strip when the screen outgrows it. A snapshot of the previous
 * guard list lets each layout mark guards whose defeat flag changed, so their cells can animate in
 * order. Attack clicks are throttled by server time before an Attack UIEvent is dispatched, and
 * FormatioNGuardCellData carries each guard's data into its cell.
 */
using System.Collections.Generic;
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Lanuch;
using UnityEngine;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 新副本挑战界面
    /// </summary>
    public class NewFormationChallengePanel : IPanel
    {
        /// <summary>
        /// Event codes carried by the UIEvents this panel dispatches; ClickFormationScrollBG is the
        /// code the background scroll raises, and OnStart routes it to the attack handler.
        /// </summary>
        public const int AFTER_SHOW_PANEL   = 1000 + 2;
        public const int Attack             = 10000 + 1;          // 攻击
        public const int ClickHero          = 10000 + 3;          // 点击英雄
        public const int ClickReward        = 10001 + 4;          // 点击奖励
        public const int ClickFormationScrollBG = 20001;

        private const string NormalStar          = "UI_CardInfo_FullStar";
        private const string RedStar             = "UI_CardInfo_UpgradeStar";

        #region Screen Adaption Fields

        /// <summary>
        /// MIN_MATCH_WIDTH_RATIO is written to the scaler's matchWidthOrHeight by both
        /// SetRenderCamera and ChangeMatchWidthOrHeight, whatever widthMatch value they receive.
        /// </summary>
        private const float MATCH_HEIGHT_RATIO          = 16.0f / 9.0f;
        private const float MIN_MATCH_WIDTH_RATIO       = 1.0f;
        /// <summary>
        /// Width over height from the last two ScreenAdaption calls; comparing them tells whether
        /// the screen just got wider.
        /// </summary>
        private float mPrevScreenRatio                  = 0f;
        private float mScreenRatio                      = 0f;
        /// <summary>
        /// Set to 1 by ScreenAdaption and multiplied into every guard offset in ShowGuardItem.
        /// </summary>
        private float mScreenScale                      = 0f;

        #endregion

        #region UI components

        private CButton mMask                           = null;
        private CButton mClose                          = null;
        private CText mTitleTxt                         = null;
        private CText mProcessTxtTile                   = null;
        private CText mArmyCountTxt                     = null;
        private CText mChallengeCountTxt                = null;
        private CText mRewardTipTxt                     = null;
        private CButton mAttack                         = null;
        private RectTransform rectTransCountRwd         = null;
        private CButton BtnCountRwd                     = null;
        private GameObject EffectRedPoint               = null;
        private CButton mBtnDesc                        = null;
        private CButton mBtnBattleReport                = null;
        private CanvasGroup mCanvasGroupBottomInfo      = null;
        private Canvas mCanvansBottomInfo               = null;
        private LoopScrollRect mRewardScroll            = null;
        private PropItemBase mGeneralChallengRewardItem = null;
        private CText mGeneralChallengGetStateTxt       = null;
        private LoopScrollRect mFormationBGScroll       = null;
        private TweenTransform mTopTweenTrans           = null;
        private TweenTransform mBottomTweenTrans        = null;

        #endregion

        private float fPrevRefreshCampTime              = 0f;
        /// <summary>
        /// Number of background cells in the last layout; it starts at 0, so the first
        /// ScreenAdaption always finds too few cells and builds the layout.
        /// </summary>
        private int mTotalBGCount                       = 0;
        /// <summary>
        /// Guard list as it stood after the last layout, compared against the next one to find
        /// guards whose defeat flag changed.
        /// </summary>
        private List<NewFormationChallengeGuardData> mBeforeGuardDataList = null;

        /// <summary>
        /// Background cell the scroll last jumped to; -1 makes the first layout always scroll.
        /// </summary>
        private int mPrevSelectedBGIndex = -1;

        /// <summary>
        /// Challenges left, from the last ShowByRecordData; -1 until then, so the attack handler's
        /// zero-count shortcut cannot fire before data arrives.
        /// </summary>
        private int mChallengeRestCount = -1;

        public NewFormationChallengePanel()
            : base("NewFormationChallengePanel", true)
        {

        }

        /// <summary>
        /// Looks up the child widgets by path and wires their handlers; OnDestroy removes the same
        /// listeners and subscriptions.
        /// </summary>
        public override void OnStart()
        {
            mMask = GetChild<CButton>("Mask");
            // Mask and close button share one handler, so both close the panel.
            mMask.onClick.AddListener(OnClickMaskHandler);

            mClose = GetChild<CButton>("UI/TopInfo/btnClose");
            mClose.onClick.AddListener(OnClickMaskHandler);

            mTitleTxt = GetChild<CText>("UI/TopInfo/Title");
            mProcessTxtTile = GetChild<CText>("UI/TopInfo/Process/CText");
            mRewardTipTxt = GetChild<CText>("UI/BottomInfo/imgRewardBg/CText");

            mChallengeCountTxt = GetChild<CText>("UI/BottomInfo/LeftInfo/ChallengeCount/CText");
            mArmyCountTxt = GetChild<CText>("UI/BottomInfo/LeftInfo/ArmyCount/CText");

            mAttack = GetChild<CButton>("UI/Attack");
            mAttack.onClick.AddListener(OnClickAttackHandler);

            // 关卡描述
            mBtnDesc = GetChild<CButton>("UI/BottomInfo/LeftInfo/Des");
            if (mBtnDesc != null)
            {
                mBtnDesc.onClick.AddListener(OnClickFormationChallengeDescHandler);
            }

            // 关卡战报
            mBtnBattleReport = GetChild<CButton>("UI/BottomInfo/RightInfo/ReportButton");
            if (mBtnBattleReport != null)
            {
                mBtnBattleReport.onClick.AddListener(OnClickBattleReportHandler);
            }

            rectTransCountRwd = GetChild<RectTransform>("UI/BottomInfo/CountRwd");
            BtnCountRwd = GetChild<CButton>("UI/BottomInfo/CountRwd/BtnCountRwd");
            BtnCountRwd.onClick.AddListener(OnGetRewardHandler);

            EffectRedPoint = GetChild("UI/BottomInfo/CountRwd/Effect");

            // The reward slot gets a PropItemBase added at runtime, and clicking it goes through
            // OnGetRewardHandler like the count reward button.
            GameObject go = GetChild("UI/BottomInfo/CountRwd/PropItem");
            if (go != null)
            {
                mGeneralChallengRewardItem = go.AddComponent<PropItemBase>();
                mGeneralChallengRewardItem.Init(OnGetRewardHandler);
            }
            mGeneralChallengGetStateTxt = GetChild<CText>("UI/BottomInfo/CountRwd/StateTxt");

            mRewardScroll = GetChild<LoopScrollRect>("UI/BottomInfo/RewardScroll");
            mRewardScroll.SetCellClass<ChallAwardItem>();

            mFormationBGScroll = GetChild<LoopScrollRect>("UI/BGScroll");
            mFormationBGScroll.SetCellClass<FormationBGItemCell>();
            // Clicks raised by background cells under ClickFormationScrollBG go through the bubble
            // event overload of OnClickAttackHandler, so tapping the strip acts like pressing
            // Attack.
            mFormationBGScroll.AddEventListener(ClickFormationScrollBG, OnClickAttackHandler);
            mFormationBGScroll.SetPageItemNum(3);

            // Screen change notifications rerun ScreenAdaption; OnDestroy removes this listener.
            API.Event.Add(EventDefine.Reserved_Message_Define_9, OnScreenChanged);

            mCanvansBottomInfo = GetChild<Canvas>("UI/BottomInfo");
            mCanvasGroupBottomInfo = GetChild<CanvasGroup>("UI/BottomInfo");
            if (mCanvasGroupBottomInfo != null)
            {
                // The bottom info group starts fully transparent.
                mCanvasGroupBottomInfo.alpha = 0f;
            }

            mBottomTweenTrans = GetChild<TweenTransform>("UI/BottomInfo");
            mTopTweenTrans = GetChild<TweenTransform>("UI/TopInfo");
        }

        /// <summary>
        /// Renders the panel through the UGUI camera and scales it from a 1280 by 720 reference
        /// resolution.
        /// </summary>
        protected override void SetRenderCamera(Camera uguiCamera, bool widthMatch)
        {
            if (mCanvas != null && uguiCamera != null)
            {
                mCanvas.renderMode = RenderMode.ScreenSpaceCamera;
                mCanvas.worldCamera = uguiCamera;

                mCanvasScaler.uiScaleMode = CCanvasScaler.ScaleMode.ScaleWithScreenSize;
                mCanvasScaler.referenceResolution = new Vector2(1280, 720);
                mCanvasScaler.matchWidthOrHeight = MIN_MATCH_WIDTH_RATIO;
                mCanvasScaler.ForceScale();
            }
        }

		/// <summary>
		/// The widthMatch argument is ignored here too; the match value is forced back and the
		/// scale applied at once.
		/// </summary>
		public override void ChangeMatchWidthOrHeight(bool widthMatch)
        {
            if (mCanvasScaler != null)
            {
                mCanvasScaler.matchWidthOrHeight = MIN_MATCH_WIDTH_RATIO;
                mCanvasScaler.ForceScale();
            }
        }

        private void OnScreenChanged(ObjectEvent oEvent)
        {
            ScreenAdaption();
        }

        /// <summary>
        /// Rebuilds or scrolls the background strip after a screen size change. Example: a ratio of
        /// 2.1 needs 3 cells; if the last layout made 2, ShowGuardItem runs again and pads the
        /// strip.
        /// </summary>
        private void ScreenAdaption()
        {
            mPrevScreenRatio = mScreenRatio;
            mScreenRatio = Screen.width * 1.0f / (float)Screen.height;
            mScreenScale = 1f;

            // One background cell is counted per unit of aspect ratio, rounded up, so 16:9 (about
            // 1.78) needs 2 cells.
            int screenCount = Mathf.CeilToInt(mScreenRatio);

            int remainCount = screenCount - mTotalBGCount;

            if (remainCount > 0)
            {
                ShowGuardItem();
            }
            else if (mScreenRatio > mPrevScreenRatio)
            {
                if (mFormationBGScroll != null && mFormationBGScroll.content != null)
                {
                    // Content moves left as the strip scrolls right, so its negated x is how far
                    // the view has scrolled.
                    float distance = -mFormationBGScroll.content.anchoredPosition.x;
                    // If the view has scrolled less than about half the content width, it is
                    // refilled from the end so the last cell stays against the right edge.
                    if (distance < mFormationBGScroll.content.sizeDelta.x / 1.99f)
                    {
                        mFormationBGScroll.RefillCellsFromEnd(0);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the background cells and the guards placed in them from the camp layout config
        /// and the guard record, then scrolls to the cell holding the newest defeated guard. It
        /// returns early without logging when there is no challenge data entry.
        /// </summary>
        private void ShowGuardItem()
        {
            float screenRatio                   = Screen.width * 1.0f / (float)Screen.height;
            DNewFormationChallengeCampLayoutSer challengeLayout      = API.Serial.GetXmlSerializer<DNewFormationChallengeCampLayoutSer>(string.Empty);
            if (challengeLayout == null)
            {
                LogHelper.LogError("DNewFormationChallengeCampLayoutSer is nil!");
                return;
            }
            ChallengeDataService cuDataService  = API.DataService.Get<ChallengeDataService>();
            if (cuDataService == null || cuDataService.newFormationChallengeGuardRecord == null || cuDataService.newFormationChallengeGuardRecord.Data == null)
            {
                LogHelper.LogError("FormationGuardRecord is nil!");
                return;
            }
            NewFormationChallengeData challengeData         = null;
            List<NewFormationChallengeData> newFCdataList   = cuDataService.newFormationChallengeData;
            if (newFCdataList != null && newFCdataList.Count > 0)
            {
                // Only the first challenge data entry is used, as in OnShow.
                challengeData = newFCdataList[0];
            }
            if (challengeData == null)
            {
                return;
            }

            float remainWidth                               = 0f;
            // One cell is the fallback when no layout can be built.
            mTotalBGCount                                   = 1;

            int lastTeanmAppearedGuardBGIndex               = -1;
            List<NewFormationChallengeGuardData> guardDataList      = cuDataService.newFormationChallengeGuardRecord.Data;
            // Layout entries are read by guard index in the loops below, so this list needs at
            // least as many entries as there are guards.
            List<DNewFormationChallengeCampLayoutInfo> layoutInfos  = challengeLayout.GetInfos(guardDataList.Count);

            List<Vector2> bgPosList                         = new List<Vector2>(guardDataList.Count + 1);

            List<FormatioBGCellData> bgDataList             = new List<FormatioBGCellData>();

            // At least two layout entries are needed for anything to be drawn; otherwise only the
            // count reward visibility below is updated.
            if (guardDataList != null && layoutInfos != null && layoutInfos.Count > 1)
            {
                DNewFormationChallengeCampLayoutInfo firstLayoutData    = layoutInfos[0];
                DNewFormationChallengeCampLayoutInfo firstSecLayoutData = layoutInfos[1];
                DNewFormationChallengeCampLayoutInfo lastLayoutData     = layoutInfos[layoutInfos.Count - 1];
                if (lastLayoutData != null)
                {
                    float totalx    = lastLayoutData.CampPos.x;
                    // The last camp's x, in cell units, rounded up gives the cell count: 3.4 gives
                    // 3 and then 4, while 3.0 stays 3.
                    mTotalBGCount   = (int)totalx;
                    float delta     = totalx % 1f;
                    if (delta > 0)
                    {
                        ++mTotalBGCount;
                    }
                }

                // On a screen wider than the layout, extra cells are added and every guard is
                // shifted right by their width, leaving the blank cells on the left. Example:
                // ratio 2.2 with 2 cells gives 3 cells and a shift of 1440.
                if (screenRatio > mTotalBGCount)
                {
                    int orignTotalCount                     = mTotalBGCount;
                    mTotalBGCount                           = Mathf.CeilToInt(screenRatio);
                    int remainCount                         = mTotalBGCount - orignTotalCount;
                    remainWidth                             = (remainCount * 1440f);
                }

                float prevPosx                              = 0f;
                float curPosx                               = 0f;
                float guardPosx                             = layoutInfos[0].CampPos.x;
                DNewFormationChallengeCampLayoutInfo curLayoutInfo
                                                            = null;
                DNewFormationChallengeCampLayoutInfo prevLayoutInfo
                                                            = null;
                // Converts each guard's camp position into strip coordinates where one cell is
                // 1440 wide. Since x is summed as deltas between consecutive camps, curPosx ends
                // up at camp x times 1440 (with scale 1): camps at 0.5 and 1.2 give 720 and 1728.
                for (int i = 0; i < guardDataList.Count; i++)
                {
                    prevLayoutInfo                          = curLayoutInfo;
                    curLayoutInfo                           = layoutInfos[i];
                    guardPosx                               = curLayoutInfo.CampPos.x;

                    if (prevLayoutInfo != null)
                    {
                        prevPosx                            = prevLayoutInfo.CampPos.x;
                    }
                    else
                    {
                        prevPosx                            = 0f;
                    }

                    // The y offset is centred so that a camp y of 0.5 gives 0 and each unit away
                    // from it moves the guard by 720.
                    Vector2 camPos = new Vector2((guardPosx - prevPosx) * 1440f * mScreenScale,
                        (curLayoutInfo.CampPos.y - 0.5f) * 720f * mScreenScale);
                    curPosx                                 += camPos.x;
                    bgPosList.Add(new Vector2(curPosx + remainWidth, camPos.y));
                }

                Vector2 prevBGPos                           = Vector2.zero;
                Vector2 currBGPos                           = Vector2.zero;
                int iBeginIndex                             = 0;
                int realRefreshIndex                        = -1;
                // Hands guards out to cells in order. The guard index iBeginIndex carries over
                // between cells, so each guard lands in exactly one cell.
                for (int i = 0; i < mTotalBGCount; i++)
                {
                    // When the list already holds every cell but the last, the final cell gets the
                    // alternate sprite.
                    string strBG                            = (bgDataList.Count >= mTotalBGCount - 1) ? "Challenge_grass11" : "Challenge_grass1";
                    List<FormatioNGuardCellData> guardDataInCell = new List<FormatioNGuardCellData>();

                    currBGPos                               = new Vector2(i * 1440f, 0);

                    Vector2 endPos                          = currBGPos;

                    for (; iBeginIndex < bgPosList.Count; iBeginIndex++)
                    {
                        // A guard belongs to this cell while its x lies less than 1440 past the
                        // cell's left edge; the first guard beyond that stops the loop and waits
                        // for the next cell.
                        if ((int)(bgPosList[iBeginIndex] - endPos).x >= 1440)
                        {
                            break;
                        }

                        bool isNewTankApperd                    = false;
                        // A guard whose defeat flag differs from the snapshot is treated as newly
                        // changed; with no snapshot, as on the first layout, none are.
                        if (mBeforeGuardDataList != null && iBeginIndex < mBeforeGuardDataList.Count)
                        {
                            if (mBeforeGuardDataList[iBeginIndex].NPCIsDefeated != guardDataList[iBeginIndex].NPCIsDefeated)
                            {
                                isNewTankApperd                 = true;
                            }
                        }
                        prevBGPos                               = currBGPos;
                        currBGPos                               = bgPosList[iBeginIndex];
                        // The first guard in a cell is offset from the cell's left edge, and each
                        // later one from the guard before it, because currBGPos starts each cell
                        // at i times 1440.
                        float deltaBetweenBGPos                 = currBGPos.x - prevBGPos.x;

                        bool isFighting = false;
                        // Stays null until ShowByRecordData has run, and then no guard is marked
                        // fighting.
                        if (mNewFormationChallengeData != null)
                        {
                            if (mNewFormationChallengeData.ChallengeState == ChallengeState.CHALLENGE_MARCH ||
                                mNewFormationChallengeData.ChallengeState == ChallengeState.CHALLENGE_DOING ||
                                mNewFormationChallengeData.ChallengeState == ChallengeState.CHALLENGE_DELAY_RET ||
                                mNewFormationChallengeData.ChallengeState == ChallengeState.CHALLENGE_RETURN ||
                                mNewFormationChallengeData.ChallengeState == ChallengeState.CHALLENGE_BATTLE_ROUTER)
                            {
                                // While an attack is under way, the guard whose index equals the
                                // number already killed is the one being fought: 10 total with 7
                                // left marks guard 3.
                                int remainArmyCount             = mNewFormationChallengeData.TotalArmyCount - mNewFormationChallengeData.ArmyCount;
                                if (remainArmyCount == iBeginIndex)
                                {
                                    isFighting                      = true;
                                }
                            }
                        }

                        guardDataInCell.Add(
                            new FormatioNGuardCellData(
                                guardDataList[iBeginIndex],
                                challengeData,
                                new Vector2(deltaBetweenBGPos, currBGPos.y),
                                iBeginIndex,
                                isNewTankApperd ? ++realRefreshIndex : -1,
                                isFighting)
                            );

                        // The first guard placed and every defeated guard move the scroll target
                        // to their cell, so it ends on the cell of the last defeated guard, or the
                        // first guard's cell if none is defeated.
                        if (guardDataList[iBeginIndex].NPCIsDefeated == 1 || lastTeanmAppearedGuardBGIndex == -1)
                        {
                            lastTeanmAppearedGuardBGIndex           = i;
                        }
                    }

                    bgDataList.Add(new FormatioBGCellData(Deep, strBG, guardDataInCell));
                }

                // With no guards placed at all the strip scrolls to its first cell.
                if (lastTeanmAppearedGuardBGIndex < 0)
                {
                    lastTeanmAppearedGuardBGIndex                   = 0;
                }

                mFormationBGScroll.SetObjectsToFill(new System.Collections.ArrayList(bgDataList));
                // The view only jumps when the target cell changed, so refreshes on record updates
                // do not undo the player's own scrolling.
                if (mPrevSelectedBGIndex != lastTeanmAppearedGuardBGIndex)
                {
                    mPrevSelectedBGIndex                            = lastTeanmAppearedGuardBGIndex;
                    // A target in the last cell refills from the end so the strip stays flush with
                    // the right edge instead of scrolling past it.
                    if (lastTeanmAppearedGuardBGIndex >= mTotalBGCount - 1)
                    {
                        mFormationBGScroll.RefillCellsFromEnd(0, null);
                    }
                    else
                    {
                        mFormationBGScroll.RefillCells(lastTeanmAppearedGuardBGIndex);
                    }
                }

                // Cells are redrawn even when the view did not move, so their guard data stays
                // current.
                mFormationBGScroll.RefreshCells();

                // 此数据用于动画播放，将用于判断新的坦克是否有出现
                if (guardDataList != null)
                {
                    // The Clone() result of each guard is kept so the next layout can compare
                    // defeat flags against this pass.
                    if (mBeforeGuardDataList == null)
                    {
                        mBeforeGuardDataList                                = new List<NewFormationChallengeGuardData>(guardDataList.Count);
                    }
                    else
                    {
                        mBeforeGuardDataList.Clear();
                    }

                    for (int i = 0; i < guardDataList.Count; i++)
                    {
                        mBeforeGuardDataList.Add(guardDataList[i].Clone());
                    }
                }
            }

            // The count reward is hidden once the first challenge record reports clearance, and
            // shown otherwise.
            if (rectTransCountRwd != null)
            {
                if (cuDataService.newFormationChallengeRecord != null && cuDataService.newFormationChallengeRecord.Data != null &&
                    cuDataService.newFormationChallengeRecord.Data.Count > 0)
                {
                    bool flag = cuDataService.newFormationChallengeRecord.Data[0].IsClearance == 1;
                    rectTransCountRwd.gameObject.SetActive(!flag);
                }
            }
        }

        private NewFormationChallengeData mNewFormationChallengeData = null;

        /// <summary>
        /// 挑战活动说明
        /// </summary>
        private void OnClickFormationChallengeDescHandler()
        {
            // Shows the challenge rules text in a box with a single OK button.
            API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_TipsOfNewChallenge"), MessageBoxType.OK,
                null, null, null, null, string.Empty, string.Empty, string.Empty, false, false);
        }

        /// <summary>
        /// Opens the battle report panel on formation challenge reports for the player's main city.
        /// </summary>
        private void OnClickBattleReportHandler()
        {
            FightTurnSceneData fightParam   = new FightTurnSceneData(FightTurnSceneData.OpenType.FormationChallenge,
                ReportFrom.FormationChallenge, GetCityUID(), Vector2.zero, string.Empty);
            VarStore varStore               = VarStore.CreateVarStore();
            varStore.AddObject(fightParam);
            API.UIService.Open<BattleReportPanelService>(varStore);
        }

        /// <summary>
        /// Uses the main city service's UID while that service is running, and otherwise falls back
        /// to the role's main city UID.
        /// </summary>
        private string GetCityUID()
        {
            string cityUID = string.Empty;

            if (API.DataService.StateRunning<MainCityDataService>())
            {
                cityUID = API.DataService.Get<MainCityDataService>().strCityUID;
            }
            else
            {
                cityUID = API.Role.MainCityUID;
            }

            return cityUID;
        }

        /// <summary>
        /// Both the count reward button and the reward item open the detail of the reward item.
        /// </summary>
        private void OnGetRewardHandler()
        {
            if (mGeneralChallengRewardItem != null)
            {
                mGeneralChallengRewardItem.OnShowPropDetail();
            }
        }

        /// <summary>
        /// Takes the General stored at index 0 of the event data and dispatches ClickHero carrying
        /// it and the int 3; any other event shape is ignored.
        /// </summary>
        private void OnClickHeroHandler(BubbleEventBase bEvent)
        {
            if (bEvent == null)
            {
                return;
            }

            UIEvent uiE = bEvent as UIEvent;
            if (uiE == null)
            {
                return;
            }

            General gral = uiE.data.GetObject(0) as General;
            if (gral == null)
            {
                return;
            }

            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddObject(gral);
            varStore.AddInt(3);
            DispatchEvent(new UIEvent(ClickHero, varStore));
        }

        /// <summary>
        /// Shows or hides the effect object under the count reward.
        /// </summary>
        public void SetAwardEffect(bool active)
        {
            if (EffectRedPoint != null)
                EffectRedPoint.SetActive(active);
        }

        /// <summary>
        /// Shows the panel, then runs the layout, fills the texts and starts following record
        /// changes. The VarStore argument is not passed on, because base.OnShow receives null.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(null);
            DispatchEvent(new UIEvent(AFTER_SHOW_PANEL, null));
            if (mCanvansBottomInfo != null)
            {
                mCanvansBottomInfo.sortingLayerName = "Normal";
                // The bottom info canvas is sorted three above the panel's Deep value.
                mCanvansBottomInfo.sortingOrder = Deep + 3;
            }

            // Runs before ShowByRecordData, so this first layout sees mNewFormationChallengeData
            // only from an earlier show.
            ScreenAdaption();

            ChallengeDataService challengeService = API.DataService.Get<ChallengeDataService>();
            if (challengeService != null)
            {
                List<NewFormationChallengeData> newChallengDataList = challengeService.newFormationChallengeData;
                if (newChallengDataList != null && newChallengDataList.Count > 0)
                {
                    ShowByRecordData(newChallengDataList[0]);
                }

                if (challengeService.newFormationChallengeRecord != null)
                {
                    // Registers on every show; OnDestroy unregisters.
                    challengeService.newFormationChallengeRecord.RegistCallback(OnNewFormationChaRecordChange);
                }
            }            
            // Lays out again now that ShowByRecordData has set the challenge state used for the
            // fighting marks.
            ShowGuardItem();
        }

        /// <summary>
        /// A changed row refreshes the texts when it carries an item, and the guard layout is
        /// rebuilt in every case.
        /// </summary>
        private void OnNewFormationChaRecordChange(RecordMode mode, Record<NewFormationChallengeData> record, NewFormationChallengeData item, int row)
        {
            if (item != null)
            {
                ShowByRecordData(item);
            }
            ShowGuardItem();
        }

        /// <summary>
        /// Fills the progress, army, challenge count and reward widgets for one challenge entry. It
        /// does nothing unless the entry and all three config serializers exist, and it stops after
        /// storing the entry if no config matches its difficulty.
        /// </summary>
        private void ShowByRecordData(NewFormationChallengeData recordData)
        {
            DFormationChallengeNewSer challengeNewSer               = API.Serial.GetXmlSerializer<DFormationChallengeNewSer>(string.Empty);
            DFormationChallengeRewardSer challengeRewardSer         = API.Serial.GetXmlSerializer<DFormationChallengeRewardSer>(string.Empty);
            DFormationChallengeConfSer formationChallengeConfSer    = API.Serial.GetXmlSerializer<DFormationChallengeConfSer>(string.Empty);

            if (recordData == null || challengeRewardSer == null || challengeNewSer == null ||
                formationChallengeConfSer == null)
            {
                return;
            }

            // Stored before the config lookup, so the guard layout sees the current challenge
            // state even when the texts cannot be filled.
            mNewFormationChallengeData      = recordData;

            DFormationChallengeConfInfo formatConfInfo              = formationChallengeConfSer.GetByDifficultID(recordData.Difficult);
            if (formatConfInfo == null)
            {
                return;
            }
            
            // Enemies killed so far: 10 total with 7 left gives 3, which selects the next kill
            // reward tier below.
            int killCount                                   = recordData.TotalArmyCount - recordData.ArmyCount;
            mProcessTxtTile.text                            = API.Text.GetUIString("UI_ChallengeLevel", API.Text.GetUIString(API.StringHelper.StringBuilder("UI_NewFormationArmyType", recordData.ArmyType.ToString())), recordData.Difficult.ToString());
            mArmyCountTxt.text                              = API.Text.GetUIString("UI_TroopsOfEnemy", recordData.ArmyCount, recordData.TotalArmyCount);
            // Shows challenges left out of the total: 5 total with 2 used reads 3 of 5.
            mChallengeCountTxt.text                         = API.Text.GetUIString("UIChallenge004",recordData.TotalChallengeCount - recordData.ChallengeCount, recordData.TotalChallengeCount);

            DFormationChallengeRewardInfo rewardRwdInfo     = challengeRewardSer.GetConqueArmyInfo(recordData.Difficult, killCount);
            if (rewardRwdInfo != null)
            {
                // The tip shows the bounds of the reward tier that matches the kill count, and
                // that tier's first reward id fills the reward scroll.
                mRewardTipTxt.text                          = API.Text.GetUIString("UI_DefeatTheEnemyToGetRewards", challengeRewardSer.GetMinConditionNum(recordData.Difficult, killCount), rewardRwdInfo.ConditionNum);
                if (rewardRwdInfo.RewardID.Count > 0)
                {
                    ShowAward(rewardRwdInfo.RewardID[0]);
                }
            }

            HeroManager.NpcArmyGeneralInfo npcGeneralArmyInfo = HeroManager.Instance.GetGeneralsByNpcArmyId(recordData.NPCArmyID);
            if (npcGeneralArmyInfo != null) 
            {
                if (npcGeneralArmyInfo.generals != null && npcGeneralArmyInfo.generals.Count > 0)
                {
                }
            }
            

            DFormationChallengeRewardInfo rewardClearInfo   = challengeRewardSer.GetClearanceReward(recordData.Difficult);
            if (rewardClearInfo != null)
            {
                // Clearance rewards are listed per army type, with a 1-based type indexing them,
                // so type 2 reads the second reward id.
                if (rewardClearInfo.RewardID.Count >= recordData.ArmyType)
                {
                    List<AwardItemCellData> awardList       = GetRewardList(rewardClearInfo.RewardID[recordData.ArmyType - 1]);
                    if (awardList != null)
                    {
                        if (awardList.Count > 0)
                        {
                            mGeneralChallengRewardItem.SetData(awardList[0].strID, awardList[0].ItemCount);
                        }
                    }
                }
            }
            // Set last, so any early return keeps the previous count.
            mChallengeRestCount                             = recordData.TotalChallengeCount - recordData.ChallengeCount;
        }

        /// <summary>
        /// Expands one reward id into display items; it returns null when the id is null or empty.
        /// </summary>
        private List<AwardItemCellData> GetRewardList(string strAward)
        {
            if (!string.IsNullOrEmpty(strAward))
            {
                List<string> strAwardList                   = new List<string>();
                strAwardList.Add(strAward);
                List<AwardItemCellData> awardList           = new List<AwardItemCellData>();
                API.CommonUI.GetAward(strAwardList, ref awardList);
                return awardList;
            }
            return null;
        }

        /// <summary>
        /// Fills the reward scroll and pads its layout so the items appear centred. Each item is
        /// taken as 100 wide: a width of 640 fits 6, so 3 items get 320 - 150 = 170 of left
        /// padding, while 8 items are capped at 6 and get 20.
        /// </summary>
        private void ShowAward(string strArard)
        {
            if (mRewardScroll == null)
            {
                return;
            }
            mRewardScroll.ClearCells();

            RectTransform rectTransRewardCanvas             = mRewardScroll.GetComponent<RectTransform>();
            List<AwardItemCellData> awardList               = GetRewardList(strArard);
            
            if (awardList != null)
            {
                mRewardScroll.ClearCells();
                mRewardScroll.SetObjectsToFill(new System.Collections.ArrayList(awardList));
                mRewardScroll.RefreshCells();

                UnityEngine.UI.LayoutGroup layCon           = mRewardScroll.content.GetComponent<UnityEngine.UI.LayoutGroup>();
                if (rectTransRewardCanvas == null || layCon == null)
                {
                    return;
                }
                int awardCount                              = awardList.Count;
                float canvasWidth                           = rectTransRewardCanvas.rect.width;
                int fitCount                                = (int)(canvasWidth / 100);

                float paddingWidth                          = 0;
                
                if (awardCount < fitCount)
                {
                    paddingWidth                            = canvasWidth / 2 - awardCount * 50;
                }
                else
                {
                    paddingWidth                            = canvasWidth / 2 - fitCount * 50;
                }

                // Padding never goes negative, so a very narrow scroll starts at its left edge.
                paddingWidth                                = paddingWidth < 0 ? 0 : paddingWidth;

                layCon.padding.left                         = (int)paddingWidth;
            }

        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Undoes the registrations made in OnStart and OnShow, unregistering the record callback
        /// before the base teardown.
        /// </summary>
        public override void OnDestroy()
        {
            API.Event.Remove(EventDefine.Reserved_Message_Define_9, OnScreenChanged);

            if (mMask != null)
            {
                mMask.onClick.RemoveListener(OnClickMaskHandler);
                mMask = null;
            }

            if (mAttack != null)
            {
                mAttack.onClick.RemoveListener(OnClickAttackHandler);
                mAttack = null;
            }

            if (mRewardScroll != null)
            {
                mRewardScroll.ClearCells();
            }

            if (mClose != null)
            {
                mClose.onClick.RemoveListener(OnClickMaskHandler);
                mClose = null;
            }

            if (BtnCountRwd != null)
            {
                BtnCountRwd.onClick.RemoveListener(OnGetRewardHandler);
                BtnCountRwd = null;
            }

            // 关卡说明
            if (mBtnDesc != null)
            {
                mBtnDesc.onClick.RemoveListener(OnClickFormationChallengeDescHandler);
                mBtnDesc = null;
            }
            // 战报
            if (mBtnBattleReport != null)
            {
                mBtnBattleReport.onClick.RemoveListener(OnClickBattleReportHandler);
                mBtnBattleReport = null;
            }
            if (mFormationBGScroll != null)
            {
                mFormationBGScroll.ClearCells();
                mFormationBGScroll.RemoveEventListeners();
                mFormationBGScroll = null;
            }

            ChallengeDataService challengeService = API.DataService.Get<ChallengeDataService>();
            if (challengeService != null
                && challengeService.newFormationChallengeRecord != null)
            {
                challengeService.newFormationChallengeRecord.UnRegistCallback(OnNewFormationChaRecordChange);
            }

            base.OnDestroy();
        }

        /// <summary>
        /// Slides the top and bottom info in or out; the forward tween state is the hidden one, so
        /// showing plays the tweens in reverse.
        /// </summary>
        public void SetUIControlsShowState(bool bShow)
        {
            if (mBottomTweenTrans != null)
            {
                if (bShow)
                {
                    mBottomTweenTrans.PlayReverse();
                }
                else
                {
                    mBottomTweenTrans.PlayForward();
                }            
            }

            if (mTopTweenTrans != null)
            {
                if (bShow)
                {
                    mTopTweenTrans.PlayReverse();
                }
                else
                {
                    mTopTweenTrans.PlayForward();
                }
            }
        }

        /// <summary>
        /// The close event is left to whoever listens to this panel.
        /// </summary>
        private void OnClickMaskHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        /// <summary>
        /// Server timestamp of the last attack that was let through; 0 lets the first click pass.
        /// </summary>
        private long mLastClickFightingTime = 0;
        /// <summary>
        /// Dispatches Attack, unless an attack went out very recently. With no challenges left it
        /// dispatches straight away without touching the timer. A click within 2 units of the last
        /// attack is refused with a notice; one within 8 is refused only while any army is in the
        /// YANWU dynamic state.
        /// </summary>
        private void OnClickAttackHandler()
        {
            if (mChallengeRestCount == 0)
            {
                DispatchEvent(new UIEvent(Attack, null));
                return;
            }

            if (API.GameTime.GetServerTimestamp - mLastClickFightingTime <= 2)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UIChallenge003"), Civilization.Lanuch.SystemText.SystemType.Text, false);
                return;
            }

            if (API.GameTime.GetServerTimestamp - mLastClickFightingTime <= 8)
            {
                ArmyInfoService armyInfoService     = API.DataService.Get<ArmyInfoService>();
                if (armyInfoService != null)
                {
                    List<ArmyInfo> fightArmyInfos   = armyInfoService.GetArmyByDynamicState(ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_YANWU);
                    if (fightArmyInfos != null && fightArmyInfos.Count > 0)
                    {
                        API.CommonUI.ShowSystemText(API.Text.GetUIString("UIChallenge003"), Civilization.Lanuch.SystemText.SystemType.Text, false);
                        return;
                    }
                }         
            }

            // Only attacks that pass the checks restart the timer, so refused clicks do not extend
            // the wait.
            mLastClickFightingTime = API.GameTime.GetServerTimestamp;
            DispatchEvent(new UIEvent(Attack, null));
        }

        /// <summary>
        /// Lets background cell events reuse the same throttled attack path.
        /// </summary>
        private void OnClickAttackHandler(BubbleEventBase bEvent)
        {
            OnClickAttackHandler();
        }
    }

    /// <summary>
    /// Data for one guard in a background cell: its record and challenge entry, its offset from the
    /// cell's left edge or the previous guard, its index in the guard list, its change sequence
    /// number (or -1) and whether it is being fought.
    /// </summary>
    public class FormatioNGuardCellData
    {
        public NewFormationChallengeGuardData guardData;
        public NewFormationChallengeData challengeData;
        public Vector2 offset;
        public int index;
        public int showFight;
        public bool bIsFighting                         = false;

        public FormatioNGuardCellData(NewFormationChallengeGuardData g, NewFormationChallengeData c, Vector2 ofs, int ind, int showF, bool bIsFigh)
        {
            guardData                                   = g;
            challengeData                               = c;
            offset                                      = ofs;
            index                                       = ind;
            showFight                                   = showF;
            bIsFighting                                 = bIsFigh;
        }
    }
}
