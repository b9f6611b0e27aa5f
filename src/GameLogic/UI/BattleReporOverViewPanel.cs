/*
 * Shows the detail view of one battle report: OnShow hands a VarStore holding a FightTurnSceneData
 * and a BattleReportUnit to UpdatePanel, which asks BattleReportDataService for the report's
 * detail record and parses it. DecodeActionToReport turns the detail's action string into a
 * BattleReport with a left and a right ArmyFrame, and ResolveJson turns its result JSON into
 * per-team TeamResult lists. ShowAllReportInfo then pushes both into the two ArmyFrameUI widgets,
 * the result image, a generated list of text labels and the amount bars. OnStart must run first,
 * because it binds the widgets and subscribes to the collect-state and detail-arrival events that
 * later re-run parsing; OnDestroy unsubscribes and releases them. DisShowInfo decides which of the
 * share, review, switch and collect buttons are visible for the current report and its source.
 */
using Civilization.Lanuch.SystemText;
using System;
using System.Collections.Generic;
using UnityEngine;
using Civilization.Core.Interface;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Delegate;
using UnityEngine.EventSystems;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Scene.World;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Chat;


namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Panel controller built on IPanel; the base constructor receives the panel name and a flag,
    /// and OnStart, OnShow, OnHide and OnDestroy are the lifecycle hooks it overrides.
    /// </summary>
    public class BattleReporOverViewPanel : IPanel
    {
        /// <summary>
        /// The panel's events as its service listens for them: the battle replay asked for.
        /// </summary>
        public enum PanelEventId
        {
            /// <summary>
            /// Reuses the numeric value of BubbleType.ShowFightTurn, which is the same id
            /// OnClickReview puts into the BubbleEvent it dispatches to request a replay.
            /// </summary>
            ClickMovie = (int)BubbleType.ShowFightTurn,
        }

        #region UI参数定义
        /// <summary>
        /// Made visible in OnStart and hidden again by ShowAllReportInfo once a report has been
        /// parsed and drawn.
        /// </summary>
        private GameObject mLoadingObj;

        /// <summary>
        /// The scroll area starts fully transparent: OnStart sets this group's alpha to 0 and
        /// disables the tween, and ShowAllReportInfo later plays the tween forward to fade the
        /// content in.
        /// </summary>
        private CanvasGroup mScrollCanvasGroup;
        private TweenAlpha mScrollTweenAlpha;
        private LoopVerticalScrollRect mScroll;
        /// <summary>
        /// Anchored position of the scroll content as captured in OnStart; OnDestroy writes it back
        /// so the content is not left scrolled.
        /// </summary>
        private Vector2 mScrollPos;
        /// <summary>
        /// Bound in OnStart and cleared in OnDestroy; the description lines are built as separate
        /// labels under mTextParent instead.
        /// </summary>
        private CText mText;
        private RawImage mResult;
        private GameObject mTextParent;
        /// <summary>
        /// Statistics container that IsShowDetail shows in place of mTextParent when the detail
        /// text view is off.
        /// </summary>
        private GameObject mStatics;

        private Button mBtnPosition;
        /// <summary>
        /// Label that ShowLocation fills through ReportCell.ShowFightArea with the place where the
        /// battle happened.
        /// </summary>
        private CText mlbLocation;

        private Button mBattleShare;
        private Button mbtnClose;
        private RawImage mMask;

        private Button mBtnReview;
        private Button mBtnSwitch;
        private CText mTextSwitch;

        private GameObject mLeftArmyObj;
        private GameObject mRightArmyObj;

        private Button mbtnCollect;
        private CText mlbCollect;
        #endregion

        /// <summary>
        /// Collects the labels created by CreateText in ShowReportTextInfo; OnDestroy clears it and
        /// sets it to null.
        /// </summary>
        private List<CText> mContentImgTextList = new List<CText> { };
        /// <summary>
        /// Role indexes 0 to 4 belong to one side and 5 to 9 to the other, both in the action
        /// records and in the result JSON. The code uses this value, and the literal 5 in several
        /// places, to fold an index into the 0-4 range for the left frame and the 5-9 range for the
        /// right frame.
        /// </summary>
        private const int MAXHEROS = 5;
        /// <summary>
        /// Rebuilt from scratch on each DecodeActionToReport call. Its left army is the side
        /// IsLeftInfo selects for the viewer, and most report-wide extras such as drops, experience
        /// and terrain losses are stored on that left army.
        /// </summary>
        private BattleReport mBattleReport;
        private ArmyFrameUI mLeftArmyUI;
        private ArmyFrameUI mRightArmyUI;

        /// <summary>
        /// Scene context from store slot 0; supplies mReportFrom and decides how
        /// OnClickBtnCloseHandler closes the panel.
        /// </summary>
        private FightTurnSceneData mFightTurnSceneData;
        /// <summary>
        /// Detail record returned by BattleReportDataService.GetDetailInfo. While it is null,
        /// DisShowInfo hides share, review and switch, and the share and review handlers read its
        /// strings.
        /// </summary>
        private BattleReportDetail mReportDetailData;
        /// <summary>
        /// The report currently shown. UpdatePanel sets it, and OnParseDetailInfo may replace it
        /// with the unit attached to the detail record. Almost every display method reads its
        /// subtype, result and names, so they all expect it to be non-null.
        /// </summary>
        private BattleReportUnit mSelectUnitdata;
        /// <summary>
        /// Uid of the shown report, or an empty string when no report has been selected yet.
        /// </summary>
        public string SelectUid
        {
            get
            {
                if (mSelectUnitdata != null)
                {
                    return mSelectUnitdata.mstrBrrColUid;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Static, so the coordinates chosen in OnClickPosition are still available when
        /// OnEffectPlayCompleteReverse fires after the scene switch.
        /// </summary>
        private static int mSelectCoordX;
        private static int mSelectCoordY;

        private HeroSerializer mHser;
        /// <summary>
        /// Copied from FightTurnSceneData in UpdatePanel; OnClickReview passes it on as the report
        /// source, and the World_Chat value hides the collect button in DisShowInfo.
        /// </summary>
        private ReportFrom mReportFrom;//战报信息来源

        /// <summary>
        /// Team results for the left and right frames, built by ResolveJson. Left armyPos values
        /// are folded to 0-4 and right ones to 5-9. A list stays null when the JSON has no team
        /// data and the report is not a NoFight report, so the readers check for null.
        /// </summary>
        private List<TeamResult> mLeftCampList;
        private List<TeamResult> mRightCampList;

        /// <summary>
        /// Starts false; OnParseDetailInfo sets it to true once a detail record has been drawn.
        /// </summary>
        private bool mDetailOnShow = false;
        /// <summary>
        /// The setter stores the flag and applies it with IsShowDetail, but only once the switch
        /// label and both content containers are bound. Before OnStart has run, it only records the
        /// value.
        /// </summary>
        private bool DetailOnShow
        {
            get { return mDetailOnShow; }
            set
            {
                mDetailOnShow = value;
                if (null == mTextSwitch || null == mStatics || null == mTextParent)
                {
                    return;
                }
                IsShowDetail(mDetailOnShow);
            }
        }
        /// <summary>
        /// Switches between the two views: true shows the generated text lines and hides the
        /// statistics and the per-hero result texts in both frames, false does the reverse. The
        /// switch button is then relabelled with the name of the view it would change to.
        /// </summary>
        private void IsShowDetail(bool isShow)
        {
            mStatics.SetActive(!isShow);
            mTextParent.SetActive(isShow);
            mLeftArmyUI.ActiveAllResultText(!isShow);
            mRightArmyUI.ActiveAllResultText(!isShow);
            ShowSwitchText(isShow);
        }
        private void ShowSwitchText(bool isShow)
        {
            // In the text view the button offers the statistics view, and in the statistics view
            // it offers the detail view.
            if (isShow)
            {
                mTextSwitch.text = API.Text.GetUIString("UIBattleReport_Statistic");
            }
            else
            {
                mTextSwitch.text = API.Text.GetUIString("UIBattleReport_Detail");
            }
        }


        /// <summary>
        /// Passes the panel's name to the IPanel base; the constructor does no other work, and the
        /// widgets are bound later in OnStart.
        /// </summary>
        public BattleReporOverViewPanel() : base("BattleReportOverView", true)
        {
            
        }

        /// <summary>
        /// Binds the prefab's children by path, hooks the button handlers, hides the scroll content
        /// and shows the loading object until a report is drawn. It also creates the two
        /// ArmyFrameUI wrappers and subscribes to the collect and detail events.
        /// </summary>
        public override void OnStart()
        {
            mMask = GetChild<RawImage>("Mask");
            if (mMask != null)
            {
                // Fills the full-screen mask with the background texture named in ViewData, under
                // the background resource path.
                API.UITools.SetRawImage(mMask, Civilization.GameLogic.Define.ResourceDefine.BackgroundPath, ViewData.Background_Path, "default", false);
            }
            mbtnClose = GetChild<Button>("UIFrame/btnClose");
            mbtnClose.onClick.AddListener(OnClickBtnCloseHandler);

            mText = GetChild<CText>("ScrollRect/Content/Text");
            mTextParent = GetChild("ScrollRect/Content/TextParent");
            mStatics = GetChild("ScrollRect/Content/Statics");
            // Fetched as CRawImage but kept in a RawImage field; ShowReportResult swaps its
            // texture according to the fight result.
            mResult = GetChild<CRawImage>("ScrollRect/Content/Result");

            mBtnPosition = GetChild<Button>("BtnGroup/BtnPosition");
            mBtnPosition.onClick.AddListener(OnClickPosition);
            mlbLocation = GetChild<CText>("BtnGroup/BtnPosition/location");

            mBtnReview = GetChild<Button>("BtnGroup/BtnReview");
            mBtnReview.onClick.AddListener(OnClickReview);

            mBtnSwitch = GetChild<Button>("BtnGroup/BtnSwitch");
            mBtnSwitch.onClick.AddListener(OnClickSwitch);

            mTextSwitch = GetChild<CText>("BtnGroup/BtnSwitch/Text");

            mbtnCollect = GetChild<Button>("BtnGroup/BtnColloct");
            mbtnCollect.onClick.AddListener(ClickCollect);
            mlbCollect = GetChild<CText>("BtnGroup/BtnColloct/Text");

            mBattleShare = this.GetChild<Button>("BtnGroup/BattleShare");
            mBattleShare.onClick.AddListener(OnShareBattleHandler);

            mLeftArmyObj = GetChild("ScrollRect/Content/LeftArmy");
            // Each ArmyFrameUI wraps one side's frame object. When the child path is missing, the
            // wrapper stays null, and the display methods check for that before using it.
            if (mLeftArmyObj != null)
            {
                mLeftArmyUI = new ArmyFrameUI(mLeftArmyObj);
            }

            mRightArmyObj = GetChild("ScrollRect/Content/RightArmy");
            if (mRightArmyObj != null)
            {
                mRightArmyUI = new ArmyFrameUI(mRightArmyObj);
            }

            mScroll = GetChild<LoopVerticalScrollRect>("ScrollRect");
            if (mScroll != null)
            {
                // Remembered so OnDestroy can put the content back where it started.
                mScrollPos = mScroll.content.anchoredPosition;
            }

            mScrollTweenAlpha = GetChild<TweenAlpha>("ScrollRect");
            if (mScrollTweenAlpha != null)
            {
                // Disabled so the fade does not start by itself; ShowAllReportInfo plays it
                // forward once the content is ready.
                mScrollTweenAlpha.enabled = false;
            }
            mScrollCanvasGroup = GetChild<CanvasGroup>("ScrollRect");
            if (mScrollCanvasGroup != null)
            {
                mScrollCanvasGroup.alpha = 0f;
            }

            mLoadingObj = GetChild("Loading");
            if (mLoadingObj != null)
            {
                // Stays visible until ShowAllReportInfo runs, so it remains on screen while the
                // detail record has not arrived yet.
                mLoadingObj.SetActive(true);
            }

            // The hero serializer is read later for hero names and suits. If it cannot be
            // obtained, OnStart returns here, before subscribing to the two events below, so
            // collect and detail updates are not received.
            mHser = API.Serial.GetSerializer<HeroSerializer>();
            if (mHser == null)
            {
                Civilization.Launch.Helpers.LogHelper.LogWarning("OnStart()  HeroSerializer()  cannot GetSerializer");
                return;
            }

            // Judging by the handlers, message 5 carries a BattleReportUnit whose collect flag
            // changed, and message 8 carries a BattleReportDetail that has become available;
            // OnDestroy removes both subscriptions.
            API.Event.Add(EventDefine.Reserved_Message_Define_5, OnBattleCollectChange);
            API.Event.Add(EventDefine.Reserved_Message_Define_8, OnBattleDetailChange);
        }
        /// <summary>
        /// Draws the report from the store first. If the guide service reports an active guide, the
        /// panel then closes itself at once through the normal close path.
        /// </summary>
        public override void OnShow(VarStore store)
        {
            base.OnShow(store);
            UpdatePanel(store);

            GuideDataService gs = API.DataService.Get<GuideDataService>();
            if (gs != null && gs.HasGuide())
            {
                OnClickBtnCloseHandler();
            }
        }
        /// <summary>
        /// Expects slot 0 to hold the FightTurnSceneData and slot 1 the BattleReportUnit. An empty
        /// or null store is ignored. A missing unit only refreshes button visibility for whatever
        /// report is already shown.
        /// </summary>
        public void UpdatePanel(VarStore store)
        {
            if (store == null || store.GetCount() < 1)
            {
                return;
            }
            FightTurnSceneData fData = store.GetObject(0) as FightTurnSceneData;
            BattleReportUnit bData = store.GetObject(1) as BattleReportUnit;
            if (bData == null)
            {
                DisShowInfo();
                return;
            }
            // Once a report is selected, a store carrying a different uid is not shown. For
            // example, with report A on screen, a store for report B only reruns DisShowInfo, and
            // A stays selected.
            if (mSelectUnitdata != null && mSelectUnitdata.mstrBrrColUid != bData.mstrBrrColUid)
            {
                DisShowInfo();
                return;
            }
            mSelectUnitdata = bData;
            mFightTurnSceneData = fData;
            if (mFightTurnSceneData != null)
            {
                mReportFrom = mFightTurnSceneData.mReportFrom;
            }
            if (mSelectUnitdata != null)
            {
                // A unit that arrives without its data, as DataIsEmpty reports, is swapped for the
                // cached copy the running data service holds under the same uid. If the service
                // has no copy, the original unit is kept.
                if (mSelectUnitdata.DataIsEmpty() && API.DataService.StateRunning<BattleReportDataService>())
                {
                    BattleReportDataService ds = API.DataService.Get<BattleReportDataService>();
                    BattleReportUnit _Data = ds.GetBattleReportUnitByUID(mSelectUnitdata.mstrBrrColUid);
                    if (_Data != null)
                    {
                        mSelectUnitdata = _Data;
                    }
                }
                // Parsing may set DetailOnShow to true when a detail record exists. Reapplying the
                // flag afterwards keeps the visible view in step with it, even when the setter
                // skipped the widgets.
                OnParseDetailInfo(mSelectUnitdata);
                IsShowDetail(DetailOnShow);
            }
            // Runs whether or not parsing succeeded, so the buttons reflect whether a detail
            // record is present.
            DisShowInfo();
        }
        /// <summary>
        /// Re-parses when the detail for the selected report arrives, which covers the case where
        /// GetDetailInfo returned null during UpdatePanel. Details for other uids are ignored.
        /// </summary>
        private void OnBattleDetailChange(ObjectEvent oEvent)
        {
            if (oEvent != null&& oEvent.data != null && oEvent.data.GetCount() > 0)
            {
                BattleReportDetail detailData = oEvent.data.GetObject(0) as BattleReportDetail;
                if (detailData != null && mSelectUnitdata != null && detailData.mstrBrrColUid == mSelectUnitdata.mstrBrrColUid)
                {
                    OnParseDetailInfo(mSelectUnitdata);
                }
            }
        }

        /// <summary>
        /// Applies the collect flag from the event's unit (1 means collected) to the selected
        /// report and updates the collect button's label.
        /// </summary>
        private void OnBattleCollectChange(ObjectEvent oEvent)
        {
            if (oEvent != null && oEvent.data != null && oEvent.data.GetCount() > 0)
            {
                BattleReportUnit unitData = oEvent.data.GetObject(0) as BattleReportUnit;
                if (unitData != null)
                {
                    OnShowCollectState(unitData.mBrrColIsCollect == 1);
                }
            }
        }

        /// <summary>
        /// Shows the collect state and the location straight away, then fetches the detail record.
        /// With no record it stops there, leaving the loading object visible until the detail event
        /// arrives. The action string must be decoded before ResolveJson runs, because
        /// ResolveJson's NoFight branch builds team lists from mBattleReport. ShowAllReportInfo
        /// needs both results.
        /// </summary>
        void OnParseDetailInfo(BattleReportUnit battleReportUnit)
        {
            BattleReportDataService ds = API.DataService.Get<BattleReportDataService>();
            if (battleReportUnit == null || ds == null)
            {
                return;
            }
            OnShowCollectState(battleReportUnit.mBrrColIsCollect == 1);
            ShowLocation();
            mReportDetailData = ds.GetDetailInfo(battleReportUnit);
            if (mReportDetailData == null)
            {
                return;
            }
            if (mReportDetailData.BattleUnitdata != null)
            {
                // The detail's own unit replaces the selection, so the subtype, result and names
                // read below come from the detail record.
                mSelectUnitdata = mReportDetailData.BattleUnitdata;
            }
            DecodeActionToReport(mReportDetailData.mStrActionInfo);
            ResolveJson(mReportDetailData.result_info);
            ShowAllReportInfo();
            DisShowInfo();
            // Through the setter, this switches to the text view once everything has been drawn.
            DetailOnShow = true;
        }
        /// <summary>
        /// Writes the flag back onto the selected unit as 1 or 0 and relabels the collect button.
        /// It reads mSelectUnitdata without a null check, so a report must already be selected.
        /// </summary>
        void OnShowCollectState(bool collect)
        {
            mSelectUnitdata.mBrrColIsCollect = collect ? 1 : 0;
            ShowCollectText(mSelectUnitdata.mBrrColIsCollect == 1);
        }
        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Releases in roughly the reverse order of OnStart: event subscriptions, button listeners,
        /// the army frame wrappers, the generated labels and the cached lists. It also restores the
        /// scroll content's starting position.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            API.Event.Remove(EventDefine.Reserved_Message_Define_8, OnBattleDetailChange);
            API.Event.Remove(EventDefine.Reserved_Message_Define_5, OnBattleCollectChange);
            if (mbtnClose != null)
            {
                mbtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mbtnClose = null;
            }
            if (mBtnPosition != null)
            {
                mBtnPosition.onClick.RemoveListener(OnClickPosition);
                mBtnPosition = null;
            }
            if (mBattleShare != null)
            {
                mBattleShare.onClick.RemoveListener(OnShareBattleHandler);
                mBattleShare = null;
            }
            if (mBtnReview != null)
            {
                mBtnReview.onClick.RemoveListener(OnClickReview);
                mBtnReview = null;
            }
            if (mBtnSwitch != null)
            {
                mBtnSwitch.onClick.RemoveListener(OnClickSwitch);
                mBtnSwitch = null;
            }
            if (mbtnCollect != null)
            {
                mbtnCollect.onClick.RemoveListener(ClickCollect);
                mbtnCollect = null;
            }
            if (mLeftArmyUI != null)
            {
                mLeftArmyUI.Dispose();
                mLeftArmyUI = null;
            }
            if (mRightArmyUI != null)
            {
                mRightArmyUI.Dispose();
                mRightArmyUI = null;
            }
            if (mTextParent != null)
            {
                for (int i = 0; i < mTextParent.transform.childCount; ++i)
                {
                    Transform go = mTextParent.transform.GetChild(i);
                    // Destruction of the generated labels only happens while the application is
                    // playing.
                    if (null != go && Application.isPlaying)
                    {
                        Helper.Asset.Destroy(go.gameObject);
                    }
                }
                mTextParent = null;
            }

            mText = null;
            if (mScroll != null)
            {
                mScroll.content.anchoredPosition = mScrollPos;
            }
            if (mLeftCampList != null)
            {
                mLeftCampList.Clear();
                mLeftCampList = null;
            }
            if (mRightCampList != null)
            {
                mRightCampList.Clear();
                mRightCampList = null;
            }
            if (mContentImgTextList != null)
            {
                mContentImgTextList.Clear();
                mContentImgTextList = null;
            }
        }

        /// <summary>
        /// Decides which side an action-record role index belongs to. For subtype 0, indexes below
        /// 5 are left; for subtype 1, indexes 5 and above are left; for any other subtype, nothing
        /// is left. For example, with subtype 1, index 7 is left and index 2 is right.
        /// </summary>
        private bool IsLeftInfo(int roleIndex)
        {
            bool isLeft = false;
            if (mSelectUnitdata.mBrrColSubType == 0)
            {
                if (roleIndex < MAXHEROS)
                {
                    isLeft = true;
                }
            }
            else if (mSelectUnitdata.mBrrColSubType == 1 && roleIndex >= MAXHEROS)
            {
                isLeft = true;
            }
            return isLeft;
        }
        /// <summary>
        /// Reads the reward fields that follow the action id; each field has the form
        /// "p:key:count". Only three-part fields are kept, with key and parsed count taken from
        /// parts 1 and 2, so "a:b:3" stores dropDic["b"] = 3. Dictionary.Add throws if the same key
        /// appears twice in one record. The dictionary is cleared first, so a later reward record
        /// replaces an earlier one.
        /// </summary>
        private void GetDropData(string[] subaction, ref ArmyFrame leftarmy)
        {
            if (leftarmy.dropDic != null)
            {
                leftarmy.dropDic.Clear();
            }
            else
            {
                leftarmy.dropDic = new Dictionary<string, int>();
            }
            for (int i = 1; i < subaction.Length; i++)
            {
                String[] rewardString = subaction[i].Split(':');
                if (rewardString.Length == 3)
                {
                    leftarmy.dropDic.Add(rewardString[1], API.Tools.IntParse(rewardString[2]));
                }
            }   
        }
        /// <summary>
        /// Field layout after the action id: role index, hero id, rank, red rank, level, maximum
        /// team size, soldier type and station. Records with fewer than 9 fields are skipped, and
        /// int.Parse throws on any non-numeric value. Heroes start at full strength, and each one's
        /// maximum is added to its army's TeamMax. If the formation serializer is null, the hero is
        /// dropped.
        /// </summary>
        private void GetFightInitData(string[] subaction, DFormationSer fser, ref ArmyFrame leftarmy, ref ArmyFrame rightarmy)
        {
            if (subaction.Length < 9)
            {
                return;
            }
            HeroFrame hr = new HeroFrame();
            int roleindex= int.Parse(subaction[1]);
            hr.HeroId = subaction[2];
            hr.RankLevel = int.Parse(subaction[3]);
            hr.redRankLevel = int.Parse(subaction[4]);
            hr.Level = int.Parse(subaction[5]);
            hr.TeamNumMax = int.Parse(subaction[6]);
            hr.mSoldierType = int.Parse(subaction[7]);
            hr.TeamNumCurrent = hr.TeamNumMax;
            int station = int.Parse(subaction[8]);
            // The index is folded into the frame's range. For example, with subtype 0, index 7 is
            // a right hero and stays 7, while with subtype 1 the same index is a left hero and
            // becomes 2.
            if (IsLeftInfo(roleindex))
            {
                if (fser != null)
                {
                    if (roleindex >= 5)
                    {
                        roleindex = roleindex - 5;
                    }
                    hr.mIndex = roleindex;
                    hr.position = station;
                    // The station label key is "Report_" followed by the station name that the
                    // formation config returns for the attacker's formation at this position.
                    hr.stationName = API.StringHelper.StringBuilder("Report_", fser.GetFormationStationName(mSelectUnitdata.mBrrColRoleFormation, hr.position));
                    leftarmy.heroList.Add(hr);
                    leftarmy.TeamMax += hr.TeamNumMax;

                    // Written again for each left hero, so after any left init record, the left
                    // army's player name is the report's role name rather than the default set in
                    // DecodeActionToReport.
                    leftarmy.formationId = mSelectUnitdata.mBrrColRoleFormation;
                    leftarmy.allianceName = mSelectUnitdata.mstrBrrColRoleGuildName;
                    leftarmy.playerName = mSelectUnitdata.mstrBrrColRoleName;
                }
            }
            else
            {
                if (fser != null)
                {
                    if (roleindex < 5)
                    {
                        roleindex = roleindex + 5;
                    }
                    hr.mIndex = roleindex;
                    hr.position = station;
                    hr.stationName = API.StringHelper.StringBuilder("Report_", fser.GetFormationStationName(mSelectUnitdata.mBrrColEnemyFormation, hr.position));
                    rightarmy.heroList.Add(hr);
                    rightarmy.TeamMax += hr.TeamNumMax;

                    rightarmy.formationId = mSelectUnitdata.mBrrColEnemyFormation;
                    rightarmy.allianceName = mSelectUnitdata.mstrBrrColEnemyGuildName;
                    rightarmy.playerName = mSelectUnitdata.mstrBrrColEnemyName;
                }
            }
        }
        /// <summary>
        /// Fields after the action id: raw role index, experience and new level. Repeated records
        /// for one index add their experience but keep the level from the first record. For
        /// example, (3,100,5) followed by (3,50,6) gives Exp 150 and NewLevel 5. The index is
        /// mapped to a side only later, in DecodeActionToReport.
        /// </summary>
        private void GetExpData(string[] subaction, ref Dictionary<int, ExpNewLevel> roleIndexExp, ref ArmyFrame leftarmy, ref ArmyFrame rightarmy)
        {
            int index = int.Parse(subaction[1]);
            int exp = int.Parse(subaction[2]);
            int newLevel = int.Parse(subaction[3]);
            if (roleIndexExp.ContainsKey(index))
            {
                ExpNewLevel lastOne = roleIndexExp[index];
                lastOne.Exp += exp;
                // ExpNewLevel is a struct, so the updated copy has to be stored back for the sum
                // to take effect.
                roleIndexExp[index] = lastOne;
            }
            else
            {
                roleIndexExp.Add(index, new ExpNewLevel(exp, newLevel));
            }
        }
        /// <summary>
        /// Reads five fields after the action id, in order: destroyed construct value, can-occupy
        /// flag, city type, level and name. Records with fewer than 6 fields leave the info
        /// unchanged.
        /// </summary>
        private void GetConsturctData(string[] subaction,ref OccupyInfo fOccupyInfo)
        {
            if (subaction.Length < 6)
            {
                return;
            }
            fOccupyInfo.mDestoryConstructValue = API.StringHelper.IntParse(subaction[1]);
            fOccupyInfo.mCanOccupy = API.StringHelper.IntParse(subaction[2]);
            fOccupyInfo.mType = (CityType)API.StringHelper.IntParse(subaction[3]);
            fOccupyInfo.mLevel = API.StringHelper.IntParse(subaction[4]);
            fOccupyInfo.mName = subaction[5];
        }
        /// <summary>
        /// The action string is a list of records separated by '#'; each record's fields are
        /// separated by ',', and field 0 is the ActionID. Heroes, free talents, buffs and exploit
        /// are stored per side. Parameters, terrain losses, hero properties, level difference,
        /// drops, experience and exploit text are kept on the left army only. Unknown action ids
        /// are skipped.
        /// </summary>
        void DecodeActionToReport(string StrFlow)
        {
            if (string.IsNullOrEmpty(StrFlow))
            {
                return;
            }
            DFormationSer fser = API.Serial.GetXmlSerializer<DFormationSer>(string.Empty);
            mBattleReport = new BattleReport();
            // The battle result is copied from the selected unit, not read from the action
            // records.
            mBattleReport.result = mSelectUnitdata.mBrrColResult;
            ArmyFrame leftArmy = new ArmyFrame();
            leftArmy.heroList = new List<HeroFrame>();
            // Default name for the left side; any left init record later overwrites it with the
            // report's role name.
            leftArmy.playerName = API.Role.Name;
            ArmyFrame rightArmy = new ArmyFrame();
            rightArmy.heroList = new List<HeroFrame>();

            OccupyInfo fOccupyInfo = new OccupyInfo();

            Dictionary<int, ExpNewLevel> roleIndexExp = new Dictionary<int, ExpNewLevel>();
            String[] actions = StrFlow.Split('#');
            for (int i = 0; i < actions.Length; i++)
            {
                String[] subaction = actions[i].Split(',');
                int actionid = API.Tools.IntParse(subaction[0]);
                switch ((ActionID)actionid)
                {
                    case ActionID.BAI_PARAM:
                        if (subaction.Length > 1)
                        {
                            // Keeps everything after the first comma intact, commas included. For
                            // example, "id,a,b" yields "a,b", which is then passed through
                            // ProcessMailContent with '^' before being stored as one description
                            // line.
                            string src = actions[i].Substring(actions[i].IndexOf(',') + 1);
                            string tans = API.ChatDataTool.ProcessMailContent(src, '^');
                            leftArmy.paramContent.Add(tans);
                        }
                        break;
                    case ActionID.BAI_BATTLE_TALENT_BOOK:
                        {
                            // Field 1 is the side (0 for left, 1 for right, anything else
                            // ignored), followed by hero id and talent id pairs.
                            int attackSide = API.Tools.IntParse(subaction[1]);
                            for (int a = 2; a < subaction.Length; a += 2)
                            {
                                string heroId = subaction[a];
                                string talentId = subaction[a + 1];
                                if (attackSide == 0)
                                {
                                    leftArmy.freeTaList.Add(new ArmyFrame.FreeTalentData(heroId, talentId));
                                }
                                else if (attackSide == 1)
                                {
                                    rightArmy.freeTaList.Add(new ArmyFrame.FreeTalentData(heroId, talentId));
                                }
                            }
                        }
                        break;
                    case ActionID.BAI_BATTLE_BUFF:
                        {
                            // A value of 0 or 1 switches the side that the following buff ids go
                            // to, starting with left. For example, "id,5,1,7,0,8" gives left buffs
                            // 5 and 8 and right buff 7.
                            int attackSide = 0;
                            for (int a = 1; a < subaction.Length; a++)
                            {
                                int buffId = API.Tools.IntParse(subaction[a]);
                                if (buffId == 0 || buffId == 1)
                                {
                                    attackSide = buffId;
                                }
                                else if (attackSide == 0)
                                {
                                    leftArmy.buffIds.Add(subaction[a]);
                                }
                                else if (attackSide == 1)
                                {
                                    rightArmy.buffIds.Add(subaction[a]);
                                }
                            }
                        }
                        break;
                    case ActionID.BAI_BATTLE_TERRAIN_PRELOSE:
                        {
                            // Terrain losses are kept on the left army only. The fields are
                            // attacker loss, defender loss, layer type and climate id, and
                            // ShowReportTextInfo adds one line for each loss that is above zero.
                            if (leftArmy.preLose == null)
                            {
                                leftArmy.preLose = new PreLose();
                            }
                            leftArmy.preLose.attackLoseNum = API.Tools.IntParse(subaction[1]);
                            leftArmy.preLose.defenLoseNum = API.Tools.IntParse(subaction[2]);
                            leftArmy.preLose.layerTypeEnum = (LayerSetting.TypeEnum)API.Tools.IntParse(subaction[3]);
                            leftArmy.preLose.climateID = API.Tools.IntParse(subaction[4]);
                        }
                        break;
                    case ActionID.BAI_BATTLE_DYNAMIC_RES_PROP:
                        {
                            // Field 1 is a name key in which "Hero" is replaced by "HeroSuit_1",
                            // field 2 is a value that is floored (12.7 becomes "12"), and field 3
                            // is an attribute text key. A line is produced only when both
                            // looked-up texts are non-empty.
                            string name = API.Text.GetNameString(subaction[1].Replace("Hero", "HeroSuit_1"));
                            string attribute = API.Text.GetUIString(subaction[3]);
                            string value = Mathf.FloorToInt(API.Tools.FloatParse(subaction[2])).ToString();
                            if (name != string.Empty && attribute != string.Empty && value != string.Empty)
                            {
                                leftArmy.heroProp = API.Text.GetUIString("UI_WorldTreasure_10", name, attribute, value);
                            }
                        }
                        break;
                    case ActionID.BAI_BATTLE_HERO_LEVEL_DIFFER:
                        {
                            // Only exact three-field records are used; the second value is a
                            // percentage turned into a fraction, so 80 becomes 0.8.
                            if (subaction.Length == 3)
                            {
                                leftArmy.levelInterval = API.Tools.IntParse(subaction[1]);
                                leftArmy.expPercent = API.Tools.IntParse(subaction[2]) / 100f;
                            }
                        }
                        break;
                    case ActionID.BAI_BATTLE_DYNAMIC_RES_REWARD:
                        {
                            GetDropData(subaction, ref leftArmy);
                        }
                        break;
                    case ActionID.BAI_BATTLE_INIT:
                        {
                            GetFightInitData(subaction, fser, ref leftArmy, ref rightArmy);
                        }
                        break; 
                    case ActionID.BAI_BATTLE_EXP:
                        {
                            GetExpData(subaction, ref roleIndexExp,ref leftArmy, ref rightArmy);
                        }
                        break;
                    case ActionID.BAI_BATTLE_EXPLOIT_SPEC:
                        {
                            leftArmy.exploitSpec = API.Text.GetUIString("UIBattleReport_BAI_BATTLE_EXPLOIT_SPEC");
                        }
                        break;
                    case ActionID.BAI_BATTLE_EXPLOIT:
                    case ActionID.BAI_BATTLE_PLAYER_EXP:
                        {
                            // These records are made of triples, and each triple begins with its
                            // own action id, which is read again below. The number of triples is
                            // the field count divided by 3, so a 7-field record gives 2 triples
                            // and its last field is ignored.
                            int num = subaction.Length / 3;
                            for (int j = 0; j < num; j++)
                            {
                                if ((j + 1) * 3 > subaction.Length)
                                {
                                    break;
                                }
                                actionid = API.Tools.IntParse(subaction[j * 3]);
                                switch ((ActionID)actionid)
                                {
                                    case ActionID.BAI_BATTLE_EXPLOIT:
                                        int side = 0;
                                        int val = 0;
                                        val = API.Tools.IntParse(subaction[j * 3 + 1]);
                                        side = API.Tools.IntParse(subaction[j * 3 + 2]);
                                        // The second field of the triple chooses the side in
                                        // report terms and the third field is stored as the
                                        // exploit value; subtype 1 swaps the sides. For example,
                                        // with subtype 1, the triple (EXPLOIT,0,30) sets the right
                                        // army's exploit to 30.
                                        switch (val)
                                        {
                                            case 0:
                                                if (mSelectUnitdata.mBrrColSubType == 0)
                                                {
                                                    leftArmy.exploit = side;
                                                }
                                                else
                                                {
                                                    rightArmy.exploit = side;
                                                }
                                                break;
                                            case 1:
                                                if (mSelectUnitdata.mBrrColSubType == 0)
                                                {
                                                    rightArmy.exploit = side;
                                                }
                                                else
                                                {
                                                    leftArmy.exploit = side;
                                                }
                                                break;
                                        }
                                        break;

                                    case ActionID.BAI_BATTLE_PLAYER_EXP:
                                        // Player and alliance experience are kept on the left army
                                        // only; int.Parse throws if either field is not a number.
                                        leftArmy.playerEXP = int.Parse(subaction[j * 3 + 1]);
                                        leftArmy.alliaEXP = int.Parse(subaction[j * 3 + 2]);
                                        break;
                                }
                            }
                        }
                        break;

                    default:
                        break;
                }
            }

            // Applies the summed experience once all records are read, folding each raw index the
            // same way GetFightInitData does so it matches a hero's mIndex. Indexes with no
            // matching hero are dropped.
            foreach (int key in roleIndexExp.Keys)
            {
                List<HeroFrame> hfList;
                int newKey = key;
                if (IsLeftInfo(key))
                {
                    hfList = leftArmy.heroList;
                    if (key >= 5)
                    {
                        newKey = key - 5;
                    }
                }
                else
                {
                    if (key < 5)
                    {
                        newKey = key + 5;
                    }
                    hfList = rightArmy.heroList;
                }
                for (int z = 0; z < hfList.Count; z++)
                {
                    if (hfList[z].mIndex == newKey)
                    {
                        ExpNewLevel expNewLevel = roleIndexExp[key];
                        hfList[z].Exp = expNewLevel.Exp;
                        hfList[z].NewLevel = expNewLevel.NewLevel;
                        break;
                    }
                }
            }

            mBattleReport.LeftArmy = leftArmy;
            // Right heroes are passed through SortRightArmy before the army is stored, so the
            // right frame receives them in the order that method produces.
            SortRightArmy(ref rightArmy.heroList);
            mBattleReport.RightArmy = rightArmy;
        }

        /// <summary>
        /// Bubble-sort passes over adjacent pairs: whenever the earlier mIndex is smaller than the
        /// later one, the pair goes to HeroFrame.Swap, which is the comparison for a descending
        /// order. The list slots themselves are never reassigned here.
        /// </summary>
        private void SortRightArmy(ref List<HeroFrame> heroList)
        {
            for (int i = 0; i < heroList.Count; ++i)
            {
                for (int j = 0; j < heroList.Count - i - 1; ++j)
                {
                    HeroFrame left = heroList[j];
                    HeroFrame right = heroList[j + 1];
                    if (heroList[j].mIndex < heroList[j + 1].mIndex)
                    {
                        left.Swap(ref right);
                    }
                }
            }
        }

        /// <summary>
        /// Fades the content in and hides the loading object even when no report could be built,
        /// for example when the action string was empty.
        /// </summary>
        void ShowAllReportInfo()
        {
            if (mBattleReport != null)
            {
                ShowHeroPartInfo();
                ShowReportResult();
                ShowReportTextInfo();
                ShowAmountBar();
            }

            if (mScrollTweenAlpha != null)
            {
                mScrollTweenAlpha.PlayForward();
            }
            if (mLoadingObj != null)
            {
                mLoadingObj.SetActive(false);
            }
        }

        /// <summary>
        ///  显示 英雄相关信息
        /// </summary>
        void ShowHeroPartInfo()
        {
            if (mLeftArmyUI != null)
            {
                // The report subtype is cast straight to ShowAttack and passed to both frames
                // along with their team lists, which may be null.
                mLeftArmyUI.Refresh(mBattleReport.LeftArmy, mLeftCampList, (ShowAttack)mSelectUnitdata.mBrrColSubType);
            }

            if (mRightArmyUI != null)
            {
                mRightArmyUI.Refresh(mBattleReport.RightArmy, mRightCampList, (ShowAttack)mSelectUnitdata.mBrrColSubType);
            }
        }

        /// <summary>
        /// 显示 战斗结果图片
        /// </summary>
        void ShowReportResult()
        {
            if (mResult != null)
            {
                // Picks the localized texture for the result; any other value leaves the image as
                // it was.
                switch ((FightResultType)mSelectUnitdata.mBrrColResult)
                {
                    case FightResultType.Draw://平局
                        API.UITools.SetRawImage(mResult, ResourceDefine.LanguageTexPath, "idraw", "default", true);
                        break;
                    case FightResultType.Win:
                        API.UITools.SetRawImage(mResult, ResourceDefine.LanguageTexPath, "ivictory", "default", true);
                        break;
                    case FightResultType.Failure:
                        API.UITools.SetRawImage(mResult, ResourceDefine.LanguageTexPath, "idefeat", "default", true);
                        break;
                    case FightResultType.ALL_DIE:
                        API.UITools.SetRawImage(mResult, ResourceDefine.LanguageTexPath, "alldie", "default", true);
                        break;
                    case FightResultType.NoFight:
                        API.UITools.SetRawImage(mResult, ResourceDefine.LanguageTexPath, "inowar", "default", true);
                        break;
                    default:
                        break;
                }
            }
        }

        //跳转到世界地图
        private void OnHrefClick(string arg0, ImageText arg1)
        {
            string[] srcPoints = API.StringHelper.Split(arg0, ',', StringSplitOptions.RemoveEmptyEntries);
            if (srcPoints.Length == 2)
            {
                int x = API.StringHelper.IntParse(srcPoints[0]);
                int y = API.StringHelper.IntParse(srcPoints[1]);
                if (API.Scene.CurSceneType == SceneManager.SceneType.MainScene)
                {
                    WorldMapManager.Instance.OnWorldMapGotoPos(x, y);
                }
                else
                {
                    API.CommonUI.GotoWorldScene(x, y);
                }
            }
            API.UIService.Close<ChatPanelService>();
            API.UIService.Close<BattleReportPanelService>();
        }

        /// <summary>
        /// For a NoFight report only the viewer's side is filled: the left frame for subtype 0 and
        /// the right frame for subtype 1, which are the lists ResolveJson builds in that case.
        /// </summary>
        private void ShowAmountBar()
        {
            if (mSelectUnitdata.mBrrColResult != (int)FightResultType.NoFight)
            {
                if (mLeftArmyUI != null)
                {
                    mLeftArmyUI.ShowAmountInfo(mBattleReport.LeftArmy, mLeftCampList);
                }

                if (mRightArmyUI != null)
                {
                    mRightArmyUI.ShowAmountInfo(mBattleReport.RightArmy, mRightCampList);
                }
            }
            else
            {
                if (mSelectUnitdata.mBrrColSubType == 0)
                {
                    mLeftArmyUI.ShowAmountInfo(mBattleReport.LeftArmy, mLeftCampList);
                }
                else if (mSelectUnitdata.mBrrColSubType == 1)
                {
                    mRightArmyUI.ShowAmountInfo(mBattleReport.RightArmy, mRightCampList);
                }
            }
        }

        /// <summary>
        /// Builds the ordered description lines: result, parameter lines, left then right buffs,
        /// left then right free talents, terrain losses, then casualties, deaths and hero
        /// experience. These are followed by exploit, player and alliance experience, drops and the
        /// hero property line, then the exploit notice and a line that depends on the battle type.
        /// After that, the old labels are destroyed and new ones are laid out.
        /// </summary>
        private void ShowReportTextInfo()
        {
            ExpLevelDiffSerializer expDiffSerializer = API.Serial.GetSerializer<ExpLevelDiffSerializer>();
            int loseSum = 0;
            int woundSum = 0;
            List<BattleDescItem> descList = new List<BattleDescItem>();
            switch (mBattleReport.result)
            {
                case (int)FightResultType.Draw:
                    descList.Add(new BattleDescItem(API.Text.GetUIString("UIBattleReport_Draw")));
                    break;
                case (int)FightResultType.Win:
                    descList.Add(new BattleDescItem(API.Text.GetUIString("BattleReportWin")));
                    break;
                case (int)FightResultType.Failure:
                    descList.Add(new BattleDescItem(API.Text.GetUIString("BattleReportLose")));
                    break;
                case (int)FightResultType.ALL_DIE:
                    descList.Add(new BattleDescItem(API.Text.GetUIString("UIBattleReport_alldie")));
                    break;
                case (int)FightResultType.NoFight:
                    descList.Add(new BattleDescItem(API.Text.GetUIString("UIBattleReport_NoFight")));
                    break;
                default:
                    break;
            }

            // Parameter texts come from BAI_PARAM records, already processed by
            // ProcessMailContent.
            if (mBattleReport.LeftArmy.paramContent != null&& mBattleReport.LeftArmy.paramContent.Count > 0)
            {
                for (int k = 0; k < mBattleReport.LeftArmy.paramContent.Count; k++)
                {
                    descList.Add(new BattleDescItem(mBattleReport.LeftArmy.paramContent[k]));
                }
            }

            BufferSerializer fer = API.Serial.GetSerializer<BufferSerializer>();
            if (fer != null&& mBattleReport.LeftArmy.buffIds.Count >0)
            {
                // Each side's buffs are introduced by a header naming that side with the same
                // side-label keys the terrain-loss lines use. Buff ids that the buffer config does
                // not know are skipped.
                string attckleftBuffContent = API.Text.GetUIString("UIBattleReport_Buff", API.Text.GetUIString("UI_AllianceWar_06"));
                descList.Add(new BattleDescItem(attckleftBuffContent));
                for (int i = 0; i < mBattleReport.LeftArmy.buffIds.Count; ++i)
                {
                    BufferInfo leftBufferInfo = fer.GetBufferInfo(mBattleReport.LeftArmy.buffIds[i]);
                    if (leftBufferInfo != null)
                    {
                        descList.Add(new BattleDescItem(API.Text.GetBuffString(leftBufferInfo.BuffDes)));
                    }
                }
            }
            if (fer != null && mBattleReport.RightArmy.buffIds.Count > 0)
            {
                string attckRightBuffContent = API.Text.GetUIString("UIBattleReport_Buff", API.Text.GetUIString("UI_AllianceWar_07"));
                descList.Add(new BattleDescItem(attckRightBuffContent));
                for (int i = 0; i < mBattleReport.RightArmy.buffIds.Count; ++i)
                {
                    BufferInfo rightBufferInfo = fer.GetBufferInfo(mBattleReport.RightArmy.buffIds[i]);
                    if (rightBufferInfo != null)
                    {
                        descList.Add(new BattleDescItem(API.Text.GetBuffString(rightBufferInfo.BuffDes)));
                    }
                }
            }


            if (mBattleReport.LeftArmy.freeTaList != null && mBattleReport.LeftArmy.freeTaList.Count > 0)
            {
                for (int j = 0; j < mBattleReport.LeftArmy.freeTaList.Count; ++j)
                {
                    HeroInfo hInfo = mHser.GetHeroInfoByHeroId(mBattleReport.LeftArmy.freeTaList[j].genID);
                    if (hInfo != null)
                    {
                        string strTalentID = mBattleReport.LeftArmy.freeTaList[j].talentConfigID;
                        string heroProp = API.Text.GetUIString("UIBattleReport_FreeTalent",
                                                               API.Text.GetUIString("UI_AllianceWar_06"),
                                                               API.Text.GetNameString(hInfo.Name),
                                                               API.Text.GetUIString("StaticsFontColorGreen", API.Text.GetNameString(strTalentID)));
                        // The lambda captures the per-iteration local strTalentID, so each label
                        // opens the detail of its own talent.
                        descList.Add(new BattleDescItem(heroProp, () => { OnShowFreeTalentPropDetail(strTalentID); }));
                    }
                }
            }
            if (mBattleReport.RightArmy.freeTaList != null && mBattleReport.RightArmy.freeTaList.Count > 0)
            {
                for (int j = 0; j < mBattleReport.RightArmy.freeTaList.Count; ++j)
                {
                    HeroInfo hInfo = mHser.GetHeroInfoByHeroId(mBattleReport.RightArmy.freeTaList[j].genID);
                    if (hInfo != null)
                    {
                        string strTalentID = mBattleReport.RightArmy.freeTaList[j].talentConfigID;
                        string heroProp = API.Text.GetUIString("UIBattleReport_FreeTalent",
                                                               API.Text.GetUIString("UI_AllianceWar_07"),
                                                               API.Text.GetNameString(hInfo.Name),
                                                               API.Text.GetUIString("StaticsFontColorYellow", API.Text.GetNameString(strTalentID)));
                        descList.Add(new BattleDescItem(heroProp, () => { OnShowFreeTalentPropDetail(strTalentID); }));
                    }
                }
            }
            if (mBattleReport.LeftArmy.preLose != null)
            {
                // The climate name stays empty when the serializer or the climate entry is
                // missing, and the line is still produced with the layer name.
                string climateName = string.Empty;
                ClimateBuffSerializer climateSer = API.Serial.GetSerializer<ClimateBuffSerializer>();
                if (climateSer != null)
                {
                    ClimateBuffInfo climateBuffInfo = climateSer.GetClimateBuff(mBattleReport.LeftArmy.preLose.climateID);
                    if (climateBuffInfo != null)
                    {
                        climateName = API.Text.GetUIString(climateBuffInfo.BuffName);
                    }
                }

                if (mBattleReport.LeftArmy.preLose.attackLoseNum > 0)
                {
                    descList.Add(new BattleDescItem(API.Text.GetUIString("BattleReportCliLose",
                                                                         climateName,
                                                                         API.Text.GetUIString(mBattleReport.LeftArmy.preLose.layerTypeEnum.ToString()),
                                                                         API.Text.GetUIString("UI_AllianceWar_06"),
                                                                         mBattleReport.LeftArmy.preLose.attackLoseNum)));
                }

                if (mBattleReport.LeftArmy.preLose.defenLoseNum > 0)
                {
                    descList.Add(new BattleDescItem(API.Text.GetUIString("BattleReportCliLose",
                                                                         climateName,
                                                                         API.Text.GetUIString(mBattleReport.LeftArmy.preLose.layerTypeEnum.ToString()),
                                                                         API.Text.GetUIString("UI_AllianceWar_07"),
                                                                         mBattleReport.LeftArmy.preLose.defenLoseNum)));
                }
            }

            // 镇守玩家不显示经验
            bool isGarrison = (mSelectUnitdata.isNPC && mSelectUnitdata.mBrrColSubType == 1);
            // The casualty, death and experience lines are skipped for an NPC report of subtype 1.
            // The same isGarrison test also hides the exploit, experience, drop and property lines
            // further down.
            if (mLeftCampList != null && !isGarrison)
            {
                for (int i = 0; i < mLeftCampList.Count; i++)
                {
                    loseSum += mLeftCampList[i].loseSoliderCountSum;
                    woundSum += mLeftCampList[i].wounderSoliderCountSum;
                }
                // A casualty line appears only when both sums are positive; 100 lost with 0
                // wounded gives no line.
                if (loseSum > 0 && woundSum > 0)
                {
                    string loseContent = API.Text.GetUIString("BattleReportWound", loseSum, woundSum);
                    descList.Add(new BattleDescItem(loseContent));
                }
                for (int i = 0; i < mLeftCampList.Count; ++i)
                {
                    if (mLeftCampList[i].isDead)
                    {
                        // armyPos was already folded to 0-4 in ParseTeam, which is the range the
                        // left frames' mIndex values use.
                        HeroFrame hrInfo = mBattleReport.GetOneHeroInfo(true, mLeftCampList[i].armyPos);
                        if (hrInfo != null)
                        {
                            HeroInfo hInfo = mHser.GetHeroInfoByHeroId(hrInfo.HeroId);
                            if (hInfo != null)
                            {
                                string deadInfo = API.Text.GetUIString("BattleReportDie", API.Text.GetNameString(hInfo.Name));
                                descList.Add(new BattleDescItem(deadInfo));
                            }
                        }
                    }
                }

                // The suffix appears only when the hero is above the enemy's average level and the
                // serializer exists. With level 30 against an average of 25, the difference is 5.
                // It is dropped when the configured percent is 100, or when it is 0 while the hero
                // gained experience.
                int enemyAverageLv = mBattleReport.GetEnemyAverageLv();
                for (int i = 0; i < mLeftCampList.Count; ++i)
                {
                    HeroFrame hrInfo = mBattleReport.GetOneHeroInfo(true, mLeftCampList[i].armyPos);
                    if (hrInfo != null)
                    {
                        string expPercentStr = string.Empty;
                        if (expDiffSerializer != null && enemyAverageLv != 0)
                        {
                            int levDifference = hrInfo.Level - enemyAverageLv;
                            if (levDifference > 0)
                            {
                                float percent = expDiffSerializer.GetExpPercent(levDifference);
                                if (hrInfo.Exp != 0 && percent == 0)
                                {
                                    expPercentStr = string.Empty;
                                }
                                else if (percent != 100)
                                {
                                    expPercentStr = API.StringHelper.StringBuilder("(", API.Text.GetUIString("BattleReportLevelInterval", levDifference, percent), ")");
                                }
                            }
                        }

                        HeroInfo hInfo = mHser.GetHeroInfoByHeroId(hrInfo.HeroId);
                        if (hInfo != null)
                        {
                            // The display name comes from the hero's suit key "HeroSuit_" plus its
                            // CharacterSuitID, not from its base name.
                            string heroName = API.Text.GetNameString(API.StringHelper.StringBuilder("HeroSuit_", hInfo.CharacterSuitID));
                            string heroExp = string.Empty;
                            // NewLevel holds the level from the first experience record; if that
                            // differs from the initial level, the level-up text with the new level
                            // is used.
                            if (hrInfo.Level == hrInfo.NewLevel)
                            {
                                heroExp = API.StringHelper.StringBuilder(API.Text.GetUIString("BattleReportExp", heroName , hrInfo.Exp), expPercentStr);
                            }
                            else
                            {
                                heroExp = API.StringHelper.StringBuilder(API.Text.GetUIString("BattleReportExpLvUp", heroName, hrInfo.Exp, hrInfo.NewLevel), expPercentStr);
                            }
                            descList.Add(new BattleDescItem(heroExp));
                        }
                    }
                }
            }

            if (!isGarrison)
            {
                if (mBattleReport.LeftArmy.exploit > 0)
                {
                    string exploitStr = API.Text.GetUIString("BattleReportExploit", mBattleReport.LeftArmy.exploit);
                    descList.Add(new BattleDescItem(exploitStr));
                }
                if (mBattleReport.LeftArmy.playerEXP > 0)
                {
                    string playerEXPStr = API.Text.GetUIString("BattleReportPlayerEXP", mBattleReport.LeftArmy.playerEXP);
                    descList.Add(new BattleDescItem(playerEXPStr));
                }
                if (mBattleReport.LeftArmy.alliaEXP > 0)
                {
                    string alliaEXPStr = API.Text.GetUIString("BattleReportAllianceEXP", mBattleReport.LeftArmy.alliaEXP);
                    descList.Add(new BattleDescItem(alliaEXPStr));
                    // Contribution is the alliance experience divided by 10 with integer division,
                    // so 95 gives 9.
                    string contributionStr = API.Text.GetUIString("BattleReportContribution", mBattleReport.LeftArmy.alliaEXP / 10);
                    descList.Add(new BattleDescItem(contributionStr));
                }

                if (mBattleReport.LeftArmy.dropDic != null && mBattleReport.LeftArmy.dropDic.Count > 0)
                {
                    foreach (KeyValuePair<string, int> kp in mBattleReport.LeftArmy.dropDic)
                    {
                        string dropItemStr = API.Text.GetUIString("BattleReportObtain", API.Text.GetNameString(kp.Key), kp.Value.ToString());
                        descList.Add(new BattleDescItem(dropItemStr));
                    }
                }
                if (!string.IsNullOrEmpty(mBattleReport.LeftArmy.heroProp))
                {
                    descList.Add(new BattleDescItem(mBattleReport.LeftArmy.heroProp));
                }
            }
            if (!string.IsNullOrEmpty(mBattleReport.LeftArmy.exploitSpec))
            {
                descList.Add(new BattleDescItem(mBattleReport.LeftArmy.exploitSpec));
            }
            if (mSelectUnitdata != null)
            {
                // The extra info is comma-separated. BT_YANWU reads element 1 as a ChallengeType,
                // and BT_UNLOCK reads element 0 as a region id but still requires at least two
                // elements. int.Parse throws on non-numeric text.
                string[] additions = mSelectUnitdata.mAdditional_info.Split(',');
                switch (mSelectUnitdata.mBattleType)
                {
                    case BattleType.BT_YANWU:

                        string cType = string.Empty;
                        if (additions.Length > 1)
                        {
                            switch ((ChallengeType)int.Parse(additions[1]))
                            {
                                case ChallengeType.CHALLENGE_GENERAL:
                                    cType = API.Text.GetUIString("UIBattleReport_MingJiang");
                                    break;
                                case ChallengeType.CHALLENGE_FORMATION:
                                    cType = API.Text.GetUIString("UIBattleReport_ZhenXing");
                                    break;
                                case ChallengeType.CHALLENGE_ELITE:
                                    cType = API.Text.GetUIString("UIBattleReport_JingYing");
                                    break;
                                case ChallengeType.CHALLENGE_FORMATION_NEW:
                                    cType = API.Text.GetUIString("UIBattleReport_ZhenXing");
                                    break;
                                case ChallengeType.CHALLENGE_FORMATION_RANK:
                                    cType = API.Text.GetUIString("Challenge5_Name");
                                    break;
                                default:
                                    break;
                            }
                        }

                        // A result value of 1 gets the win text; any other result gets the failure
                        // text, prefixed with the challenge name, which may be empty.
                        if (mBattleReport.result == 1)
                        {
                            descList.Add(new BattleDescItem(API.StringHelper.StringBuilder(cType, API.Text.GetUIString("UIBattleReport_Yanwu_Win"))));
                        }
                        else
                        {
                            descList.Add(new BattleDescItem(API.StringHelper.StringBuilder(cType, API.Text.GetUIString("UIBattleReport_Yanwu_Failure"))));
                        }

                        break;
                    case BattleType.BT_UNLOCK:
                        AreaInfoRecSerializer areaInfoRecSerializer = API.Serial.GetSerializer<AreaInfoRecSerializer>();
                        string areaName = string.Empty;
                        if (areaInfoRecSerializer != null && additions.Length > 1)
                        {
                            AreaInfoRecInfo areaInfo = areaInfoRecSerializer.GetInnercityRegionInfo(int.Parse(additions[0]));
                            if (areaInfo != null)
                            {
                                areaName = API.Text.GetUIString(areaInfo.ModelPath);
                            }
                        }
                        if (mBattleReport.result == 1)
                        {
                            descList.Add(new BattleDescItem(API.Text.GetUIString("UIBattleReport_Occupy_Win", areaName)));
                        }
                        else
                        {
                            descList.Add(new BattleDescItem(API.Text.GetUIString("UIBattleReport_Occupy_Failure", areaName)));
                        }
                        break;
                    default:
                        {
                            // For other battle types, a durability line is added when a construct
                            // was damaged. Its coordinates are replaced by question-mark texts
                            // when the ruins service marks the tile as invisible.
                            int x = mSelectUnitdata.mBrrColPosX;
                            int y = mSelectUnitdata.mBrrColPosY;
                            Tile tTile = Tile.Get(x, y);
                            int desConstructValue = mSelectUnitdata.mConstructDestoryValue;
                            if (desConstructValue > 0)
                            {
                                string targetText = API.Text.GetUIString("UIBattleReport_Area", mSelectUnitdata.GetAttackTargetName(), mSelectUnitdata.mConstructLevel);
                                string occupyText = string.Empty;
                                RuinsBattleDataService ds = API.DataService.Get<RuinsBattleDataService>();
                                if (ds != null && ds.InvisiblePosInfo(x, y))
                                {
                                    occupyText = API.StringHelper.StringBuilder(targetText, API.Text.GetUIString("UIBattleReport_naiJiu", desConstructValue, API.Text.GetUIString("UI_QuestionMask"), API.Text.GetUIString("UI_QuestionMask")));
                                }
                                else
                                {
                                    occupyText = API.StringHelper.StringBuilder(targetText, API.Text.GetUIString("UIBattleReport_naiJiu", desConstructValue, x, y)); ;
                                }
                                descList.Add(new BattleDescItem(occupyText));
                            }

                            // An occupation outcome line is added unless the report is flagged to
                            // ignore occupation.
                            if (mSelectUnitdata.mOccupyState != AttackResult.BATTLE_REPORT_IGNORE_OCCUPY)
                            {
                                descList.Add(new BattleDescItem(mSelectUnitdata.GetAttackResultStr()));
                            }
                        }
                        break;
                }
            }

            // Removes the labels of a previous parse before the new ones are created under the
            // same parent.
            for (int i = 0; i < mTextParent.transform.childCount; ++i)
            {
                Transform go = mTextParent.transform.GetChild(i);
                if (null != go && null != go.gameObject)
                {
                    Helper.Asset.Destroy(go.gameObject);
                }
            }
            // Labels are stacked 30 units apart starting at y = -20, so label 2 is placed at y =
            // -80. The content height becomes 400 plus 30 per line, so 10 lines make it 700 high
            // and the scroll range fits the list.
            int labelPos = 30;
            for (int i = 0; i < descList.Count; ++i)
            {
                mContentImgTextList.Add(CreateText(564, -labelPos * i - 20, 20, descList[i]));
            }
            mScroll.content.sizeDelta =
                        new Vector2(mScroll.content.sizeDelta.x, 400 + 30 * descList.Count);
        }

        /// <summary>
        /// Hides each label in the given list; a null list does nothing.
        /// </summary>
        private void SetListDisAct(List<CText> textList)
        {
            if (textList != null)
            {
                for (int i = 0; i < textList.Count; i++)
                {
                    textList[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Looks up the talent in the free-talent config and opens the item detail panel with it;
        /// unknown ids do nothing.
        /// </summary>
        private void OnShowFreeTalentPropDetail(string strTalentID)
        {
            DFreeTalentItemSer itemSer = API.Serial.GetXmlSerializer<DFreeTalentItemSer>(string.Empty);
            if (itemSer != null)
            {
                DFreeTalentItemInfo dInfo = itemSer.GetByID(strTalentID);
                if (dInfo != null)
                {
                    VarStore Store = VarStore.CreateVarStore();
                    Store.AddObject(dInfo);
                    API.UIService.Open<ItemDetailPanelService>(Store);
                }
            }
        }
        /// <summary>
        /// Copies the report's summary fields into the chat share record. If any of the left, right
        /// or result info strings in the detail is empty, it shows a notice instead. Otherwise it
        /// opens the share panel with the int 2 followed by the record.
        /// </summary>
        private void OnShareBattleHandler()
        {
            if (mSelectUnitdata != null && mReportDetailData != null)
            {
                BattleReprotChatData chatData = new BattleReprotChatData();
                chatData.SenderUID = API.Role.UniqueId;
                chatData.BattleUID = mSelectUnitdata.mstrBrrColUid;
                chatData.BattleType = mSelectUnitdata.mBrrSourceType;
                chatData.BattleSubType = mSelectUnitdata.mBrrColSubType;
                chatData.Result = mSelectUnitdata.mBrrColResult;
                chatData.D = mSelectUnitdata.mBattleDeltaTime;
                chatData.Attack = mSelectUnitdata.mstrBrrColRoleName;
                chatData.AttackGuild = mSelectUnitdata.mstrBrrColRoleGuildName;
                chatData.AttackHero = mSelectUnitdata.mstrBrrColRoleCmdr;
                chatData.AF = mSelectUnitdata.mBrrColRoleFormation;
                chatData.ASS = mSelectUnitdata.mBrrColRoleSolidersSum;
                chatData.Defend = mSelectUnitdata.mstrBrrColEnemyName;
                chatData.DefendGuild = mSelectUnitdata.mstrBrrColEnemyGuildName;
                chatData.DefendHero = mSelectUnitdata.mstrBrrColEnemyCmdr;
                chatData.DF = mSelectUnitdata.mBrrColEnemyFormation;
                chatData.DSS = mSelectUnitdata.mBrrColEnemySolidersSum;

                if (string.IsNullOrEmpty(mReportDetailData.left_info) || string.IsNullOrEmpty(mReportDetailData.right_info) || string.IsNullOrEmpty(mReportDetailData.result_info))
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("UINoArmy002"), Civilization.Lanuch.SystemText.SystemType.Text);
                    return;
                }

                VarStore store = VarStore.CreateVarStore();
                store.AddInt(2);//战斗
                store.AddObject(chatData);//战报信息
                API.UIService.Open<SharePosSubPanelService>(store);
            }
        }

        /// <summary>
        /// Saves the target tile and closes the report panels before moving the map. Outside the
        /// main scene it first travels to the main city and subscribes to the effect-completion
        /// event, which performs the move afterwards.
        /// </summary>
        private void OnClickPosition()
        {
            if (WorldMapManager.Instance != null)
            {
                mSelectCoordX = mSelectUnitdata.mBrrColPosX;
                mSelectCoordY = mSelectUnitdata.mBrrColPosY;
                if (API.Scene.CurSceneType != SceneManager.SceneType.MainScene)
                {
                    //outside the world map go back to the main city first
                    API.CommonUI.GotoWorldScene(API.Role.MainCityPos.x, API.Role.MainCityPos.y);
                    API.Event.Add(EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayCompleteReverse);
                }
                else
                {
                    API.UIService.Close<ChatPanelService>();
                    API.UIService.Close<BattleReportPanelService>();
                    API.UIService.Close<BattleOverViewPanelService>();
                    WorldMapManager.Instance.OnWorldMapGotoPos(mSelectCoordX, mSelectCoordY);
                }
            }
        }

        /// <summary>
        /// One-shot handler: it moves to the saved tile and unsubscribes itself, so the next scene
        /// effect does not move the map again.
        /// </summary>
        private void OnEffectPlayCompleteReverse(ObjectEvent oEvent)
        {
            WorldMapManager.Instance.OnWorldMapGotoPos(mSelectCoordX, mSelectCoordY);
            API.Event.Remove(EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayCompleteReverse);
        }

        /// <summary>
        /// 切换战报明细和详细
        /// </summary>
        private void OnClickSwitch()
        {
            DetailOnShow = !DetailOnShow;
        }

        /// <summary>
        /// Only sends the request; the label changes when the data service raises message 5, which
        /// OnBattleCollectChange handles.
        /// </summary>
        private void ClickCollect()
        {
            if (API.DataService.StateRunning<BattleReportDataService>())
            {
                BattleReportDataService ds = API.DataService.Get<BattleReportDataService>();
                ds.SendReportCollect(mSelectUnitdata);
            }
        }
        /// <summary>
        /// 关闭面板
        /// </summary>
        private void OnClickBtnCloseHandler()
        {
            //战报面板战斗概览关闭
            if (API.UIService.StateRunning<BattleReportPanelService>())
            {
                // When the report list panel is running, only this overview service is closed.
                API.UIService.Close<BattleOverViewPanelService>();
            }
            else
            {
                // Without scene data there is no known opener, so the close button does nothing.
                if (mFightTurnSceneData == null)
                {
                    return;
                }
                if (mFightTurnSceneData.mOpenType == FightTurnSceneData.OpenType.ReportPanel)
                {
                    API.UIService.Close<BattleOverViewPanelService>();
                }
                else if (mFightTurnSceneData.mOpenType == FightTurnSceneData.OpenType.OverView)
                {
                    if (mFightTurnSceneData.mTurnType == FightTurnSceneData.TurnType.MainScene)
                    {
                        API.UIService.Close<BattleOverViewPanelService>();
                    }
                    else
                    {
                        // An overview that was not opened from the main scene hands control back
                        // through DoTurnScene instead of closing the service.
                        mFightTurnSceneData.DoTurnScene();
                    }
                }
                else
                {
                    API.UIService.Close<BattleOverViewPanelService>();
                }
            }

        }
        /// <summary>
        /// 显示是否收藏
        /// </summary>
        /// <param name="isCollect"></param>
        public void ShowCollectText(bool isCollect)
        {
            // Requires OnStart to have bound the collect label; it is called from
            // OnShowCollectState.
            mlbCollect.text = isCollect ? API.Text.GetUIString("UIBattleReport_collected") : API.Text.GetUIString("UIBattleReport_doCollect");
        }
        /// <summary>
        /// 显示战斗地点信息
        /// </summary>
        private void ShowLocation()
        {
            // Formatting of the location is delegated to ReportCell.ShowFightArea, which writes
            // into the location label.
            ReportCell.ShowFightArea(mSelectUnitdata, mlbLocation);
        }

        /// <summary>
        /// 战斗回顾
        /// </summary>
        private void OnClickReview()
        {
            // Packs the replay request in a fixed order: 3, action string, result, attacker JSON,
            // defender JSON, result JSON, the unit and the report source. Inside the fight scene
            // it is dispatched directly. Elsewhere, all three JSON strings must be non-empty,
            // otherwise a notice is shown. It reads mReportDetailData, which DisShowInfo only lets
            // the review button appear with.
            VarStore store = VarStore.CreateVarStore();
            store.AddInt(3);//战斗
            store.AddString(mReportDetailData.mStrActionInfo);//战斗表现逻辑（INT,INT……）
            store.AddInt(mSelectUnitdata.mBrrColResult);//战斗结果
            store.AddString(mReportDetailData.attack_json);//左侧json
            store.AddString(mReportDetailData.defend_json);//右侧json
            store.AddString(mReportDetailData.result_info);//结果json
            store.AddObject(mSelectUnitdata);
            store.AddInt((int)mReportFrom);//战报来源
            if (API.Scene.CurSceneType == Civilization.GameLogic.Manager.SceneManager.SceneType.FightScene)
            {
                //发送消息到FightScene
                BubbleEvent type = new BubbleEvent((int)BubbleType.ShowFightTurn, store);
                DispatchEvent(type);
            }
            else
            {
                if (string.IsNullOrEmpty(mReportDetailData.attack_json) || string.IsNullOrEmpty(mReportDetailData.defend_json) || string.IsNullOrEmpty(mReportDetailData.result_info))
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("UINoArmy001"), Civilization.Lanuch.SystemText.SystemType.Text);
                    return;
                }
                BubbleEvent type = new BubbleEvent((int)BubbleType.ShowFightTurn, store);
                DispatchEvent(type);
            }
        }


        /// <summary>
        /// Creates one label under mTextParent, 1212 by 35 units, at the given local position and
        /// font size. When the item has a click action, a CButton carrying that action is added. A
        /// null item returns null, and that null is what gets added to the label list.
        /// </summary>
        private CText CreateText(int posX, int posY, int labelSize, BattleDescItem battleDescItem, string labelName = "TextObj")
        {
            if (battleDescItem == null)
            {
                return null;
            }
            GameObject go = new GameObject();
            if (null == go)
            {
                return null;
            }
            CText label = go.AddComponent<CText>();
            if (null == label)
            {
                return null;
            }
            label.transform.SetParent(mTextParent.transform);
            label.transform.localScale = Vector3.one;
            label.rectTransform.sizeDelta = new Vector2(1212, 35);
            Vector2 pos = label.transform.localPosition;
            pos.x = posX;
            pos.y = posY;
            label.transform.localPosition = pos;
            label.fontSize = labelSize;
            label.text = battleDescItem.mstrContent;
            label.gameObject.name = labelName;
            label.gameObject.SetActive(true);
 
            if (battleDescItem.mClickAction != null)
            {
                CButton btn = go.AddComponent<CButton>();
                if (btn != null)
                {
                    btn.onClick.AddListener(battleDescItem.mClickAction);
                }
            }
            return label;
        }

        #region 战报json相关信息

        /// <summary>
        /// Expects a "result" field and an "army" array with at least two entries, each holding a
        /// "team" list. army[0] feeds the left list for subtype 0 and the right list for subtype 1,
        /// and army[1] feeds the other list. With no JSON and a NoFight result, the viewer's list
        /// is built from the decoded heroes at full strength instead.
        /// </summary>
        private void ResolveJson(string json)
        {
            if (!string.IsNullOrEmpty(json))
            {
                LitJson.JsonData jd = LitJson.JsonMapper.ToObject(json);
                if (jd.Count > 0)
                {
                    var result = jd["result"];
                    if (result != null)
                    {
                        int fResult = API.StringHelper.IntParse(result.ToString());

                        LitJson.JsonData armys = jd["army"];
                        if (armys.Count >= 2)
                        {
                            LitJson.JsonData leftArmy;
                            LitJson.JsonData rightArmy;
                            leftArmy = armys[0];
                            rightArmy = armys[1];
                            if (leftArmy != null && rightArmy != null)
                            {
                                if (mSelectUnitdata.mBrrColSubType == 0)
                                {
                                    LitJson.JsonData leftTeams = leftArmy["team"];
                                    SetListInfo(leftTeams, ref mLeftCampList, true);

                                    LitJson.JsonData rightTeams = rightArmy["team"];
                                    SetListInfo(rightTeams, ref mRightCampList, false);
                                }
                                else if (mSelectUnitdata.mBrrColSubType == 1)
                                {
                                    LitJson.JsonData rightTeams = leftArmy["team"];
                                    SetListInfo(rightTeams, ref mRightCampList, false);

                                    LitJson.JsonData leftTeams = rightArmy["team"];
                                    SetListInfo(leftTeams, ref mLeftCampList, true);
                                }
                            }
                        }
                    }
                }
            }
            else if (mSelectUnitdata.mBrrColResult == (int)FightResultType.NoFight)
            {
                // Builds only the viewer's side from mBattleReport; the opposing list keeps its
                // previous value.
                if (mSelectUnitdata.mBrrColSubType == 0)// 防守方没有受伤害
                {

                    if (mBattleReport != null && mBattleReport.LeftArmy != null && mBattleReport.LeftArmy.heroList != null)
                    {
                        if (mBattleReport.LeftArmy.heroList.Count > 0)
                        {
                            mLeftCampList = new List<TeamResult>();
                            List<HeroFrame> leftArmy = mBattleReport.LeftArmy.heroList;
                            for (int k = 0; k < leftArmy.Count; k++)
                            {
                                TeamResult team = new TeamResult();
                                team.armyPos = leftArmy[k].mIndex;
                                team.soliderCount = leftArmy[k].TeamNumMax;
                                mLeftCampList.Add(team);
                            }
                        }
                    }
                }
                else if (mSelectUnitdata.mBrrColSubType == 1 && mBattleReport != null && mBattleReport.RightArmy != null && mBattleReport.RightArmy.heroList != null)// 攻击方没有受伤害
                {
                    mRightCampList = new List<TeamResult>();
                    List<HeroFrame> rightArmy = mBattleReport.RightArmy.heroList;
                    for (int k = 0; k < rightArmy.Count; k++)
                    {
                        TeamResult team = new TeamResult();
                        team.armyPos = rightArmy[k].mIndex;
                        team.soliderCount = rightArmy[k].TeamNumMax;
                        mRightCampList.Add(team);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the list with a fresh one when team data exists; a null team node leaves the
        /// previous list in place.
        /// </summary>
        private void SetListInfo(LitJson.JsonData fTeams, ref List<TeamResult> campList,bool isLeft)
        {
            if (fTeams != null)
            {
                campList = new List<TeamResult>();
                foreach (LitJson.JsonData data in fTeams)
                {
                    campList.Add(ParseTeam(data, isLeft));
                }
            }
        }
        /// <summary>
        /// Folds armyPos the same way GetFightInitData does, so left 7 becomes 2 and right 3
        /// becomes 8, and the results line up with the heroes' mIndex. attackTimeSum is turned from
        /// thousandths into units, so 12345 becomes 12.345 before KeepFloat trims it to one
        /// decimal; a missing key gives 0.
        /// </summary>
        private TeamResult ParseTeam(LitJson.JsonData json,bool isLeft)
        {
            TeamResult result = new TeamResult();
            result.armyPos = API.StringHelper.IntParse(json["armyPos"].ToString());
            if (isLeft)
            {
                if (result.armyPos >= MAXHEROS)
                {
                    result.armyPos = result.armyPos - MAXHEROS;
                }
            }
            else
            {
                if (result.armyPos < MAXHEROS)
                {
                    result.armyPos = result.armyPos + MAXHEROS;
                }
            }
            // Every other field is read without a key check, so each of these keys has to be
            // present in the team node.
            result.isDead = API.StringHelper.BoolParse(json["isDead"].ToString());
            result.soliderCount = API.StringHelper.IntParse(json["soldierCount"].ToString());
            result.wounderSoliderCountSum = API.StringHelper.IntParse(json["wounderSoldierCountSum"].ToString());
            result.comAtkDamageSum = API.StringHelper.IntParse(json["comAtkDamageSum"].ToString());
            result.teamSkillCountSum = API.StringHelper.IntParse(json["teamSkillCountSum"].ToString());
            result.restoreSoliderCountSum = API.StringHelper.IntParse(json["restoreSoldierCountSum"].ToString());
            result.loseSoliderCountSum = API.StringHelper.IntParse(json["loseSoldierCountSum"].ToString());
            if (json.ContainsKey("attackTimeSum"))
            {
                int time = API.StringHelper.IntParse(json["attackTimeSum"].ToString());
                result.attackTimeSum = API.Tools.KeepFloat(time * 0.001f, 1);
            }
            else
            {
                result.attackTimeSum = 0;
            }
            return result;
        }

        #endregion

        /// <summary>
        /// 显示战报辅助信息
        /// </summary>
        private void DisShowInfo()
        {
            if (mBattleShare != null && mSelectUnitdata != null)
            {
                string baseInfo = mSelectUnitdata.mstrBrrColRoleName;
                if (string.IsNullOrEmpty(baseInfo))
                {
                    // With no role name the share button is hidden and the collect button is left
                    // as it was.
                    mBattleShare.gameObject.SetActive(false);
                }
                else
                {
                    switch ((ReportType)mSelectUnitdata.mBrrSourceType)
                    {
                        case ReportType.BATTLE_REPORT_TYPE_LEAGUE:
                            mBattleShare.gameObject.SetActive(mReportDetailData != null);
                            mbtnCollect.gameObject.SetActive(true);
                            break;
                        case ReportType.BATTLE_REPORT_TYPE_CHAT:
                            mBattleShare.gameObject.SetActive(mReportDetailData != null);
                            //聊天中的战报 不允许收藏
                            mbtnCollect.gameObject.SetActive(false);
                            break;
                        case ReportType.BATTLE_REPORT_TYPE_FAVORITES:
                            mBattleShare.gameObject.SetActive(mReportDetailData != null);
                            mbtnCollect.gameObject.SetActive(false);
                            break;
                        default:
                            mBattleShare.gameObject.SetActive(mReportDetailData != null);
                            mbtnCollect.gameObject.SetActive(true);
                            break;
                    }
                }
            }
            if (mSelectUnitdata == null)
            {
                return;
            }
            if (mSelectUnitdata.mBrrColResult == (int)FightResultType.NoFight)
            {
                mBtnReview.gameObject.SetActive(false);
                mBtnSwitch.gameObject.SetActive(false);
                mbtnCollect.gameObject.SetActive(false);
                if (mSelectUnitdata.mBrrColSubType == 0)
                {
                    mRightArmyObj.SetActive(false);
                }
                else if (mSelectUnitdata.mBrrColSubType == 1)
                {
                    mLeftArmyObj.SetActive(false);
                }
            }
            else
            {
                // Review and switch depend on the detail record because OnClickReview reads its
                // strings.
                mBtnReview.gameObject.SetActive(mReportDetailData != null);
                mBtnSwitch.gameObject.SetActive(mReportDetailData != null);
                mbtnCollect.gameObject.SetActive(true);
                mRightArmyObj.SetActive(true);
            }
            if (mReportFrom == ReportFrom.World_Chat)
            {
                mbtnCollect.gameObject.SetActive(false);
            }


        }

        /// <summary>
        /// Running total of experience for one raw role index, together with the level reported by
        /// that index's first experience record.
        /// </summary>
        struct ExpNewLevel
        {
            public int Exp;
            public int NewLevel;
            public ExpNewLevel(int exp, int newlevel)
            {
                Exp = exp;
                NewLevel = newlevel;
            }
        }

        /// <summary>
        /// One description line: its text, and an optional action that CreateText attaches to a
        /// button on the label.
        /// </summary>
        class BattleDescItem
        {
            public string mstrContent;
            public UnityEngine.Events.UnityAction mClickAction;
            public BattleDescItem(string strContent, UnityEngine.Events.UnityAction clickAction = null)
            {
                mstrContent = strContent;
                mClickAction = clickAction;
            }
        }
    }
}
