/*
 * Builds the battle arena ranking view and relays its user input as events. OnStart looks up child
 * widgets by path, hooks button clicks and list callbacks, and sets up the loop scroll rects.
 * OnShow only announces itself with BattleArenaPanelShow. Listening code then pushes data in
 * through FreshUIData, which takes an ArenaRankData, and UpdateUIState, which takes the day and
 * time states. The ranking list is paged in blocks of 20 rows: the drag callbacks work out a page
 * number, keep it in mQueryPage or mQueryPageStart, and send RequestNewPageDataEvent. FreshUIData
 * compares the page of each reply against those fields to decide whether to refill the list.
 */
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

/// <summary>
/// 竞技点领取
/// </summary>
namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Panel that does no arena logic itself: button clicks and row clicks leave as BubbleEvents
    /// carrying the integer IDs below, and the displayed state comes in only through FreshUIData
    /// and UpdateUIState.
    /// </summary>
    public class BattleArenaPanel : IPanel
    {
        #region Event

        /// <summary>
        /// Event IDs sent with BubbleEvent by the click handlers; listeners match on these numbers,
        /// so each value must stay distinct from the others.
        /// </summary>
        public const int SignUpBtnClickEvent = 10001;

        public const int CloseBtnClickEvent = 10002;

        public const int BattleArenaPanelShow = 10003;

        /// <summary>
        /// Begin battle is sent when the start battle button is clicked, and UpdateUIState decides
        /// whether that button can be pressed.
        /// </summary>
        public const int BeginBattleClickEvent = 1004;

        public const int OnGetRewardBtnClickEvent = 1005;

        public const int OnDescBtnOnClickEevent = 1006;

        public const int OnCreditShopBtnClickEvent = 1007;

        public const int OnRecommendBtnClickEvent = 1008;

        /// <summary>
        /// Carries one int in its VarStore: a non-negative page number when scrolling toward lower
        /// ranks, or a negated page count when scrolling toward the top of the list.
        /// </summary>
        public const int RequestNewPageDataEvent = 10009;

        /// <summary>
        /// Latest ranking snapshot, set by FreshUIData; both drag callbacks read it, so they depend
        /// on FreshUIData having stored a non-null value first.
        /// </summary>
        private ArenaRankData mArenaRankData;

        #endregion Event

        #region View

        //Images
        public const string UI_BATTLEARENA_RANK = "UI_BattleArena_Rank_";

        /// <summary>
        /// Page last requested by scrolling down, counted in blocks of 20 rows; FreshUIData refills
        /// the list when a reply's Offset / 20 equals this value.
        /// </summary>
        private int mQueryPage = 0;

        /// <summary>
        /// Page count last requested by scrolling up, stored positive and sent negated; FreshUIData
        /// matches a reply's page against its negation.
        /// </summary>
        private int mQueryPageStart = 0;
        private CButton mCloseBtn;
        private CImage mImgCurStage;
        private CText mImgStageText;
        private CText mTxtCurScore;
        private CText mTxtNextStage;
        private CImage mImgNextStage;
        private CText mImgNextStageText;
        private LoopHorizontalScrollRect mMaxRewardScrollRect;
        private LoopHorizontalScrollRect mNextRewardScrollRect;
        private LoopHorizontalScrollRect mCurRewardScrollRect;

        private CText ArenaSignText;
        private CText ArenaTime;
        private CButton mSignUpBtn;
        private CText mSignUpBtnTxt;
        private CButton mBeginBattleBtn;
        private CButton mGetRewardBtn;
        private CText mScoreTxt;
        private LoopVerticalScrollRect mArenaPlayerDataScrollRect;
        private CButton mMyRankBtn;
        private CButton mDescBtn;
        private CButton mCreditShopBtn;
        private CButton mRecommendBtn;

        private GameObject mAfterBattleObj;
        private CText mBattleResultTxt;
        private CText mBattleCountTimeTxt;


        private CRawImage mBgTex;
        private CRawImage mBgMask;
        /// <summary>
        /// True until the first upward page is shown; it picks begin index 10 for that first refill
        /// and 20 for every later one.
        /// </summary>
        private bool temp = true;

        #endregion View

        /// <summary>
        /// Passes the prefab name and a flag to the base panel; all widget lookups wait until
        /// OnStart.
        /// </summary>
        public BattleArenaPanel() : base("BattleArenaPanel", true)
        {
        }

        /// <summary>
        /// Runs once to resolve widgets by hierarchy path; a missing child leaves its field null,
        /// and most later code checks for null before touching a widget.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();

            mBgTex = this.GetChild<CRawImage>("Bg");
            if (mBgTex != null)
            {
                // Bg and Mask receive the same background resource, requested by the same path
                // arguments and the "default" name.
                API.UITools.SetRawImage(mBgTex,
                    ResourceDefine.BackgroundPath,
                    ViewData.Background_Path,
                    "default");
            }
            mBgMask = this.GetChild<CRawImage>("Mask");
            if (mBgMask != null)
            {
                API.UITools.SetRawImage(mBgMask,
                    ResourceDefine.BackgroundPath,
                    ViewData.Background_Path,
                    "default");
            }

            mCloseBtn = this.GetChild<CButton>("UIFrame/btnClose");
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.AddListener(CloseBtnClick);
            }


            mMyRankBtn = this.GetChild<CButton>("BottomInfo/BottomLeftFrame/btnMyRank");
            if (mMyRankBtn != null)
            {
                mMyRankBtn.onClick.AddListener(MyRankOnClick);
            }

            mDescBtn = this.GetChild<CButton>("BottomInfo/BottomLeftFrame/btnDesc");
            if (mDescBtn != null)
            {
                mDescBtn.onClick.AddListener(OnDescBtnOnClick);
            }
            mImgCurStage = this.GetChild<CImage>("BottomInfo/BottomLeftFrame/CurStage/imgCurStage");

            mImgStageText = this.GetChild<CText>("BottomInfo/BottomLeftFrame/CurStage/imgStage/Text");

            mTxtCurScore = this.GetChild<CText>("BottomInfo/BottomLeftFrame/txtCurrentScore");

            mTxtNextStage = this.GetChild<CText>("BottomInfo/BottomLeftFrame/txtNextStage");

            mImgNextStage = this.GetChild<CImage>("BottomInfo/BottomLeftFrame/NextStage/imgCurStage");

            mImgNextStageText = this.GetChild<CText>("BottomInfo/BottomLeftFrame/NextStage/imgStage/Text");

            mMaxRewardScrollRect = this.GetChild<LoopHorizontalScrollRect>("BottomInfo/BottomRightFrame/MaxReward/AwardScroll");
            if(mMaxRewardScrollRect != null)
            {
                // All three reward strips use ActivityAwardLoopScrollItem cells; FreshUIData gives
                // each one a single-reward list.
                mMaxRewardScrollRect.SetCellClass<ActivityAwardLoopScrollItem>();
            }
            mNextRewardScrollRect = this.GetChild<LoopHorizontalScrollRect>("BottomInfo/BottomRightFrame/NextReward/AwardScroll");
            if (mNextRewardScrollRect != null)
            {
                mNextRewardScrollRect.SetCellClass<ActivityAwardLoopScrollItem>();
            }
            mCurRewardScrollRect = this.GetChild<LoopHorizontalScrollRect>("BottomInfo/BottomRightFrame/CurReward/AwardScroll");
            if (mCurRewardScrollRect != null)
            {
                mCurRewardScrollRect.SetCellClass<ActivityAwardLoopScrollItem>();
            }

            ArenaSignText = this.GetChild<CText>("BottomInfo/BottomRightFrame/btnSignUp/txtTime");

            ArenaTime = this.GetChild<CText>("BottomInfo/BottomRightFrame/btnStartBattle/txtTime");

            mSignUpBtn = this.GetChild<CButton>("BottomInfo/BottomRightFrame/btnSignUp");
            if (mSignUpBtn != null)
            {
                mSignUpBtn.onClick.AddListener(SignUpBtnClick);
            }
            mSignUpBtnTxt = this.GetChild<CText>("BottomInfo/BottomRightFrame/btnSignUp/Text");

            mBeginBattleBtn = this.GetChild<CButton>("BottomInfo/BottomRightFrame/btnStartBattle");
            if (mBeginBattleBtn != null)
            {
                mBeginBattleBtn.onClick.AddListener(BeginBattleClick);
            }

            mGetRewardBtn = this.GetChild<CButton>("BottomInfo/BottomRightFrame/btnGetReward");
            if (mGetRewardBtn != null)
            {
                mGetRewardBtn.onClick.AddListener(OnGetRewardBtnClick);
            }

            mScoreTxt = this.GetChild<CText>("BottomInfo/BottomRightFrame/btnGetReward/Score");

            // The ranking list; its rows are ArenaPlayerData objects from
            // mArenaRankData.PlayerData.
            mArenaPlayerDataScrollRect = this.GetChild<LoopVerticalScrollRect>("BottomInfo/BottomLeftFrame/Scroll");
            if (mArenaPlayerDataScrollRect != null)
            {
                mArenaPlayerDataScrollRect.SetCellClass<BattleArenaScrollItem>();
                // Page size 20 must match the literal 20 used in DragNewEndItem, DragNewStartItem
                // and FreshUIData, or requested pages and refills will no longer line up.
                mArenaPlayerDataScrollRect.SetPageItemNum(20);
                // The end and start delegates are the only triggers for loading more ranking
                // pages.
                mArenaPlayerDataScrollRect.SetNewEndDelegate(DragNewEndItem);
                mArenaPlayerDataScrollRect.SetNewStartDelegate(DragNewStartItem);
                // Head clicks raised by a row bubble up to this scroll rect, and ItemHeadClick
                // sends them on unchanged.
                mArenaPlayerDataScrollRect.AddEventListener(BattleArenaScrollItem.BattleArenaScrollItemHeadClickEvent, ItemHeadClick);
            }

            // The reward button and the current reward strip start hidden; UpdateUIState shows
            // them again when mReceived is true.
            if (mGetRewardBtn != null)
            {
                mGetRewardBtn.gameObject.SetActive(false);
            }
            if (mCurRewardScrollRect != null)
            {
                mCurRewardScrollRect.gameObject.SetActive(false);
            }

            mCreditShopBtn = this.GetChild<CButton>("UIFrame/btnCreditShop");
            if (mCreditShopBtn != null)
            {
                mCreditShopBtn.onClick.AddListener(OnCreditShopBtnClick);
            }

            mRecommendBtn = this.GetChild<CButton>("BottomInfo/BottomLeftFrame/btnRecommend");
            if (mRecommendBtn != null)
            {
                mRecommendBtn.onClick.AddListener(OnRecommendBtnClick);
            }

            // Fetched as a plain GameObject because only its active state is ever changed.
            mAfterBattleObj = GetChild("BottomInfo/BottomRightFrame/AfterBattle");

            mBattleResultTxt = this.GetChild<CText>("BottomInfo/BottomRightFrame/AfterBattle/BattleResult");

            mBattleCountTimeTxt = this.GetChild<CText>("BottomInfo/BottomRightFrame/AfterBattle/CountTime");
        }

        /// <summary>
        /// The panel loads nothing by itself; it dispatches BattleArenaPanelShow so that listening
        /// code can answer with FreshUIData and UpdateUIState.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);
            BubbleEvent evt = new BubbleEvent(BattleArenaPanelShow);
            DispatchEvent(evt);
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Removes the click and row listeners and drops widget references before handing off to
        /// the base teardown.
        /// </summary>
        public override void OnDestroy()
        {
            if (mCreditShopBtn != null)
            {
                mCreditShopBtn.onClick.RemoveListener(OnCreditShopBtnClick);
                mCreditShopBtn = null;
            }


            if (mMyRankBtn != null)
            {
                mMyRankBtn.onClick.RemoveListener(MyRankOnClick);
                mMyRankBtn = null;
            }

            if (mDescBtn != null)
            {
                mDescBtn.onClick.RemoveListener(OnDescBtnOnClick);
                mDescBtn = null;
            }

            //Text
            mImgCurStage = null;
            mImgStageText = null;
            mTxtCurScore = null;
            mTxtNextStage = null;
            mImgNextStage = null;
            mImgNextStageText = null;
            mMaxRewardScrollRect = null;
            mNextRewardScrollRect = null;
            mCurRewardScrollRect = null;

            ArenaSignText = null;
            ArenaTime = null;

            mSignUpBtn = null;
            mSignUpBtnTxt = null;

            mGetRewardBtn = null;

            if (mArenaPlayerDataScrollRect != null)
            {
                mArenaPlayerDataScrollRect.RemoveEventListener(BattleArenaScrollItem.BattleArenaScrollItemHeadClickEvent, ItemHeadClick);
                mArenaPlayerDataScrollRect = null;
            }
            if (mSignUpBtn != null)
            {
                mSignUpBtn.onClick.RemoveListener(SignUpBtnClick);
            }
            if (mBeginBattleBtn != null)
            {
                mBeginBattleBtn.onClick.RemoveListener(BeginBattleClick);
            }
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(CloseBtnClick);
                mCloseBtn = null;
            }
            if (mGetRewardBtn != null)
            {
                mGetRewardBtn.onClick.RemoveListener(OnGetRewardBtnClick);
                mGetRewardBtn = null;
            }
            if (mRecommendBtn != null)
            {
                mRecommendBtn.onClick.RemoveListener(OnRecommendBtnClick);
                mRecommendBtn = null;
            }

            mAfterBattleObj = null;

            mBattleResultTxt = null;

            mBattleCountTimeTxt = null;

            mBgTex = null;
            mBgMask = null;

            mScoreTxt = null;

            // Base teardown runs last, after this panel has released its own listeners.
            base.OnDestroy();
        }

        /// <summary>
        /// 拖动到底部加载数据
        /// </summary>
        /// <param name="newItemIndex"></param>
        private void DragNewEndItem(int newItemIndex)
        {
            // Fires when scrolling reveals a new end item, and sends a request only once the index
            // passes the end of the current page; with mQueryPage 0, index 19 does nothing and
            // index 20 sends a request.
            LogHelper.Log("BattleRankDragNewEndItem", newItemIndex, "***", mQueryPage);
            if (newItemIndex >= 20 * (mQueryPage + 1))
            {
                // Keeps the index inside the rows already loaded, so the rank of the last loaded
                // row is used when the scroller reports an index past them.
                if (newItemIndex >= mArenaRankData.PlayerData.Count)
                {
                    newItemIndex = mArenaRankData.PlayerData.Count - 1;
                }

                ArenaPlayerData arenaPlayerData = mArenaRankData.PlayerData[newItemIndex];
                if (arenaPlayerData != null)
                {
                    // Turns the row's rank into a page relative to the player's own Rank. With
                    // Rank 0 and row rank 45 the page is 45 / 20 = 2; with own Rank 35 and row
                    // rank 60 it is (60 - 35) / 20 + 1 = 2.
                    if (mArenaRankData.Rank == 0)
                    {
                        mQueryPage = (arenaPlayerData.Rank - mArenaRankData.Rank) / 20;
                    }
                    else
                    {
                        mQueryPage = ((arenaPlayerData.Rank - mArenaRankData.Rank) / 20) + 1;
                    }
                }

                // The page goes in as the only int in the VarStore that travels with the request
                // event.
                var dataVar = VarStore.CreateVarStore();
                dataVar.AddInt(mQueryPage);

                BubbleEvent evt = new BubbleEvent(RequestNewPageDataEvent, dataVar);
                DispatchEvent(evt);
            }
        }

        private void DragNewStartItem(int newItemIndex)
        {
            // Requests earlier ranks only when the first loaded row is visible, the list is not
            // empty, and that row is not rank 1; at rank 1 the top of the ladder is already
            // showing.
            LogHelper.Log("BattleRankDragNewStartItem", newItemIndex);

            if (newItemIndex == 0 && mArenaRankData.PlayerData.Count > 0)
            {
                ArenaPlayerData arenaPlayerData = mArenaRankData.PlayerData[newItemIndex];

                if (arenaPlayerData != null && arenaPlayerData.Rank != 1)
                {
                    // Counts pages upward from the player's own Rank. With own Rank 85 and first
                    // row rank 41, (85 - 41) / 20 + 1 = 3, and -3 is sent so listeners can tell it
                    // from a downward page.
                    mQueryPageStart = ((mArenaRankData.Rank - arenaPlayerData.Rank) / 20) + 1;
                    var dataVar = VarStore.CreateVarStore();
                    dataVar.AddInt(-mQueryPageStart);

                    BubbleEvent evt = new BubbleEvent(RequestNewPageDataEvent, dataVar);
                    DispatchEvent(evt);
                }
            }
        }

        /// <summary>
        /// Expects an ArenaRankData in object slot 0; a null store or any other object type returns
        /// early, and the previous snapshot and widgets stay as they were.
        /// </summary>
        public void FreshUIData(VarStore varStore)
        {
            if (varStore == null)
            {
                return;
            }
            mArenaRankData = varStore.GetObject(0) as ArenaRankData;

            if (mArenaRankData == null)
            {
                return;
            }

            // Stage rows are looked up for the current grade and for grade + 1; either may come
            // back null, and every use below checks for that.
            ArenaGrade curStage = BattleArenaDataService.GetBattleArenaStage(mArenaRankData.ArenaGrade);

            ArenaGrade nextStage = BattleArenaDataService.GetBattleArenaStage(mArenaRankData.ArenaGrade + 1);

            // The sprite key is the prefix plus grade minus one, so a grade with value 3 gives
            // UI_BattleArena_Rank_2; the same key also looks up the stage's display name.
            var img = UI_BATTLEARENA_RANK + ((int)mArenaRankData.ArenaGrade - 1);

            if (mImgCurStage != null)
            {
                mImgCurStage.ChangeSprite(img);
            }
            if (mImgStageText != null)
            {
                mImgStageText.text = API.Text.GetUIString(img);
            }
            if (mTxtCurScore != null)
            {
                mTxtCurScore.text = API.Text.GetUIString("UI_BattleArena_04", mArenaRankData.ArenaScore);
            }
            if (mTxtNextStage != null)
            {
                // Three outcomes: at or above the era's maximum grade the era-limit text is shown
                // with the trend name; otherwise, if a next stage exists, the score still needed
                // is shown (BaseScore 1500 with score 1320 shows 180); otherwise a fixed fallback
                // string is shown.
                if (mArenaRankData.ArenaGrade >= GetMaxGradeStage())
                {
                    mTxtNextStage.text = API.Text.GetUIString("UI_BattleArenaEraLimit", API.DataService.Get<WorldTrendDataService>().GetTrendName());
                }
                else if (nextStage != null)
                {
                    int distance = nextStage.BaseScore - mArenaRankData.ArenaScore;
                    mTxtNextStage.text = API.Text.GetUIString("UI_BattleArena_03", distance);
                }
                else
                {
                    mTxtNextStage.text = API.Text.GetUIString("BattleArenaPanel012");
                }
            }
            if (mImgNextStage != null)
            {
                // With no next stage the icon falls back to the Grade6 sprite, while the
                // next-stage name below is left unchanged.
                if (nextStage != null)
                {
                    var img1 = UI_BATTLEARENA_RANK + ((int)nextStage.AGrade - 1);
                    mImgNextStage.ChangeSprite(img1);
                }
                else
                {
                    var img1 = UI_BATTLEARENA_RANK + ((int)Grade.Grade6 - 1);
                    mImgNextStage.ChangeSprite(img1);
                }
            }
            if (mImgNextStageText != null)
            {
                if (nextStage != null)
                {
                    var img1 = UI_BATTLEARENA_RANK + ((int)nextStage.AGrade - 1);
                    mImgNextStageText.text = API.Text.GetUIString(img1);
                }
            }

            if (mScoreTxt != null)
            {
                mScoreTxt.text = API.Text.GetUIString("BattleArenaPanel021", mArenaRankData.TodayScore);
            }
            // Each reward strip is filled with the awards for a single reward ID: the current
            // stage's top reward, the next stage's top reward, and then the snapshot's own
            // RewardID.
            if (mMaxRewardScrollRect != null && curStage != null)
            {
                var awardList = new List<string>();
                awardList.Add(curStage.MaxRewardID());
                var model = new List<AwardItemData>();
                AwardItemCellDataModel.GetAwardItemCellData(awardList, ref model, false);
                mMaxRewardScrollRect.SetObjectsToFill(new ArrayList(model));
                mMaxRewardScrollRect.RefillCells(0);
            }
            if (mNextRewardScrollRect != null && nextStage != null)
            {
                var awardList = new List<string>();
                awardList.Add(nextStage.MaxRewardID());
                var model = new List<AwardItemData>();
                AwardItemCellDataModel.GetAwardItemCellData(awardList, ref model, false);
                mNextRewardScrollRect.SetObjectsToFill(new ArrayList(model));
                mNextRewardScrollRect.RefillCells(0);
            }

            // The current reward strip depends on curStage being found, even though its reward ID
            // comes from mArenaRankData.
            if (mCurRewardScrollRect != null && curStage != null)
            {
                var awardList = new List<string>();
                awardList.Add(mArenaRankData.RewardID.ToString());
                var model = new List<AwardItemData>();
                AwardItemCellDataModel.GetAwardItemCellData(awardList, ref model, false);
                mCurRewardScrollRect.SetObjectsToFill(new ArrayList(model));
                mCurRewardScrollRect.RefillCells(0);
            }

            if (mArenaPlayerDataScrollRect != null)
            {
                // A reply's page is its Offset / 20, so Offset 40 is page 2. The list is refilled
                // only if that page matches the last downward request or the negated upward one;
                // any other reply updates the header widgets but leaves the list alone.
                int page = mArenaRankData.Offset / 20;

                if (page == mQueryPage)
                {
                    mArenaPlayerDataScrollRect.SetObjectsToFill(new ArrayList(mArenaRankData.PlayerData));
                    mArenaPlayerDataScrollRect.RefreshCells();
                }
                else if (page == -mQueryPageStart)
                {
                    mArenaPlayerDataScrollRect.SetObjectsToFill(new ArrayList(mArenaRankData.PlayerData));
                    // Sets where the view starts after rows are added above: item 10 the first
                    // time an upward page arrives, item 20 on later ones.
                    if (temp)
                    {
                        mArenaPlayerDataScrollRect.SetBeginItemIndex(10);
                        temp = false;
                    }
                    else
                    {
                        mArenaPlayerDataScrollRect.SetBeginItemIndex(20);
                    }

                    mArenaPlayerDataScrollRect.RefreshCells();
                }

                // While no paging has been requested in either direction, each refresh scrolls to
                // the player's own row.
                if (mQueryPage == 0 && mQueryPageStart == 0)
                {
                    MyRankOnClick();
                }
            }

            if (mBattleResultTxt != null)
            {
                // Losses are not stored but worked out as challenges minus wins minus draws; 10
                // challenges with 6 wins and 1 draw shows 3 losses.
                mBattleResultTxt.text = API.Text.GetUIString("UI_BattleArena_41",
                    mArenaRankData.TodayWinNum,
                    mArenaRankData.ChallengCount - mArenaRankData.TodayWinNum - mArenaRankData.DrawToday,
                    mArenaRankData.DrawToday);
            }

            if (mBattleCountTimeTxt != null)
            {
                // ArenaBattleTime must split into exactly three ';'-separated parts, and only the
                // second and third are shown; any other count returns, leaving this text as it
                // was.
                string battleTime = mArenaRankData.ArenaBattleTime;
                var times = battleTime.Split(';');
                if (times == null || times.Length != 3)
                {
                    return;
                }
                mBattleCountTimeTxt.text = API.Text.GetUIString("UI_BattleArena_42",
                    times[1],
                    times[2]);
            }
        }

        /// <summary>
        /// Reads the highest grade allowed in the current era from the stage config, looked up by
        /// the era ID; if the service, the serializer or the era row is missing it falls back to
        /// Grade6.
        /// </summary>
        private Grade GetMaxGradeStage()
        {
            var worldTrend = API.DataService.Get<WorldTrendDataService>();
            var serializer = API.Serial.GetXmlSerializer<DBattleArenaStageSer>(string.Empty);
            if (serializer != null && worldTrend != null)
            {
                var stageInfo = serializer.GetByEraID((int)worldTrend.CurAgeId);
                if (stageInfo != null)
                {
                    return (Grade)stageInfo.MaxRank;
                }
            }

            return Grade.Grade6;
        }

        /// <summary>
        /// Hides all seven state-driven widgets and then shows some of them, chosen by the time
        /// state first, then today's battle state, and in several branches tomorrow's battle state.
        /// If any of the seven is null it returns without changing anything.
        /// </summary>
        public void UpdateUIState(BattleState mTodayBattleState,
            BattleState mTommorrowBattleState,
            BattleTimeState mBattleTimeState,
            long mLeftStateTime,
            long mTommorwStateLeftTime,
            bool mReceived)
        {
            if (ArenaSignText != null && ArenaTime != null && mSignUpBtn != null
                && mBeginBattleBtn != null && mGetRewardBtn != null && mCurRewardScrollRect != null && mAfterBattleObj != null)
            {
                // Hiding only resets visibility; interactable flags and texts keep whatever an
                // earlier call set, so a branch that shows a widget also sets the values it
                // depends on.
                ArenaSignText.gameObject.SetActive(false);
                ArenaTime.gameObject.SetActive(false);
                mSignUpBtn.gameObject.SetActive(false);
                mBeginBattleBtn.gameObject.SetActive(false);
                mGetRewardBtn.gameObject.SetActive(false);
                mCurRewardScrollRect.gameObject.SetActive(false);
                mAfterBattleObj.gameObject.SetActive(false);
            }
            else
            {
                return;
            }
            switch (mBattleTimeState)
            {
                // Today's state alone decides here: a sign-up state shows the sign-up button with
                // its countdown, State2 shows a disabled start button with its countdown, and
                // State3 adds nothing beyond the reward widgets.
                case BattleTimeState.State1:

                    if (mReceived)
                    {
                        mGetRewardBtn.gameObject.SetActive(true);
                        mCurRewardScrollRect.gameObject.SetActive(true);
                    }

                    switch (mTodayBattleState)
                    {
                        case BattleState.None:
                        case BattleState.State1:
                            mSignUpBtn.gameObject.SetActive(true);
                            mSignUpBtnTxt.text = API.Text.GetUIString("UI_BattleArena_10");
                            ArenaSignText.gameObject.SetActive(true);
                            // This time state counts down with mLeftStateTime; every other time
                            // state uses tomorrow's remaining time.
                            var dateString = API.Tools.ConvertSecondToDate(mLeftStateTime);
                            ArenaSignText.text = API.Text.GetUIString("BattleArenaPanel007", dateString);
                            break;

                        case BattleState.State2:
                            mBeginBattleBtn.gameObject.SetActive(true);
                            mBeginBattleBtn.interactable = false;
                            ArenaTime.gameObject.SetActive(true);
                            var dateString1 = API.Tools.ConvertSecondToDate(mLeftStateTime);
                            ArenaTime.text = API.Text.GetUIString("BattleArenaPanel007", dateString1);
                            break;

                        case BattleState.State3:
                            break;
                    }
                    break;

                // Today's None or State1 defers to tomorrow's state. Today's State2 with tomorrow
                // in None or State1 is the only path that shows an enabled start battle button.
                // Today's State3 shows the after-battle summary when the reward is not received,
                // then tomorrow's sign-up or start widgets.
                case BattleTimeState.State2:

                    if (mReceived)
                    {
                        mGetRewardBtn.gameObject.SetActive(true);
                        mCurRewardScrollRect.gameObject.SetActive(true);
                    }

                    switch (mTodayBattleState)
                    {
                        case BattleState.None:
                        case BattleState.State1:
                            switch (mTommorrowBattleState)
                            {
                                case BattleState.None:
                                case BattleState.State1:
                                    mSignUpBtn.gameObject.SetActive(true);
                                    mSignUpBtn.interactable = true;
                                    mSignUpBtnTxt.text = API.Text.GetUIString("BattleArenaPanel004");
                                    ArenaSignText.gameObject.SetActive(true);
                                    var dateString = API.Tools.ConvertSecondToDate(mTommorwStateLeftTime);
                                    ArenaSignText.text = API.Text.GetUIString("BattleArenaPanel007", dateString);
                                    break;

                                case BattleState.State2:
                                    mBeginBattleBtn.gameObject.SetActive(true);
                                    mBeginBattleBtn.interactable = false;
                                    ArenaTime.gameObject.SetActive(true);
                                    var dateString1 = API.Tools.ConvertSecondToDate(mTommorwStateLeftTime);
                                    ArenaTime.text = API.Text.GetUIString("BattleArenaPanel007", dateString1);
                                    break;

                                case BattleState.State3:
                                    break;
                            }
                            break;

                        case BattleState.State2:
                            switch (mTommorrowBattleState)
                            {
                                case BattleState.None:
                                case BattleState.State1:
                                    mBeginBattleBtn.gameObject.SetActive(true);
                                    mBeginBattleBtn.interactable = true;
                                    break;

                                case BattleState.State2:
                                    break;

                                case BattleState.State3:
                                    break;
                            }
                            break;

                        case BattleState.State3:

                            if (!mReceived)
                            {
                                mAfterBattleObj.gameObject.SetActive(true);
                            }

                            switch (mTommorrowBattleState)
                            {
                                case BattleState.None:
                                case BattleState.State1:
                                    mSignUpBtn.gameObject.SetActive(true);
                                    mSignUpBtn.interactable = true;
                                    mSignUpBtnTxt.text = API.Text.GetUIString("BattleArenaPanel004");
                                    ArenaSignText.gameObject.SetActive(true);
                                    var dateString = API.Tools.ConvertSecondToDate(mTommorwStateLeftTime);
                                    ArenaSignText.text = API.Text.GetUIString("BattleArenaPanel007", dateString);
                                    break;

                                case BattleState.State2:
                                    mBeginBattleBtn.gameObject.SetActive(true);
                                    mBeginBattleBtn.interactable = false;
                                    ArenaTime.gameObject.SetActive(true);
                                    var dateString1 = API.Tools.ConvertSecondToDate(mTommorwStateLeftTime);
                                    ArenaTime.text = API.Text.GetUIString("BattleArenaPanel007", dateString1);
                                    break;

                                case BattleState.State3:
                                    break;
                            }
                            break;
                    }

                    break;

                // The sign-up button is shown but disabled with a fixed label, and reward widgets
                // stay hidden whatever mReceived is. If today reached State2 or State3 the
                // after-battle summary is shown as well.
                case BattleTimeState.State3:

                    mSignUpBtn.gameObject.SetActive(true);
                    mSignUpBtn.interactable = false;
                    mSignUpBtnTxt.text = API.Text.GetUIString("BattleArenaPanel005");

                    switch (mTodayBattleState)
                    {
                        case BattleState.None:
                        case BattleState.State1:

                            break;

                        case BattleState.State2:
                        case BattleState.State3:

                            mAfterBattleObj.gameObject.SetActive(true);

                            break;
                    }
                    break;

                // Every today state leads to the same handling of tomorrow's state: an enabled
                // sign-up button with a countdown for None or State1, a disabled start button with
                // a countdown for State2, and nothing more for State3.
                case BattleTimeState.State4:

                    if (mReceived)
                    {
                        mGetRewardBtn.gameObject.SetActive(true);
                        mCurRewardScrollRect.gameObject.SetActive(true);
                    }
                    switch (mTodayBattleState)
                    {
                        case BattleState.None:
                        case BattleState.State1:
                            switch (mTommorrowBattleState)
                            {
                                case BattleState.None:
                                case BattleState.State1:
                                    mSignUpBtn.gameObject.SetActive(true);
                                    mSignUpBtn.interactable = true;
                                    mSignUpBtnTxt.text = API.Text.GetUIString("BattleArenaPanel004");
                                    ArenaSignText.gameObject.SetActive(true);
                                    var dateString = API.Tools.ConvertSecondToDate(mTommorwStateLeftTime);
                                    ArenaSignText.text = API.Text.GetUIString("BattleArenaPanel007", dateString);
                                    break;

                                case BattleState.State2:
                                    mBeginBattleBtn.gameObject.SetActive(true);
                                    mBeginBattleBtn.interactable = false;
                                    ArenaTime.gameObject.SetActive(true);
                                    var dateString1 = API.Tools.ConvertSecondToDate(mTommorwStateLeftTime);
                                    ArenaTime.text = API.Text.GetUIString("BattleArenaPanel007", dateString1);
                                    break;

                                case BattleState.State3:
                                    break;
                            }
                            break;

                        case BattleState.State2:
                            switch (mTommorrowBattleState)
                            {
                                case BattleState.None:
                                case BattleState.State1:
                                    mSignUpBtn.gameObject.SetActive(true);
                                    mSignUpBtn.interactable = true;
                                    mSignUpBtnTxt.text = API.Text.GetUIString("BattleArenaPanel004");
                                    ArenaSignText.gameObject.SetActive(true);
                                    var dateString = API.Tools.ConvertSecondToDate(mTommorwStateLeftTime);
                                    ArenaSignText.text = API.Text.GetUIString("BattleArenaPanel007", dateString);
                                    break;

                                case BattleState.State2:
                                    mBeginBattleBtn.gameObject.SetActive(true);
                                    mBeginBattleBtn.interactable = false;
                                    ArenaTime.gameObject.SetActive(true);
                                    var dateString1 = API.Tools.ConvertSecondToDate(mTommorwStateLeftTime);
                                    ArenaTime.text = API.Text.GetUIString("BattleArenaPanel007", dateString1);
                                    break;

                                case BattleState.State3:
                                    break;
                            }
                            break;

                        case BattleState.State3:
                            switch (mTommorrowBattleState)
                            {
                                case BattleState.None:
                                case BattleState.State1:
                                    mSignUpBtn.gameObject.SetActive(true);
                                    mSignUpBtn.interactable = true;
                                    mSignUpBtnTxt.text = API.Text.GetUIString("BattleArenaPanel004");
                                    ArenaSignText.gameObject.SetActive(true);
                                    var dateString = API.Tools.ConvertSecondToDate(mTommorwStateLeftTime);
                                    ArenaSignText.text = API.Text.GetUIString("BattleArenaPanel007", dateString);
                                    break;

                                case BattleState.State2:
                                    mBeginBattleBtn.gameObject.SetActive(true);
                                    mBeginBattleBtn.interactable = false;
                                    ArenaTime.gameObject.SetActive(true);
                                    var dateString1 = API.Tools.ConvertSecondToDate(mTommorwStateLeftTime);
                                    ArenaTime.text = API.Text.GetUIString("BattleArenaPanel007", dateString1);
                                    break;

                                case BattleState.State3:
                                    break;
                            }
                            break;
                    }
                    break;
            }
        }

        #region Call-backs

        /// <summary>
        /// Each button handler dispatches a BubbleEvent carrying only its ID and does nothing else,
        /// so the response lives entirely in the listening code.
        /// </summary>
        private void OnRecommendBtnClick()
        {
            BubbleEvent evt = new BubbleEvent(OnRecommendBtnClickEvent);
            DispatchEvent(evt);
        }

        private void OnCreditShopBtnClick()
        {
            BubbleEvent evt = new BubbleEvent(OnCreditShopBtnClickEvent);
            DispatchEvent(evt);
        }

        private void OnDescBtnOnClick()
        {
            BubbleEvent evt = new BubbleEvent(OnDescBtnOnClickEevent);
            DispatchEvent(evt);
        }

        /// <summary>
        /// Scrolls the list to the row whose PlayerName equals the role name. If several rows
        /// match, the last one wins; if none match, index 0 is used.
        /// </summary>
        private void MyRankOnClick()
        {
            int index = 0;
            string name = API.Role.Name;
            if (mArenaPlayerDataScrollRect != null)
            {
                ArrayList arrayList = mArenaPlayerDataScrollRect.ObjectData;
                if (arrayList != null)
                {
                    for (int i = 0; i < arrayList.Count; i++)
                    {
                        ArenaPlayerData data = arrayList[i] as ArenaPlayerData;
                        if (data != null && data.PlayerName.Equals(name))
                        {
                            index = i;
                        }
                    }

                    // The end offset places the player's row near the bottom of the view. With 40
                    // rows and the player at index 10, 40 - 10 - 3 = 27; with the player at index
                    // 38 the result is -1, which is clamped to 0.
                    var end = arrayList.Count - index - 3;
                    if (end < 0)
                    {
                        end = 0;
                    }

                    mArenaPlayerDataScrollRect.RefillCellsFromEnd(end);
                }
            }
        }

        private void OnGetRewardBtnClick()
        {
            BubbleEvent evt = new BubbleEvent(OnGetRewardBtnClickEvent);
            DispatchEvent(evt);
        }

        private void SignUpBtnClick()
        {
            BubbleEvent evt = new BubbleEvent(SignUpBtnClickEvent);
            DispatchEvent(evt);
        }

        private void BeginBattleClick()
        {
            BubbleEvent evt = new BubbleEvent(BeginBattleClickEvent);
            DispatchEvent(evt);
        }

        private void CloseBtnClick()
        {
            BubbleEvent evt = new BubbleEvent(CloseBtnClickEvent);
            DispatchEvent(evt);
        }

        /// <summary>
        /// Sends the row's head-click event on unchanged, so listeners receive the original event
        /// and whatever data it carries.
        /// </summary>
        private void ItemHeadClick(BubbleEventBase bEvent)
        {
            DispatchEvent(bEvent);
        }

        #endregion Call-backs
    }
}
