/*
 * Drives the arena main panel: it shows the player's grade, score, next-grade gap, daily and
 * next-win rewards, and which of sign-up, start-battle or results to show, based on today's state
 * and the arena time phase. OnStart looks up the child widgets, subscribes five arena events and
 * binds seven role properties to FreshUIByRoleProperty. Open hides the frame and asks the data
 * service for panel data; replies come back through the events. FreshUIByRoleProperty is the full
 * refresh and shows the frame again at its end, while the status and time events only rerun
 * UpdateUIState. Server rank data in mArenaRankData, once received, takes priority over role
 * properties for grade and score, and OnDestroy removes every subscription and binding.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI.Extends;
using EventDefine = Civilization.Launch.Event.EventDefine;
namespace Civilization.GameLogic.UI
{
	/// <summary>
	/// 竞技场的主界面
	/// </summary>
	public class BattleArenaPart : ISubUI
	{ 
		/// <summary>
		/// Prefix shared by grade icon sprite names and their localized text keys; the suffix is
		/// the grade's integer value minus one.
		/// </summary>
		public const string UI_BATTLEARENA_RANK = "UI_BattleArena_Rank_";

		/// <summary> 今日状态 </summary>
		private BattleState mTodayBattleState = BattleState.None;
		/// <summary> 竞技场排行信息 </summary>
		private ArenaRankData mArenaRankData = null;
		/// <summary> 目前战斗状态 </summary>
		private BattleTimeState mBattleTimeState = BattleTimeState.State1;
		/// <summary>距离下一个状态时间 </summary>
		private long mLeftStateTime = 0;
		/// <summary>下一天的距离下一个状态时间 </summary>
		private long mTommorwStateLeftTime = 0;

		/// <summary>我的排名 </summary>
		private int mMyRanking = -1;

		/// <summary> 是否是已经领取 </summary>
		private bool mReceived = false;
		
		/// <summary> 当前得奖章Id</summary>
		private int mRewardID = -1;

		/// <summary> 每次请求的排行数量，最好设置为基数，达到一页 </summary>
		public const int QUERY_AMOUNT = 2;

		private int mPageOffset = 0;

		/// <summary>
		/// Shows every reward of the current grade; the loop cells are ActivityAwardLoopScrollItem,
		/// set in OnStart.
		/// </summary>
		private LoopHorizontalScrollRect mMaxRewardScrollRect = null;
		/// <summary>
		/// Shows the single reward for the next win target; its parent group, title included, is
		/// what gets shown or hidden.
		/// </summary>
		private LoopHorizontalScrollRect mNextRewardScrollRect = null;
		private CImage mImgCurStage = null;
		/// <summary> 当前阶段显示文本 </summary>
		private CText mImgStageText = null;
		/// <summary>
		/// Current score line, formatted with UI_BattleArena_04.
		/// </summary>
		private CText mTxtCurScore = null;
		/// <summary>
		/// Next-grade line: the era limit, the score still needed, or a fixed text when no next
		/// grade exists.
		/// </summary>
		private CText mTxtNextStage = null;
		private CImage mImgNextStage = null;
		/// <summary> 下一阶段显示文本 </summary>
		private CText mImgNextStageText = null;
		/// <summary> 报名文字描述 </summary>
		private CText ArenaSignText = null;
		/// <summary> 开始文字描述</summary>
		private CText ArenaTime = null;
		/// <summary>
		/// Enabled for sign-up, or shown disabled with a status text in the closing or finished
		/// phases; its label is mSignUpBtnTxt.
		/// </summary>
		private CButton mSignUpBtn = null;
		private CText mSignUpBtnTxt = null;
		private CButton mBeginBattleBtn = null;
		private CButton mGetRewardBtn = null;
		/// <summary>
		/// Text child of the reward button; OnDestroy clears the reference.
		/// </summary>
		private CText mScoreTxt = null;
		private CButton mMyRankBtn = null;

		private CButton mDescBtn = null;
		private CButton mCreditShopBtn = null;
		private CButton mRecommendBtn = null;
		private CButton mBtnReport = null;

		/// <summary>
		/// Today's win, loss and draw counts.
		/// </summary>
		private CText mBattleResultTxt = null;
		/// <summary>
		/// Battle time window text built from the ArenaBattleTime config entry.
		/// </summary>
		private CText mBattleResultCountTimeTxt = null;
		private CText mBattleNextRoundTipTxt = null;
		private CText mNextRewardTipTxt  = null;

		/// <summary>
		/// Container for the result texts; UpdateUIState activates it on every pass that gets past
		/// its null checks.
		/// </summary>
		private GameObject mAfterBattleObj = null;

		/// <summary>
		/// Root "Frame" object, hidden by Open and shown again at the end of FreshUIByRoleProperty.
		/// </summary>
		RectTransform mFrameRectTrans = null;

		private bool temp = true;

		/// <summary>
		/// Only hands the root object to the base class; widget lookup waits until OnStart.
		/// </summary>
		public BattleArenaPart(GameObject go):base(go)
		{
        }

        /// <summary> 竞技场数据服务 </summary>
		private BattleArenaDataService mBattleArenaDataService
		{
			// Fetched from the service registry on every access, so callers check it for null each
			// time.
			get { return API.DataService.Get<BattleArenaDataService>(); }
		}

		/// <summary>
		/// 当前的据点名ID
		/// </summary>
		private Grade CurArenaGrade
		{
			// Uses the server's rank data once it has arrived; before that it falls back to the
			// role's stored grade.
			get
            {
				if (mArenaRankData != null)
				{
					return mArenaRankData.ArenaGrade;
				}
				else
				{
					// The role keeps the grade as an integer, so it is cast to Grade here.
					return (Grade)( API.Role.ArenaGrade);
				}
			}
		}

		/// <summary>
		/// 当前积分
		/// </summary>
		private int CurArenaScore
		{
			// Same priority as CurArenaGrade: rank data first, role property as the fallback.
			get
            {
				if (mArenaRankData != null)
				{
					return mArenaRankData.ArenaScore;
				}
				else
				{
					return API.Role.ArenaScorePoint;
				}
			}
		}

		/// <summary>
		/// 初始化函数
		/// </summary>
		public override void OnStart()
		{
			base.OnStart();

			// Kept so Open and FreshUIByRoleProperty can hide and show the whole panel content at
			// once.
			mFrameRectTrans = GetChild<RectTransform>("Frame");

			//我的排名
			mMyRankBtn = GetChild<CButton>("Frame/BottomBtns/btnMyRank");
			if(mMyRankBtn != null)
			{
				mMyRankBtn.onClick.AddListener(MyRankOnClick);
			}
			//描述
			mDescBtn = GetChild<CButton>("Frame/BottomBtns/btnDesc");
			if (mDescBtn != null)
            {
				mDescBtn.onClick.AddListener(OnDescBtnOnClick);
			}
			mCreditShopBtn = GetChild<CButton>("Frame/BottomBtns/btnCreditShop");
			if(mCreditShopBtn != null)
			{
				mCreditShopBtn.onClick.AddListener(OnCreditShopBtnClick);
			}	
			mRecommendBtn = GetChild<CButton>("Frame/BottomBtns/btnRecommend");
			if (mRecommendBtn != null)
			{
				mRecommendBtn.onClick.AddListener(OnRecommendBtnClick);
			}		
			
			mBtnReport = GetChild<CButton>("Frame/BottomBtns/btnReport");
			if (mBtnReport != null)
			{
				mBtnReport.onClick.AddListener(OnReportBtnClick);
			}
			//当前calss
			mImgCurStage = GetChild<CImage>("Frame/TopFrame/CurStage/imgCurStage");
			mImgStageText = GetChild<CText>("Frame/TopFrame/CurStage/imgStage/Text");
			//积分
			mTxtCurScore = GetChild<CText>("Frame/TopFrame/txtCurrentScore");
			//下一阶段
			mTxtNextStage = GetChild<CText>("Frame/TopFrame/txtNextStage");
			// The next-stage widgets use the same child names as the current-stage ones, under the
			// NextStage node.
			mImgNextStage = GetChild<CImage>("Frame/TopFrame/NextStage/imgCurStage");
			mImgNextStageText = GetChild<CText>("Frame/TopFrame/NextStage/imgStage/Text");

            //描述
			mNextRewardTipTxt = GetChild<CText>("Frame/MiddleFrame/NextReward/Title");

			//每日奖励
			mMaxRewardScrollRect= GetChild <LoopHorizontalScrollRect>("Frame/MiddleFrame/MaxReward/AwardScroll");
			if (mMaxRewardScrollRect != null)
			{
				mMaxRewardScrollRect.SetCellClass<ActivityAwardLoopScrollItem>();
			}
			//积分奖励
			mNextRewardScrollRect = GetChild<LoopHorizontalScrollRect>("Frame/MiddleFrame/NextReward/AwardScroll");
			if(mNextRewardScrollRect != null)
			{
				mNextRewardScrollRect.SetCellClass<ActivityAwardLoopScrollItem>();
			}
			//报名文字描述
			ArenaSignText = GetChild<CText>("Frame/MiddleFrame/btnSignUp/txtTime");
			//开始文字描述
			ArenaTime = GetChild<CText>("Frame/MiddleFrame/btnStartBattle/txtTime");
			//报名按钮
			mSignUpBtn = GetChild<CButton>("Frame/MiddleFrame/btnSignUp");
			if (mSignUpBtn != null)
			{
				mSignUpBtn.onClick.AddListener(SignUpBtnClick);
			}
			mSignUpBtnTxt = GetChild<CText>("Frame/MiddleFrame/btnSignUp/Text");
			//开始对战按钮
			mBeginBattleBtn = GetChild<CButton>("Frame/MiddleFrame/btnStartBattle");
			if (mBeginBattleBtn != null)
			{
				mBeginBattleBtn.onClick.AddListener(BeginBattleClick);
			}
			//领取奖励
			mGetRewardBtn = GetChild<CButton>("Frame/MiddleFrame/btnGetReward");
			if (mGetRewardBtn != null)
			{
				mGetRewardBtn.onClick.AddListener(OnGetRewardBtnClick);
			}
			//领取按钮上的 数值
			mScoreTxt = GetChild<CText>("Frame/MiddleFrame/btnGetReward/Score");

			// The reward button and the next-reward group start hidden; after this only
			// UpdateUIState decides their visibility.
			if (mGetRewardBtn != null)
			{
				mGetRewardBtn.gameObject.SetActive(false);
			}
			if (mNextRewardScrollRect != null)
            {
				mNextRewardScrollRect.transform.parent.gameObject.SetActive(false);
			}

			//对战结束
			mAfterBattleObj = GetChild("Frame/MiddleFrame/AfterBattle");
			mBattleResultTxt = GetChild<CText>("Frame/MiddleFrame/AfterBattle/BattleResult");
			mBattleResultCountTimeTxt = GetChild<CText>("Frame/MiddleFrame/AfterBattle/CountTime");
			mBattleNextRoundTipTxt = GetChild<CText>("Frame/MiddleFrame/AfterBattle/Tips");

			//注册事件
			API.Event.Add(EventDefine.ArenaRankDataBack, OnArenaRankDataBackEventHandler);
			API.Event.Add(EventDefine.ArenaBattleGetRewardBack, ArenaBattleGetRewardBack);
			API.Event.Add(EventDefine.ArenaBattleTodayStatus, ArenaBattleTodayStatus);
			API.Event.Add(EventDefine.ArenaBattleTommorrowStatus, ArenaBattleTommorrowStatus);
			API.Event.Add(EventDefine.ArenaBattleTimeState, ArenaBattleTimeState);

			//注册数据绑定
			API.Role.BindProp("ArenaTodayStatus", FreshUIByRoleProperty);
			API.Role.BindProp("ArenaTomorrowStatus", FreshUIByRoleProperty);
			API.Role.BindProp("ArenaRegion", FreshUIByRoleProperty);
			API.Role.BindProp("ArenaScorePoint", FreshUIByRoleProperty);
			API.Role.BindProp("ArenaTodayChallengeCount", FreshUIByRoleProperty);
			API.Role.BindProp("ArenaTodayVictory", FreshUIByRoleProperty);
			API.Role.BindProp("ArenaTodayDraw", FreshUIByRoleProperty);
		}

		/// <summary>
		/// 打开界面，请求竞技场数据
		/// </summary>
		/// <param name="store"></param>
		public override void Open(VarStore store)
		{
			// The frame stays hidden from here until FreshUIByRoleProperty finishes, which happens
			// once data arrives via a role binding or the rank data event.
			base.Open(store);
			if(mFrameRectTrans != null)
            {
				mFrameRectTrans.gameObject.SetActive(false);
			}
			if (mBattleArenaDataService != null)
			{
				//请求竞技场据点状态
				mBattleArenaDataService.RequestBattleArenaPanelData();
			}
		}

		/// <summary>
		/// Only the base close runs; event handlers and role bindings stay registered while closed
		/// and are removed only in OnDestroy.
		/// </summary>
		public override void Close()
		{
			base.Close();
		}

		/// <summary>
		/// 销毁
		/// </summary>
		public override void OnDestroy()
		{
			//移除数据绑定
			API.Role.UnBindProp("ArenaTodayStatus", FreshUIByRoleProperty);
			// Must list the same property names as OnStart, or FreshUIByRoleProperty stays bound
			// after the panel is gone.
			API.Role.UnBindProp("ArenaTomorrowStatus", FreshUIByRoleProperty);
			API.Role.UnBindProp("ArenaRegion", FreshUIByRoleProperty);
			API.Role.UnBindProp("ArenaScorePoint", FreshUIByRoleProperty);
			API.Role.UnBindProp("ArenaTodayChallengeCount", FreshUIByRoleProperty);
			API.Role.UnBindProp("ArenaTodayVictory", FreshUIByRoleProperty);
			API.Role.UnBindProp("ArenaTodayDraw", FreshUIByRoleProperty);

			//移除事件
			API.Event.Remove(EventDefine.ArenaRankDataBack, OnArenaRankDataBackEventHandler);
			API.Event.Remove(EventDefine.ArenaBattleGetRewardBack, ArenaBattleGetRewardBack);
			API.Event.Remove(EventDefine.ArenaBattleTodayStatus, ArenaBattleTodayStatus);
			API.Event.Remove(EventDefine.ArenaBattleTommorrowStatus, ArenaBattleTommorrowStatus);
			API.Event.Remove(EventDefine.ArenaBattleTimeState, ArenaBattleTimeState);

			// Listeners are removed before the references are cleared, since the button objects
			// may outlive this panel.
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
			if(mDescBtn != null)
            {
				mDescBtn.onClick.RemoveListener(OnDescBtnOnClick);
				mDescBtn = null;
			}
			if(mBtnReport != null)
            {
				mBtnReport.onClick.RemoveListener(OnReportBtnClick);
				mBtnReport = null;
			}

			mImgCurStage = null;
			mImgStageText = null;
			mTxtCurScore = null;
			mTxtNextStage = null;
			mImgNextStage = null;
			mImgNextStageText = null;
			mMaxRewardScrollRect = null;
			mNextRewardScrollRect = null;
			ArenaSignText = null;
			ArenaTime = null;
			mSignUpBtnTxt = null;
			if (mSignUpBtn != null)
			{
				mSignUpBtn.onClick.RemoveListener(SignUpBtnClick);
				mSignUpBtn = null;
            }
			if (mBeginBattleBtn != null)
			{
				mBeginBattleBtn.onClick.RemoveListener(BeginBattleClick);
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
			mBattleResultCountTimeTxt = null;
			mScoreTxt = null;

			// Runs after every unsubscription, so no handler can fire into a destroyed panel
			// during teardown.
			base.OnDestroy();
		}

		/// <summary>
		/// 刷新界面信息
		/// </summary>
		private void FreshUIByRoleProperty()
		{
			// Today's state is reloaded from the role on every refresh.
			mTodayBattleState = (BattleState)API.Role.ArenaTodayState;
			if (mBattleArenaDataService != null)
			{
				// The service returns the time phase and fills both countdowns through the ref
				// arguments.
				mBattleTimeState = mBattleArenaDataService.GetCurrArenaBattleTimeState(ref mLeftStateTime, ref mTommorwStateLeftTime);
			}
			UpdateBattleArenaPanelState();

			// The next stage is looked up at grade + 1; it is null past the end of the stage
			// table, and the branches below rely on that.
			ArenaGrade curStage = BattleArenaDataService.GetBattleArenaStage(CurArenaGrade);
			ArenaGrade nextStage = BattleArenaDataService.GetBattleArenaStage((Grade)((int)CurArenaGrade+ 1));

			// For example, a grade whose integer value is 3 gives the key with suffix 2; the same
			// key serves as sprite name and text key.
			string iconRankName = API.StringHelper.StringBuilder(UI_BATTLEARENA_RANK, (int)CurArenaGrade - 1);
            //当前积分段
            if (mImgCurStage != null)
            {
				mImgCurStage.ChangeSprite(iconRankName);
			}
            if ( mImgStageText != null)
            {
				mImgStageText.text =  API.Text.GetUIString(iconRankName) ;
            }
			//当前积分
			if (mTxtCurScore != null)
			{
				mTxtCurScore.text = API.Text.GetUIString("UI_BattleArena_04", CurArenaScore);
			}
			//下一阶段
			if (mTxtNextStage != null)
			{
				// At or above the highest grade allowed in the current era, the next tier is gated by
				// era, so the era name is shown instead of a score gap.
				if (CurArenaGrade >= GetMaxGradeStage())
				{
					// Finds the stage row whose MaxRank equals the next grade and names that row's
					// era, i.e. the era in which that grade first becomes reachable.
					string  trendName = API.DataService.Get<WorldTrendDataService>().GetTrendName(  GetStageByLowGrade( (Grade)((int)CurArenaGrade + 1)));
					mTxtNextStage.text = API.Text.GetUIString("UI_BattleArenaEraLimit", trendName);
				}
				else if (nextStage != null)
				{
					// Gap to the next grade's base score, never negative: with BaseScore 1200 and
					// score 1050 it shows 150; with score 1300 it shows 0.
					int subScore = nextStage.BaseScore - CurArenaScore;
					if (subScore < 0)
						subScore = 0;
					mTxtNextStage.text = API.Text.GetUIString("UI_BattleArena_03", subScore);
				}
				else
				{
					// No next stage and still below the era cap, so a fixed message replaces the
					// gap.
					mTxtNextStage.text = API.Text.GetUIString("BattleArenaPanel012");
				}
			}
			//下一阶段icon
			if (mImgNextStage != null)
			{
				if (nextStage != null)
                {
					var nextIconRankName = API.StringHelper.StringBuilder(UI_BATTLEARENA_RANK, (int)nextStage.AGrade - 1);
					mImgNextStage.ChangeSprite(nextIconRankName);
				}
				else
				{
					// With no next stage the icon uses the fixed suffix 5; the name is set on
					// SpriteName as well as passed to ChangeSprite.
					string nextIconRankName = API.StringHelper.StringBuilder(UI_BATTLEARENA_RANK, 5);
					mImgNextStage.SpriteName = nextIconRankName;
					mImgNextStage.ChangeSprite(nextIconRankName);
				}
			}
			//下一阶段文字
			if (mImgNextStageText != null)
			{

				if (nextStage != null)
				{
					var nextIconRankName = API.StringHelper.StringBuilder(UI_BATTLEARENA_RANK, (int)nextStage.AGrade - 1);
					mImgNextStageText.text = API.Text.GetUIString(nextIconRankName);
				}
				else
				{
					string nextIconRankName = API.StringHelper.StringBuilder(UI_BATTLEARENA_RANK, 5);
					mImgNextStageText.text = API.Text.GetUIString(nextIconRankName);
				}
			}

			//每日奖励
			if (mMaxRewardScrollRect != null && curStage != null)
			{
				// Expands the current grade's reward IDs into display items; the list is passed by
				// ref and may be replaced or filled by the call.
				List<string> rewardList = curStage.AllRewardID();
				List<AwardItemData> awards = new List<AwardItemData>();
				AwardItemCellDataModel.GetAwardItemCellData(rewardList, ref awards, true);
			
				// Cleared before the conditional refill, so an empty reward list leaves the scroll
				// empty instead of showing the previous grade's items.
				mMaxRewardScrollRect.ClearCells();
				if (awards != null && awards.Count > 0)
				{
					mMaxRewardScrollRect.SetObjectsToFill(new ArrayList(awards));
					mMaxRewardScrollRect.RefillCells();		
				}
				
			}

			//对战结果
			if (mBattleResultTxt != null)
            {
				// Arguments are victory, failure and draw counts, in that order, for the
				// UI_BattleArena_41 format.
				mBattleResultTxt.text = API.Text.GetUIString("UI_BattleArena_41", API.Role.ArenaTodayVictoryCount, API.Role.ArenaTodayFailureCount, API.Role.ArenaTodayDrawCount);
			}
			if(mBattleResultCountTimeTxt != null)
            {
				// The config value must split on ';' into exactly three parts; parts 1 and 2 are
				// formatted as the window's times, so "a;b;c" shows b and c. Any other count
				// leaves the text unchanged.
				string value = API.Text.GetGameConfigString("ArenaBattleTime");
				string[] values = value.Split(new char[] { ';' });
				if(values != null && values.Length == 3)
                {
					mBattleResultCountTimeTxt.text = API.Text.GetUIString("UI_BattleArena_42", API.UITools.GetTimeContent3(values[1]),API.UITools.GetTimeContent3(values[2]));
				}
            }

			//播放动画
			if (adm != null)
			{
				adm.enabled = true;
				adm.PlayForward();
			}

			// Counterpart of the hide in Open: the panel becomes visible only after all the
			// widgets above are filled.
			if (mFrameRectTrans != null)
			{
				mFrameRectTrans.gameObject.SetActive(true);
			}
		}



		/// <summary>
		/// 获得最大积分段
		/// </summary>
		/// <returns></returns>
		private Grade GetMaxGradeStage()
		{
			// Reads the stage table row for the current era and returns its MaxRank; a missing
			// service, serializer or row falls back to Grade6.
			WorldTrendDataService worldTrendDataService = API.DataService.Get<WorldTrendDataService>();
			DBattleArenaStageSer bAs = API.Serial.GetXmlSerializer<DBattleArenaStageSer>(string.Empty);
			if (bAs != null && worldTrendDataService != null)
			{
				DBattleArenaStageInfo bArenaStageInfo = bAs.GetByEraID((int)worldTrendDataService.CurAgeId);
				if (bArenaStageInfo != null)
				{
					return (Grade)bArenaStageInfo.MaxRank;
				}
			}

			return Grade.Grade6;
		}

		/// <summary>
		/// 根据段位获得对应的时代阶段
		/// </summary>
		/// <returns></returns>
		private int GetStageByLowGrade(Grade grade)
        {
			// Reverse lookup: the first stage row whose MaxRank equals the given grade supplies
			// its EraID; 0 is returned when no row matches or a source is missing.
			WorldTrendDataService worldTrendDataService = API.DataService.Get<WorldTrendDataService>();
			DBattleArenaStageSer bAs = API.Serial.GetXmlSerializer<DBattleArenaStageSer>(string.Empty);
			if (bAs != null && worldTrendDataService != null)
			{
				DBattleArenaStageInfo bArenaStageInfo = bAs.GetByMaxRank((int)grade);
				if (bArenaStageInfo != null)
				{
					return bArenaStageInfo.EraID;
				}
			}

			return 0;
		}

		/// <summary>
		/// 更新下一个阶段的宝箱奖励展示
		/// </summary>
		private bool UpdateNextRewardUI()
        {
			// Returns true only when a next reward ID exists; the caller uses that to decide
			// whether the next-reward group is shown.
			ArenaGrade curStage = BattleArenaDataService.GetBattleArenaStage(CurArenaGrade);
			if(curStage == null 
				|| mNextRewardTipTxt == null
				|| mNextRewardScrollRect == null)
            {
				return false;
			}

			int winCount = 0;
			Grade grade = Grade.None;
			// Given today's victory count, the stage returns the next reward ID and fills the wins
			// required and, when the target is a grade, that grade.
			string rewardId = curStage.GetNextRewardIDByWinCount(API.Role.ArenaTodayVictoryCount, ref winCount, ref grade);

			// A grade target takes priority over a win count; when both are empty the tip text
			// keeps its previous value.
			if(grade != Grade.None)
            {
				mNextRewardTipTxt.text = API.Text.GetUIString("UI_BattleArena_52");
			}
			else if(winCount != 0)
            {
				mNextRewardTipTxt.text = API.Text.GetUIString("UI_BattleArena_51", winCount);
			}

			if (!string.IsNullOrEmpty(rewardId))
            {
				List<string> rewardList = new List<string>();
				rewardList.Add(rewardId);
				List<AwardItemData> awards = new List<AwardItemData>();
				AwardItemCellDataModel.GetAwardItemCellData(rewardList, ref awards, true);

				// The scroll object itself is activated here, but its parent group stays hidden
				// unless the caller enables it.
				mNextRewardScrollRect.ClearCells();
				if (awards != null && awards.Count > 0)
				{
					mNextRewardScrollRect.SetObjectsToFill(new ArrayList(awards));
					mNextRewardScrollRect.RefillCells();
					mNextRewardScrollRect.gameObject.SetActive(true);
				}
			}
			return !string.IsNullOrEmpty(rewardId);
		}

		// 刷新UI状态
		public void UpdateUIState()
		{
			// All these widgets are required; if any is missing the method returns and leaves the
			// current visibility as it is.
			if (ArenaSignText != null
				&& ArenaTime != null
				&& mSignUpBtn != null
				&& mBeginBattleBtn != null
				&& mGetRewardBtn != null
				&& mNextRewardScrollRect != null
				&& mMaxRewardScrollRect != null
				&& mAfterBattleObj != null
				&& mBattleResultCountTimeTxt != null
				&& mBattleResultTxt != null
				&& mBattleNextRoundTipTxt != null)
			{
				// Baseline: every state-dependent element is hidden and the after-battle container
				// is shown; the switch below turns on only what each state needs.
				ArenaSignText.gameObject.SetActive(false);
				ArenaTime.gameObject.SetActive(false);
				mSignUpBtn.gameObject.SetActive(false);
				mBeginBattleBtn.gameObject.SetActive(false);
				mGetRewardBtn.gameObject.SetActive(false);
				mNextRewardScrollRect.transform.parent.gameObject.SetActive(false);
				mMaxRewardScrollRect.transform.parent.gameObject.SetActive(false);
				mBattleResultCountTimeTxt.gameObject.SetActive(false);
				mBattleResultTxt.gameObject.SetActive(false);
				mBattleNextRoundTipTxt.gameObject.SetActive(false);
				mAfterBattleObj.gameObject.SetActive(true);

			}
			else
			{
				return;
			}
			// Outer switch on the time phase from the service or the time-state event, inner
			// switch on today's battle state.
			switch(mBattleTimeState)
            {
                case BattleTimeState.State1:
                case BattleTimeState.State2:
					{
						bool isShowNextReward = false;
						// Computed before the inner switch, so the tip text and scroll contents
						// are updated even in states that keep the group hidden.
						isShowNextReward = UpdateNextRewardUI();
						
						switch (mTodayBattleState)
						{
							case BattleState.None:
							// Not signed up yet: the sign-up button is enabled and the daily
							// reward list is shown in place of the next reward.
							case BattleState.State1:
								{
									mSignUpBtn.gameObject.SetActive(true);
									mSignUpBtn.interactable = true;
									mSignUpBtnTxt.text = API.Text.GetUIString("BattleArenaPanel004");
									mNextRewardScrollRect.transform.parent.gameObject.SetActive(false);
									mBeginBattleBtn.gameObject.SetActive(false);
									mMaxRewardScrollRect.transform.parent.gameObject.SetActive(true);
									break;		
								}
							case BattleState.State2:
								{
									// Signed up: the start-battle button and today's results are
									// shown, plus the next reward only if one exists.
									mBeginBattleBtn.gameObject.SetActive(true);
									mBeginBattleBtn.interactable = true;
									mBattleResultTxt.gameObject.SetActive(true);
									mNextRewardScrollRect.transform.parent.gameObject.SetActive(isShowNextReward);
									break;
								}
							case BattleState.State3:
								{
									mSignUpBtn.gameObject.SetActive(true);
									// Shown but not clickable, with the BattleScene_Over label.
									mSignUpBtn.interactable = false;
									mSignUpBtnTxt.text = API.Text.GetUIString("BattleScene_Over");
									mBattleResultTxt.gameObject.SetActive(true);
									mBattleNextRoundTipTxt.gameObject.SetActive(true);
									mNextRewardScrollRect.transform.parent.gameObject.SetActive(isShowNextReward);
									break;
								}
							default:
								break;
						}
						break;
					}
                case BattleTimeState.State3:
					{
						// In this phase sign-up is shown disabled with the BattleArenaPanel005
						// label and the battle window text is always visible.
						mSignUpBtn.gameObject.SetActive(true);
						mSignUpBtn.interactable = false;
						mSignUpBtnTxt.text = API.Text.GetUIString("BattleArenaPanel005");
						mBattleResultCountTimeTxt.gameObject.SetActive(true);
						switch(mTodayBattleState)
                        {
							case BattleState.None:
							case BattleState.State1:
								{							
									mBattleNextRoundTipTxt.gameObject.SetActive(true);
									break;
								}
							case BattleState.State2:
							case BattleState.State3:
								{
									// Today's results are added to the countdown and tip texts
									// when the player had signed up or finished.
									mBattleResultCountTimeTxt.gameObject.SetActive(true);
									mBattleResultTxt.gameObject.SetActive(true);
									mBattleNextRoundTipTxt.gameObject.SetActive(true);
									break;
								}
							default:
                                break;                        
                        }
						break;
					}
					
                case BattleTimeState.State4:
					{
						// Nothing is enabled here, so the panel keeps the baseline from the reset
						// above.
						break;
					}
                default:
                    break;
			}
		}

		/// <summary>
		/// 根据时间状态来更新界面
		/// </summary>
		private void UpdateBattleArenaPanelState()
		{
			// All status and time event handlers go through here, so they update visibility
			// without the full grade and reward refresh.
			UpdateUIState();
		}

		/// <summary>
		/// 根据竞技场排行数据来更新UI界面
		/// </summary>
		/// <param name="varStore"></param>
		public void FreshUIDataByArenaRankData( VarStore varStore )
		{
			if (varStore != null)
			{
				// The first stored object must be ArenaRankData; any other type makes
				// mArenaRankData null, and grade and score fall back to role properties.
				mArenaRankData = varStore.GetObject(0) as ArenaRankData;
				if (mArenaRankData != null)
				{
					ArenaGrade curStage = BattleArenaDataService.GetBattleArenaStage(mArenaRankData.ArenaGrade);
					ArenaGrade nextStage = BattleArenaDataService.GetBattleArenaStage((Grade)((int)mArenaRankData.ArenaGrade + 1));

					if (mBattleResultCountTimeTxt != null)
					{
						string value = API.Text.GetGameConfigString("ArenaBattleTime");
						string[] values = value.Split(new char[] { ';' });
						if (values != null && values.Length == 3)
						{
							mBattleResultCountTimeTxt.text = API.Text.GetUIString("UI_BattleArena_42", API.UITools.GetTimeContent3(values[1]), API.UITools.GetTimeContent3(values[2]));
						}
					}
					///////////////////////////////////////// 计算当前排行///////////////////////////////////////////////////////
					if (mArenaRankData.PlayerData != null)
					{
						// The rank is the zero-based index of the first entry whose name equals
						// the role name; if none matches, mMyRanking keeps its previous value,
						// initially -1.
						for (int i = 0; i < mArenaRankData.PlayerData.Count; i++)
						{
							if (mArenaRankData.PlayerData[i].PlayerName == API.Role.Name)
							{
								mMyRanking = i;
								break;
							}
						}
					}
				}
			}

			// Runs even when varStore or its rank data is null, so the panel is always refreshed
			// from whatever data is present.
			FreshUIByRoleProperty();
		}

		/// <summary>
		/// 排行更新注册回调函数
		/// </summary>
		/// <param name="bEvent"></param>
		public void OnArenaRankDataBackEventHandler(ObjectEvent bEvent)
		{
			if (bEvent != null && bEvent.data != null)
			{
				ArenaRankData temp = bEvent.data.GetObject(0) as ArenaRankData;
				if (temp != null)
				{
					// Only the player's own ranking mode is handled; rank data in other modes is
					// ignored by this panel.
					if (temp.Mode == ARENA_RANK_MODE.PLAY_ARENA_RANK_MODE_SELF)
					{
						mTodayBattleState = temp.TodayBattleState;
						mReceived = temp.Breceived;
						mRewardID = temp.RewardID;

						FreshUIDataByArenaRankData(bEvent.data);
					}
				}
			}
		}

		/// <summary>
		/// 领取奖励刷新ui
		/// </summary>
		/// <param name="bEvent"></param>
		private void ArenaBattleGetRewardBack(ObjectEvent bEvent)
		{
			if (bEvent != null && bEvent.data != null)
			{
				// Only a response with error code 0 shows the award panel; any other code does
				// nothing.
				NetData netData = bEvent.data.GetObject(0) as NetData;
				if (netData != null
					&& netData.Error_Code == 0)
				{
					mReceived = false;

					List<string> result = new List<string>();
					result.Add(mRewardID.ToString());
					// The award panel receives the reward ID stored from the last self-mode rank
					// data, as a one-element string list.
					API.CommonUI.ShowAwardPanel(result);
				}
			}
		}

		/// <summary>
		/// 今天的状态
		/// </summary>
		/// <param name="bEvent"></param>
		private void ArenaBattleTodayStatus(ObjectEvent bEvent)
		{
			if (bEvent != null && bEvent.data != null)
			{
				BattleArenaStatus temp = bEvent.data.GetObject(0) as BattleArenaStatus;
				if (temp != null)
				{
					// Only the visibility is updated; grade, score and reward texts wait for the
					// next full refresh.
					mTodayBattleState = temp.State;
					UpdateBattleArenaPanelState();
				}
			}
		}

		/// <summary>
		/// 明天的状态
		/// </summary>
		/// <param name="bEvent"></param>
		private void ArenaBattleTommorrowStatus(ObjectEvent bEvent)
		{
			if (bEvent != null && bEvent.data != null)
			{
				// The payload is only checked for its type and is not stored; a valid event just
				// reruns the visibility update.
				BattleArenaStatus temp = bEvent.data.GetObject(0) as BattleArenaStatus;
				if (temp != null)
				{
					UpdateBattleArenaPanelState();
				}
			}
		}

		/// <summary>
		/// 当前状态
		/// </summary>
		/// <param name="bEvent"></param>
		private void ArenaBattleTimeState(ObjectEvent bEvent)
		{
			if (bEvent != null && bEvent.data != null)
			{
				BattleArenaTime temp = bEvent.data.GetObject(0) as BattleArenaTime;
				if (temp != null)
				{
					// The phase and both countdowns replace the values last read from the data
					// service.
					mBattleTimeState = temp.TimeState;
					mLeftStateTime = temp.LeftStateTime;
					mTommorwStateLeftTime = temp.TommorwStateLeftTime;
					UpdateBattleArenaPanelState();
				}
			}
		}

		private void OnRecommendBtnClick()
        {
			// Arguments are read by position: the first string is passed as a raw key and the
			// second is already resolved through GetUIString, followed by an int and null delegate
			// and object slots.
			VarStore vs = VarStore.CreateVarStore();
			//描述
			vs.AddString("BattleArenaPanel016");
			vs.AddString((API.Text.GetUIString("BattleArenaPanel017")));
			vs.AddInt(0);
			vs.AddDelegate(null);
			vs.AddObject(null);
			vs.AddDelegate(null);
			vs.AddObject(null);
			API.UIService.Open<CommonTpsPanelService>(vs);
		}

		private void OnCreditShopBtnClick()
		{
			VarStore vs = VarStore.CreateVarStore();
			// The shop opens through the generic dialog panel with a fixed numeric ID and the
			// athletics shop title key.
			vs.AddObject(new CDialogDataFromOuter(20001, "UI_ShopAthletics_Title", null, null));
			API.UIService.Open<CDialogPanelService>(vs);
		}

		private void OnDescBtnOnClick()
        {
			// Grades below Grade1, such as None for an unranked player, are raised to Grade1
			// before opening the stage panel.
			Grade _curGrade = CurArenaGrade;
			if (_curGrade < Grade.Grade1) _curGrade = Grade.Grade1;

			VarStore _vs = VarStore.CreateVarStore();
			_vs.AddInt((int)_curGrade);
			API.UIService.Open<BattleArenaStagePanelService>(_vs);
		}

		private void OnReportBtnClick()
        {
			// Takes no arguments; the report panel loads its own data.
			API.UIService.Open<ArenaBattleReportPanelService>();
		}


		//打开排行榜
		private void MyRankOnClick()
		{
		}

		/// <summary>
		/// Only sends the request; the result arrives through ArenaBattleGetRewardBack.
		/// </summary>
		private void OnGetRewardBtnClick()
		{
			if (mBattleArenaDataService != null)
			{
				mBattleArenaDataService.RequestBattleArenaGetReward();
			}
		}

		/// <summary>
		/// 点击报名按钮
		/// </summary>
		private void SignUpBtnClick()
		{
			// Sign-up happens in its own panel; this view updates when the role status bindings or
			// the today-status event fire.
			API.UIService.Open<BattleArenaSignUpPanelService>();
		}

		/// <summary>
		/// 点击进入战场按钮
		/// </summary>
		private void BeginBattleClick()
		{
			// Opens the start panel and does no state check here; the button is shown only in the
			// signed-up state.
			API.UIService.Open<BattleArenaStartPanelService>();
		}


		/// <summary>
		/// Passes the bubbled event on unchanged through the base class's DispatchEvent.
		/// </summary>
		private void ItemHeadClick(BubbleEventBase bEvent)
		{
			DispatchEvent(bEvent);
		}
		
	}
}
