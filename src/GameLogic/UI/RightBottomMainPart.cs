/*
 * Builds and runs the lower-right cluster of the main HUD. At start it finds its buttons, badges
 * and a battle-report pop-up under a parent transform. Button clicks are passed up to the owning
 * panel as bubble events, and badge visibility and counts follow the red-point events it
 * subscribes to. Battle reports arrive through ShowReportTip. It drops stale ones, forwards
 * on-screen ones as a Fight_Result event after a short timer, and queues the rest for the pop-up.
 * The pop-up's tween state decides whether a queued report shows at once or is drained by a
 * repeating timer, and a one-shot timer slides the pop-up back.
 */
using System.Collections.Generic;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.GameFuncSwitch;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.RedPoint;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Overrides the BaseMainPart lifecycle (OnStart, OnShow, OnHide, OnDestroy) and calls the base
    /// version in each. OnStart must run first, because every other member reads fields that it
    /// assigns.
    /// </summary>
    public class RightBottomMainPart : BaseMainPart
    {
        #region FIELDS

        Button mbtnMail;

        Button mbtnBag;

        Button mbtnTask;

        /// <summary>
        /// Raises CLICK_ALLIANCE. Its child label mAllianceType shows the guild title that OnShow
        /// reads from AllianceService.
        /// </summary>
        Button mbtnCorrd;

        /// <summary>
        /// A single button both enters and leaves the city; OnClickCity picks the action from the
        /// current scene type, and mlbMainCity holds its label.
        /// </summary>
        Button mbtnGoMainCity;

        CText mlbMainCity;

        Button mbtnReport;

        Button mbtnSkill;

        Button mArmyBtn;

        Button mBtnRank;

        Button mArenaBtn;

        CText mAllianceType;

        /// <summary>
        /// Count label inside the alliance attack tip; OnGuildAttacted shows it only when the count
        /// is above one.
        /// </summary>
        CText mAlliReportText;

        /// <summary>
        /// Optional alliance attack tip button; OnStart hides it, and only OnGuildAttacted shows it
        /// again.
        /// </summary>
        Button mAlliBtnReportTip;

        private GameObject mObjMailRedpoint;

        /// <summary>
        /// Unlike the other badges, this one is not hidden in OnStart; InitRedPoint sets it
        /// straight away through SetTaskRedPoint.
        /// </summary>
        private GameObject worldtaskRedPoint;

        private GameObject CityBtnRedPoint;

        private GameObject mGuildRedPoint;

        private GameObject mBattleReportRedPoint;

        /// <summary>
        /// Army badge; InitRedPoint hides it, and neither red-point handler shows it again.
        /// </summary>
        private GameObject mArmyRedPoint;

        private GameObject mHeroRedPoint;

        /// <summary>
        /// Used twice, in the same units as the server timestamp and timer durations. ShowReportTip
        /// skips reports older than this against the server timestamp, and ProcessBattleUnitTimer
        /// waits this long before sliding the pop-up back.
        /// </summary>
        private const int mDestoryTime = 3;

        /// <summary>
        /// Unread-mail count text inside the mail badge; ShowMailRedpoint shows it only together
        /// with the badge.
        /// </summary>
        private CText UnreadMailNum;


        /// <summary>
        /// Snapshot of the report currently shown in the pop-up. ProcessBattleUnitTimer writes it,
        /// and ReportGoto and ShowReportPanel read it when the pop-up's buttons are clicked.
        /// </summary>
        class FightData
        {
            public FightResultType fightResult;
            public int x;
            public int y;
            public int type;
            public int level;
            public string reportId;
            public bool bEuroStyle = true;
        }

        /// <summary>
        /// The whole red-packet button, not a separate badge: the HBGIFT red-point state shows or
        /// hides it outright.
        /// </summary>
        private CButton mHongBaoRedPoint;

        /// <summary>
        /// Red-packet count text; SetHongBaoNum caps it at 99 and blanks it for zero.
        /// </summary>
        private CText mHongBaoNum;

        private CRawImage mHongBao;

        /// <summary>
        /// Row of main buttons; InitButtonFuncState re-runs its horizontal layout after hiding
        /// switched-off buttons so the remaining ones close up.
        /// </summary>
        private HorizontalLayoutGroup horizontalLayout;

        private CText BattleReportNum;

        /// <summary>
        /// One instance reused for every report; each newly shown report overwrites the previous
        /// values.
        /// </summary>
        private FightData fightData = new FightData();

        /// <summary>
        /// Prefix for the delayed Fight_Result timers. ShowReportTip appends the tile's x and y, so
        /// each tile has its own timer.
        /// </summary>
        private string mShowFightResultTimer = "ShowFightResultTimer";

        /// <summary>
        /// Name of the repeating timer that drains mBattleUnitQueue while the pop-up is moving or
        /// already out.
        /// </summary>
        private string mReportTipDequeueTimer = "ReportTipDequeueTimer";

        /// <summary>
        /// Name of the one-shot timer that slides the pop-up back; each new report restarts it.
        /// </summary>
        private string mReportTipTweenTimer = "ReportShowTimeName";

        private string mReportWorldShowTimeName = string.Empty;

        /// <summary>
        /// Reports waiting for the pop-up. ShowReportTip enqueues them, and ProcessBattleUnitTimer
        /// removes one per call.
        /// </summary>
        private Queue<BattleReportUnit> mBattleUnitQueue = new Queue<BattleReportUnit>();

        /// <summary>
        /// Starts at In, so the first report after OnStart shows immediately and starts the forward
        /// tween.
        /// </summary>
        private TipTweenState mTipTweenState = TipTweenState.In;

        /// <summary>
        /// In means the tween last finished at its from position, Out means it finished anywhere
        /// else, and Moving is set when a forward play starts.
        /// </summary>
        private enum TipTweenState
        {
            In,
            Out,
            Moving
        }

        /// <summary>
        /// Root of the report pop-up; it is hidden at start, shown by ShowReportTip and hidden by
        /// the arrow button.
        /// </summary>
        private GameObject mGameobjReportTip;

        private CRawImage mImageReportResult;

        /// <summary>
        /// Attacker portrait; it is created on the child object if that object has no PropItemBase
        /// yet.
        /// </summary>
        private PropItemBase mLeftHero;

        private PropItemBase mRightHero;

        /// <summary>
        /// Win-count number, hidden when the report's win count is zero.
        /// </summary>
        private NumText mlbNumTxt;

        private CText mlbReportPos;

        private CButton mbtnReportPosButton;

        private CButton mbtnReportShowPanel;

        private CButton mbtnReportArrow;

        /// <summary>
        /// Slide tween on the pop-up root; its finish callback keeps mTipTweenState in step with
        /// where the pop-up ended.
        /// </summary>
        private TweenTransform mReportTipTween;

        #endregion

        #region OVERRIDE_METHOD

        public override void OnStart(Transform fFatherNodeTrans, Canvas canvas)
        {
            // The base start runs before any child lookup; every lookup below is relative to
            // fFatherNodeTrans.
            base.OnStart(fFatherNodeTrans, canvas);

            mAlliReportText = API.UITools.GetChild<CText>("Tipper/GuildReportTip/Text", fFatherNodeTrans.gameObject);
            mAlliBtnReportTip = API.UITools.GetChild<Button>("Tipper/GuildReportTip", fFatherNodeTrans.gameObject);
            // The alliance tip is optional, so the listener and hiding happen only when the child
            // exists.
            if (mAlliBtnReportTip != null)
            {
                mAlliBtnReportTip.onClick.AddListener(OnClickAliReportTip);
                mAlliBtnReportTip.gameObject.SetActive(false);
            }

            horizontalLayout = API.UITools.GetChild<HorizontalLayoutGroup>("LayoutGroup", fFatherNodeTrans.gameObject);
            mbtnMail = API.UITools.GetChild<Button>("LayoutGroup/MailButton", fFatherNodeTrans.gameObject);
            mbtnMail.onClick.AddListener(OnClickMain);
            mObjMailRedpoint = API.UITools.GetChild("LayoutGroup/MailButton/redpoint", fFatherNodeTrans.gameObject);
            // Badges start hidden; InitRedPoint then sets each one from the current red-point
            // state.
            mObjMailRedpoint.SetActive(false);
            UnreadMailNum = API.UITools.GetChild<CText>("LayoutGroup/MailButton/redpoint/num", fFatherNodeTrans.gameObject);
            UnreadMailNum.gameObject.SetActive(false);


            mbtnBag = API.UITools.GetChild<Button>("LayoutGroup/BagButton", fFatherNodeTrans.gameObject);
            mbtnBag.onClick.AddListener(OnClickBag);
            mHeroRedPoint = API.UITools.GetChild("LayoutGroup/BagButton/RedPoint", fFatherNodeTrans.gameObject);
            mHeroRedPoint.SetActive(false);


            mHongBao = API.UITools.GetChild<CRawImage>("BtnRedPacket/Img", fFatherNodeTrans.gameObject);
            // The red-packet picture is loaded as a language texture named hongbao from the
            // default group.
            API.UITools.SetRawImage(mHongBao, ResourceDefine.LanguageTexPath, "hongbao", "default");


            mbtnTask = API.UITools.GetChild<Button>("LayoutGroup/TaskButton", fFatherNodeTrans.gameObject);
            mbtnTask.onClick.AddListener(OnClickTask);
            worldtaskRedPoint = API.UITools.GetChild("LayoutGroup/TaskButton/RedPoint", fFatherNodeTrans.gameObject);

            mbtnCorrd = API.UITools.GetChild<Button>("LayoutGroup/CorrdButton", fFatherNodeTrans.gameObject);
            mbtnCorrd.onClick.AddListener(OnClickCorrd);
            mbtnGoMainCity = API.UITools.GetChild<Button>("CityButton", fFatherNodeTrans.gameObject);
            mbtnGoMainCity.onClick.AddListener(OnClickCity);
            mlbMainCity = API.UITools.GetChild<CText>("CityButton/Name (1)", fFatherNodeTrans.gameObject);
            CityBtnRedPoint = API.UITools.GetChild("CityButton/RedPoint", fFatherNodeTrans.gameObject);
            mbtnReport = API.UITools.GetChild<Button>("LayoutGroup/ReportButton", fFatherNodeTrans.gameObject);
            mbtnReport.onClick.AddListener(OnClickReport);
            mBattleReportRedPoint = API.UITools.GetChild("LayoutGroup/ReportButton/RedPoint", fFatherNodeTrans.gameObject);
            mBattleReportRedPoint.SetActive(false);
            BattleReportNum = API.UITools.GetChild<CText>("LayoutGroup/ReportButton/RedPoint/num", fFatherNodeTrans.gameObject);

            mbtnSkill = API.UITools.GetChild<Button>("SkillButton", fFatherNodeTrans.gameObject);
            mbtnSkill.onClick.AddListener(OnClickSkill);
            mArmyBtn = API.UITools.GetChild<Button>("LayoutGroup/ArmyButton", fFatherNodeTrans.gameObject);
            mArmyBtn.onClick.AddListener(OnClickArmy);
            mArmyRedPoint = API.UITools.GetChild("LayoutGroup/ArmyButton/redpoint", fFatherNodeTrans.gameObject);
            mArmyRedPoint.SetActive(false);
            mArenaBtn = API.UITools.GetChild<Button>("LayoutGroup/ArenaButton", fFatherNodeTrans.gameObject);
            // Only the arena button is checked for null here; the other buttons are used directly,
            // so their children must exist under the parent.
            if (mArenaBtn != null)
            {
                mArenaBtn.onClick.AddListener(OnClickArena);
            }
            mBtnRank = API.UITools.GetChild<Button>("RankButton", fFatherNodeTrans.gameObject);
            mBtnRank.onClick.AddListener(OnClickRank);
            mAllianceType = API.UITools.GetChild<CText>("LayoutGroup/CorrdButton/Name", fFatherNodeTrans.gameObject);
            mGuildRedPoint = API.UITools.GetChild("LayoutGroup/CorrdButton/RedPoint", fFatherNodeTrans.gameObject);
            mGuildRedPoint.SetActive(false);

            mGameobjReportTip = API.UITools.GetChild("ReportTip", fFatherNodeTrans.gameObject);
            // The pop-up stays hidden until the first report arrives through ShowReportTip.
            mGameobjReportTip.SetActive(false);
            GameObject leftHeroObj = API.UITools.GetChild("ReportTip/LeftHero", fFatherNodeTrans.gameObject);
            GameObject rightHeroObj = API.UITools.GetChild("ReportTip/RightHero", fFatherNodeTrans.gameObject);
            // Both portrait slots reuse an existing PropItemBase or add one, so later SetData
            // calls have a component to drive.
            if (leftHeroObj != null)
            {
                mLeftHero = leftHeroObj.GetComponent<PropItemBase>();
                if (mLeftHero == null)
                {
                    mLeftHero = leftHeroObj.AddComponent<PropItemBase>();
                }
            }
            if (rightHeroObj != null)
            {
                mRightHero = rightHeroObj.GetComponent<PropItemBase>();
                if (mRightHero == null)
                {
                    mRightHero = rightHeroObj.AddComponent<PropItemBase>();
                }
            }
            mlbNumTxt = API.UITools.GetChild<NumText>("ReportTip/NumText", fFatherNodeTrans.gameObject);
            if (mlbNumTxt != null)
            {
                // Starts at zero so no count appears before the first report fills it.
                mlbNumTxt.Num = 0;
            }
            mImageReportResult = API.UITools.GetChild<CRawImage>("ReportTip/resultImage", fFatherNodeTrans.gameObject);
            mlbReportPos = API.UITools.GetChild<CText>("ReportTip/localButton/pos", fFatherNodeTrans.gameObject);
            mbtnReportPosButton = API.UITools.GetChild<CButton>("ReportTip/localButton", fFatherNodeTrans.gameObject);
            mbtnReportPosButton.onClick.AddListener(ReportGoto);
            mbtnReportShowPanel = API.UITools.GetChild<CButton>("ReportTip/readReport", fFatherNodeTrans.gameObject);
            mbtnReportShowPanel.onClick.AddListener(ShowReportPanel);
            mbtnReportArrow = API.UITools.GetChild<CButton>("ReportTip/arrow", fFatherNodeTrans.gameObject);
            mbtnReportArrow.onClick.AddListener(DisShowReportTip);
            mReportTipTween = API.UITools.GetChild<TweenTransform>("ReportTip", fFatherNodeTrans.gameObject);
            // Each time the tween finishes, in either direction, OnReportTipTweenFinished works
            // out whether the pop-up is now in or out.
            mReportTipTween.SetOnFinished(OnReportTipTweenFinished);

            mHongBaoRedPoint = API.UITools.GetChild<CButton>("BtnRedPacket", fFatherNodeTrans.gameObject);
            mHongBaoNum = API.UITools.GetChild<CText>("BtnRedPacket/redpoint/num", fFatherNodeTrans.gameObject);

            mHongBaoRedPoint.onClick.AddListener(OnclikHongBaoHanlder);

            // These three subscriptions are removed again in OnDestroy.
            API.Event.Add(EventDefine.OnRedPointChange, OnRedPointChange);
            API.Event.Add(EventDefine.RedPointNumChange, OnRedPointNumChange);
            API.Event.Add(EventDefine.MailRecord_Change, OnChangeMail);
            // The events report only changes, so the current state is pulled once here; the
            // buttons switched off in InitButtonFuncState are then hidden.
            InitRedPoint();
            InitButtonFuncState();
        }

        /// <summary>
        /// Opens the red-packet panel with no parameters.
        /// </summary>
        void OnclikHongBaoHanlder()
        {
            API.UIService.Open<RedPacketPanelService>(null);
        }

        /// <summary>
        /// Payload index 0 holds the red-point type and index 1 the count. Only battle reports and
        /// red packets have number labels, and other types are ignored.
        /// </summary>
        void OnRedPointNumChange(ObjectEvent oEvent)
        {
            if (oEvent != null && oEvent.data.GetCount() > 0)
            {
                RedPointType type = (RedPoint.RedPointType)oEvent.data.GetInt(0);
                int Count = oEvent.data.GetInt(1);
                switch (type)
                {
                    case RedPointType.RED_TYPE_BATTLEREPORT:
                        SetBattleNum(Count);
                        break;
                    case RedPointType.RED_TYPE_HBGIFT:
                        SetHongBaoNum(Count);
                        break;
                }
            }

        }

        /// <summary>
        /// Turns a count into badge text. For example, 150 becomes "99", 7 becomes "7", and 0 or a
        /// negative value clears the text. The text object's visibility is left as it is.
        /// </summary>
        void SetHongBaoNum(int Count)
        {
            if (mHongBaoNum == null)
            {
                return;
            }
            if (Count > 0)
            {
                if (Count > 99)
                {
                    Count = 99;
                }
                mHongBaoNum.text = Count.ToString();
            }
            else
            {
                mHongBaoNum.text = string.Empty;
            }
        }

        /// <summary>
        /// Uses the same rule as SetHongBaoNum for the battle-report badge: capped at 99, and blank
        /// when not positive.
        /// </summary>
        void SetBattleNum(int Count)
        {
            if (BattleReportNum == null)
            {
                return;
            }
            if (Count > 0)
            {
                if (Count > 99)
                {
                    Count = 99;
                }
                BattleReportNum.text = Count.ToString();
            }
            else
            {
                BattleReportNum.text = string.Empty;
            }
        }

        /// <summary>
        /// Reads the current red-point state for each badge when the part starts. The mail flag
        /// goes through ShowMailRedpoint, which also requires unread mail. The army badge is set
        /// hidden without any query, and the red-packet result shows or hides the whole button.
        /// </summary>
        private void InitRedPoint()
        {
            bool bResult = false;
            API.RedPoint.GetRedResult(RedPointType.RED_TYPE_GUILD, ref bResult);
            mGuildRedPoint.SetActive(bResult);

            bool bTaskResult = false;
            API.RedPoint.GetRedResult(RedPointType.RED_TYPE_TASK, ref bTaskResult);
            SetTaskRedPoint(bTaskResult);

            bool bMailResult = false;
            API.RedPoint.GetRedResult(RedPointType.RED_TYPE_MAIL, ref bMailResult);

            ShowMailRedpoint(bMailResult);

            bool bGuildResult = false;
            API.RedPoint.GetRedResult(RedPointType.RED_TYPE_GUILD, ref bGuildResult);
            mGuildRedPoint.SetActive(bGuildResult);

            int battleReportNum = API.RedPoint.GetRedNum(RedPointType.RED_TYPE_BATTLEREPORT);
            SetBattleNum(battleReportNum);

            bool bBattleResult = false;
            API.RedPoint.GetRedResult(RedPointType.RED_TYPE_BATTLEREPORT, ref bBattleResult);
            mBattleReportRedPoint.SetActive(bBattleResult);

            bool bArmyResult = false;
            // bArmyResult is never filled from the red-point service, so this always hides the
            // army badge.
            mArmyRedPoint.SetActive(bArmyResult);

            bool bHeroResult = false;
            API.RedPoint.GetRedResult(RedPointType.RED_TYPE_HERO, ref bHeroResult);
            mHeroRedPoint.SetActive(bHeroResult);

            bool bHongBaoResult = false;
            API.RedPoint.GetRedResult(RedPointType.RED_TYPE_HBGIFT, ref bHongBaoResult);
            mHongBaoRedPoint.gameObject.SetActive(bHongBaoResult);

            int hongbaoNum = API.RedPoint.GetRedNum(RedPointType.RED_TYPE_HBGIFT);
            SetHongBaoNum(hongbaoNum);
        }

        /// <summary>
        /// Hides the task and mail buttons when their game function switches are off, then lays out
        /// the row again so the visible buttons stay packed together.
        /// </summary>
        void InitButtonFuncState()
        {
            mbtnTask.gameObject.SetActive(API.GameFunc.GetGameFuncSate(SWITCH_FUNCTION.SWITCH_FUNCTION_TASK));
            mbtnMail.gameObject.SetActive(API.GameFunc.GetGameFuncSate(SWITCH_FUNCTION.SWITCH_FUNCTION_MAIL));
            horizontalLayout.SetLayoutHorizontal();
        }

        /// <summary>
        /// Payload index 0 holds the type and index 1 the new flag. PUB changes are accepted and
        /// ignored, and types with no case, such as army, leave the HUD unchanged.
        /// </summary>
        private void OnRedPointChange(ObjectEvent oEvent)
        {
            if (oEvent != null && oEvent.data.GetCount() > 0)
            {
                RedPointType type = (RedPoint.RedPointType)oEvent.data.GetInt(0);
                bool isRed = oEvent.data.GetBool(1);
                switch (type)
                {
                    case RedPointType.RED_TYPE_TASK:
                        {
                            SetTaskRedPoint(isRed);
                        }
                        break;
                    case RedPointType.RED_TYPE_MAIL:
                        {
                            ShowMailRedpoint(isRed);
                        }
                        break;
                    case RedPointType.RED_TYPE_PUB:
                        {

                        }
                        break;
                    case RedPointType.RED_TYPE_GUILD:
                        {
                            mGuildRedPoint.SetActive(isRed);
                        }
                        break;
                    case RedPointType.RED_TYPE_BATTLEREPORT:
                        {
                            mBattleReportRedPoint.SetActive(isRed);
                        }
                        break;
                    case RedPointType.RED_TYPE_HERO:
                        mHeroRedPoint.SetActive(isRed);
                        break;
                    case RedPointType.RED_TYPE_HBGIFT:
                        // For red packets, the flag controls the whole button rather than a badge
                        // on it.
                        mHongBaoRedPoint.gameObject.SetActive(isRed);
                        break;
                }
            }
        }

        void SetTaskRedPoint(bool hasRed)
        {
            worldtaskRedPoint.SetActive(hasRed);

        }

        /// <summary>
        /// Refreshes state each time the part is shown. The task badge is taken from
        /// TaskDataService when that service is running, which overrides the red-point value. The
        /// guild title and city label are refreshed only while AllianceService is running.
        /// </summary>
        public override void OnShow(bool isWorldScene)
        {
            base.OnShow(isWorldScene);
            if (API.DataService.StateRunning<TaskDataService>())
            {
                TaskDataService dtService = API.DataService.Get<TaskDataService>();
                if (dtService != null)
                {
                    SetTaskRedPoint(dtService.GetRedPoint());
                }
            }

            if (API.DataService.StateRunning<AllianceService>())
            {
                if (mAllianceType != null)
                {
                    mAllianceType.text = API.DataService.Get<AllianceService>().GuildTitleName;
                }
                SetMainCityText();
            }
        }

        /// <summary>
        /// Sets the city button label from the scene. In the world scene it shows the "enter" text;
        /// in the main-city scene it shows the "leave" text, or the sub-city "leave" text when
        /// bMainCity is false. Any other scene, or a stopped MainCitySceneService, leaves the label
        /// unchanged.
        /// </summary>
        void SetMainCityText()
        {
            if (API.Scene.CurSceneType == SceneManager.SceneType.MainScene)
            {
                mlbMainCity.text = API.Text.GetUIString("UI_Main_Func_In");

            }
            else if (API.Scene.CurSceneType == SceneManager.SceneType.MainCityScene)
            {
                if (API.SceneService.StateRunning<MainCitySceneService>())
                {
                    if (API.SceneService.Get<MainCitySceneService>().bMainCity)
                    {
                        mlbMainCity.text = API.Text.GetUIString("UI_Main_Func_Out");
                    }
                    else
                    {
                        mlbMainCity.text = API.Text.GetUIString("UI_Main_Func_Out_SubCity");
                    }

                }
            }
        }

        /// <summary>
        /// Ignores the event payload and queries the mail red point again, so the badge matches the
        /// service rather than the event.
        /// </summary>
        private void OnChangeMail(ObjectEvent oEvent)
        {
            bool bResult = false;
            API.RedPoint.GetRedResult(RedPointType.RED_TYPE_MAIL, ref bResult);
            ShowMailRedpoint(bResult);
        }

        /// <summary>
        /// Shows the badge only when the flag is set and MailDataService reports unread mail. For
        /// example, a true flag with 0 unread hides the badge and count, and with 4 unread shows
        /// "4". If the service is not running, nothing changes.
        /// </summary>
        private void ShowMailRedpoint(bool bFlag)
        {
            if (!API.DataService.StateRunning<MailDataService>())
            {
                return;
            }
            int UnreadCount = API.DataService.Get<MailDataService>().GetUnreadMailCount();
            bFlag = bFlag && UnreadCount > 0;
            if (mObjMailRedpoint != null)
            {
                mObjMailRedpoint.SetActive(bFlag);
            }
            if (UnreadMailNum != null)
            {
                UnreadMailNum.gameObject.SetActive(bFlag);
                if (bFlag)
                {
                    UnreadMailNum.text = API.DataService.Get<MailDataService>().GetUnreadMailCount().ToString();
                }
            }
        }

        /// <summary>
        /// Entry point for a new battle report. Reports whose mBrrColDate lags the server timestamp
        /// by more than mDestoryTime are dropped.
        /// </summary>
        public void ShowReportTip(BattleReportUnit unitData)
        {
            if (unitData == null)
            {
                return;
            }
            if (API.GameTime.GetServerTimestamp - unitData.mBrrColDate > mDestoryTime)
            {
                return;
            }
            // InOutScreen returns false only for a tile that has a container and is on screen, so
            // only on-screen reports schedule the delayed Fight_Result event.
            if (!InOutScreen(unitData.mBrrColPosX, unitData.mBrrColPosY))
            {
                string sTimerName = API.StringHelper.StringBuilder(mShowFightResultTimer
                    , unitData.mBrrColPosX.ToString(), unitData.mBrrColPosY.ToString());
                // Replacing an existing timer for the same tile means several reports there within
                // 0.2 seconds result in one send, carrying the last report.
                if (Helper.Timer.IsHaveTimer(sTimerName))
                {
                    Helper.Timer.DestroyTimer(sTimerName);
                }
                VarStore paramvarStore = VarStore.CreateVarStore();
                paramvarStore.AddObject(unitData);
                Helper.Timer.CreateNormalTimer(sTimerName, 0.2f, SendFightRltTimerHandler, paramvarStore);
            }

            // The preview setting gates only the pop-up; the Fight_Result timer above has already
            // been scheduled either way.
            if (!API.Setting.ShowReportPreview)
            {
                return;
            }

            this.mBattleUnitQueue.Enqueue(unitData);

            if (mGameobjReportTip != null)
            {
                mGameobjReportTip.SetActive(true);
            }

            // When the pop-up is in, the report is shown now. When it is moving or out, a single
            // repeating timer shows one queued report every 0.3 seconds until the queue is empty.
            switch (mTipTweenState)
            {
                case TipTweenState.In:
                    ProcessBattleUnitTimer(null);
                    break;
                case TipTweenState.Moving:
                case TipTweenState.Out:
                    {
                        if (!Helper.Timer.IsHaveTimer(mReportTipDequeueTimer))
                        {
                            Helper.Timer.CreateRepeatTimer(mReportTipDequeueTimer, 0.3f, ProcessBattleUnitTimer, null);
                        }
                    }
                    break;
            }

            if (mReportTipTween != null)
            {
                // The forward slide starts only from the In state; further reports that arrive
                // while moving or out just update the contents.
                if (mTipTweenState == TipTweenState.In)
                {
                    mReportTipTween.enabled = true;
                    mReportTipTween.PlayForward();
                    mTipTweenState = TipTweenState.Moving;
                }
            }
        }

        /// <summary>
        /// A finished tween whose object sits exactly at the from position counts as In, and any
        /// other position counts as Out. Nothing changes if the tween, the pop-up or from is
        /// missing.
        /// </summary>
        private void OnReportTipTweenFinished()
        {
            if (mReportTipTween != null && mGameobjReportTip != null && mReportTipTween.from != null)
            {
                if (mGameobjReportTip.transform.position == mReportTipTween.from.position)
                {
                    mTipTweenState = TipTweenState.In;
                }
                else
                {
                    mTipTweenState = TipTweenState.Out;
                }
            }
        }

        /// <summary>
        /// Takes the oldest queued report and copies it into fightData and the pop-up widgets, then
        /// restarts the hide timer. It is called directly with null from ShowReportTip and as the
        /// repeating timer's callback, and it stops that timer once the queue is empty.
        /// </summary>
        private void ProcessBattleUnitTimer(VarStore varStore)
        {
            if (this.mBattleUnitQueue == null)
            {
                return;
            }
            BattleReportUnit unit = this.mBattleUnitQueue.Dequeue();
            if (unit != null)
            {
                fightData.x = unit.mBrrColPosX;
                fightData.y = unit.mBrrColPosY;
                fightData.type = (int)unit.mBattleType;
                fightData.level = unit.mConstructLevel;
                fightData.reportId = unit.mstrBrrColUid;
                if (mImageReportResult != null)
                {
                    string strResultSprit = string.Empty;
                    // The result image shifts with the win count. A count over 9 (two digits)
                    // places it at -62, 1 to 9 at -50, and 0 at -8, where the result sprite comes
                    // from mBrrColResult instead of the win sprite.
                    if (unit.mWinCount > 0)
                    {
                        if (unit.mWinCount > 9)
                        {
                            mImageReportResult.rectTransform.anchoredPosition = new Vector2(-62f, mImageReportResult.rectTransform.anchoredPosition.y);
                        }
                        else
                        {
                            mImageReportResult.rectTransform.anchoredPosition = new Vector2(-50f, mImageReportResult.rectTransform.anchoredPosition.y);
                        }
                        strResultSprit = BattleReportUnit.ResultSpritName(FightResultType.Win);
                    }
                    else
                    {
                        mImageReportResult.rectTransform.anchoredPosition = new Vector2(-8f, mImageReportResult.rectTransform.anchoredPosition.y);
                        strResultSprit = BattleReportUnit.ResultSpritName((FightResultType)unit.mBrrColResult);
                    }

                    API.UITools.SetRawImage(mImageReportResult, ResourceDefine.LanguageTexPath,
                        strResultSprit, "default");
                }
                if (mlbReportPos != null)
                {
                    string sLocal = API.Text.GetUIString
                       ("UIBattleReport_Area", unit.GetLandType(), unit.mConstructLevel);

                    mlbReportPos.text = API.StringHelper.StringBuilder
                       (sLocal, API.Text.GetUIString("UICollect1", unit.mBrrColPosX, unit.mBrrColPosY));
                }
                if (mLeftHero != null && mRightHero != null)
                {
                    General leftGeneral = new General();
                    leftGeneral.strID = unit.mstrBrrColRoleCmdr;
                    leftGeneral.nLevel = unit.mBrrColRoleCmdrLevel;
                    leftGeneral.nColor = unit.mBrrColRoleCmdrRankLevel;
                    leftGeneral.nCharacterSuitID = unit.mstrBrrColRoleSuitID;
                    General rightGenral = new General();
                    rightGenral.strID = unit.mstrBrrColEnemyCmdr;
                    rightGenral.nLevel = unit.mBrrColEnemyCmdrLevel;
                    rightGenral.nColor = unit.mBrrColEnemyCmdrRankLevel;
                    rightGenral.nCharacterSuitID = unit.mstrBrrColEnemySuitID;
                    mLeftHero.SetData(leftGeneral, true);
                    mRightHero.SetData(rightGenral, true);
                    // Grays portraits by result value. 1 grays the right one only, 0 grays
                    // neither, 3 grays both, and any other value grays the left one only.
                    if (unit.mBrrColResult == 1)
                    {
                        mLeftHero.SetGray(false);
                        mRightHero.SetGray(true);
                    }
                    else if (unit.mBrrColResult == 0)
                    {
                        mLeftHero.SetGray(false);
                        mRightHero.SetGray(false);
                    }
                    else if (unit.mBrrColResult == 3)
                    {
                        mLeftHero.SetGray(true);
                        mRightHero.SetGray(true);
                    }
                    else
                    {
                        mLeftHero.SetGray(true);
                        mRightHero.SetGray(false);
                    }
                }

                if (mlbNumTxt != null)
                {
                    // The win count is always written, but the number shows only when it is above
                    // zero.
                    mlbNumTxt.Num = unit.mWinCount;
                    mlbNumTxt.gameObject.SetActive(unit.mWinCount > 0);
                }

                // Restarting the one-shot timer keeps the pop-up out for mDestoryTime after the
                // latest report before ReportTipShow slides it back.
                if (Helper.Timer.IsHaveTimer(mReportTipTweenTimer))
                {
                    Helper.Timer.DestroyTimer(mReportTipTweenTimer);
                }
                Helper.Timer.CreateNormalTimer(mReportTipTweenTimer, mDestoryTime, ReportTipShow, null);
            }
            if (mBattleUnitQueue.Count == 0)
            {
                Helper.Timer.DestroyTimer(mReportTipDequeueTimer);
            }
        }

        /// <summary>
        /// Looks up a hero's localized name by id, and returns an empty string when the serializer
        /// or the hero entry is missing.
        /// </summary>
        string GetHeroName(string id)
        {
            HeroSerializer heroSerializer = API.Serial.GetSerializer<HeroSerializer>();
            if (heroSerializer != null)
            {
                HeroInfo info = heroSerializer.GetHeroInfoByHeroId(id);
                if (info != null)
                {
                    return API.Text.GetNameString(info.Name);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Timer callback scheduled by ShowReportTip; it reads the report stored at index 0 of the
        /// timer's parameters and sends it.
        /// </summary>
        private void SendFightRltTimerHandler(VarStore varStore)
        {
            if (varStore == null)
            {
                return;
            }
            BattleReportUnit unit = varStore.GetObject(0) as BattleReportUnit;
            if (unit != null)
            {
                SendFightRlt(unit);
            }
        }

        /// <summary>
        /// 向主界面推送战报公告数据
        /// </summary>
        private void SendFightRlt(BattleReportUnit unitData)
        {
            if (unitData == null)
            {
                return;
            }
            // Listeners of Fight_Result read the values by position in this order: result, x, y,
            // construct type, level, report uid, army id, then a false flag.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(unitData.mBrrColResult);
            varStore.AddInt(unitData.mBrrColPosX);
            varStore.AddInt(unitData.mBrrColPosY);
            varStore.AddInt((int)unitData.mConstructType);
            varStore.AddInt(unitData.mConstructLevel);
            varStore.AddString(unitData.mstrBrrColUid);
            varStore.AddString(unitData.ArmyID);
            varStore.AddBool(false);
            API.Event.Send(EventDefine.Fight_Result, varStore);
        }

        /// <summary>
        /// Returns true when no top container exists for the tile (the coordinates are cast to
        /// short) or when that container is off screen. A false result therefore means the tile is
        /// visible.
        /// </summary>
        private bool InOutScreen(int x, int y)
        {
            GameObject node = WorldMapManager.Instance.GetTopContainer((short)x, (short)y);
            if (node == null)
            {
                return true;
            }
            if (API.Tools.IsOutScreen(node.transform))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Callback of the hide timer. It plays the tween backwards, and when that finishes the
        /// finish handler marks the state In.
        /// </summary>
        private void ReportTipShow(VarStore varStore)
        {
            if (mReportTipTween != null)
            {
                mReportTipTween.PlayReverse();
            }
        }

        /// <summary>
        /// Forces the UISprite stored at index 0 to update, then destroys its game object
        /// immediately; the parameter must hold a UISprite.
        /// </summary>
        private void ReportResultShow(VarStore varStore)
        {
            if (varStore != null)
            {
                UISprite sp = varStore.GetObject(0) as UISprite;
                sp.FourceUpdate();
                GameObject.DestroyImmediate(sp.gameObject);
            }
        }

        // 跳转到战报对应坐标
        private void ReportGoto()
        {
            // A position of (0, 0) means no report has been shown yet, so the click does nothing.
            if (fightData.x == 0 && fightData.y == 0)
            {
                return;
            }

            // In the main-city scene the jump becomes a Scene_Switch event with a leading 2 and
            // the coordinates; elsewhere the world map pans to the tile directly.
            if (API.Scene.CurSceneType == SceneManager.SceneType.MainCityScene)
            {
                VarStore ev = VarStore.CreateVarStore();
                ev.AddInt(2);
                ev.AddInt(fightData.x);
                ev.AddInt(fightData.y);
                API.Event.Send(EventDefine.Scene_Switch, ev);
            }
            else
            {
                WorldMapManager.Instance.OnWorldMapGotoPos(fightData.x, fightData.y, true);
            }
        }

        /// <summary>
        /// One-shot handler: it pans the world map to the stored report position, then unsubscribes
        /// itself so it runs only once per subscription.
        /// </summary>
        private void OnEffectPlayCompleteReverse(ObjectEvent oEvent)
        {
            WorldMapManager.Instance.OnWorldMapGotoPos(fightData.x, fightData.y, true);
            API.Event.Remove(EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayCompleteReverse);
        }

        /// <summary>
        /// Builds a minimal report from fightData, owned by the current role with source type 0,
        /// and opens the overview panel. The panel's parameters are the open data followed by the
        /// report, in that order.
        /// </summary>
        private void ShowReportPanel()
        {
            if (fightData == null)
            {
                return;
            }
            VarStore varStore = new VarStore();
            BattleReportUnit unitData = new BattleReportUnit();
            unitData.playerID = API.Role.UniqueId;
            unitData.mBrrSourceType = 0;
            unitData.mstrBrrColUid = fightData.reportId;
            unitData.mBrrColPosX = fightData.x;
            unitData.mBrrColPosY = fightData.y;
            unitData.mBrrColResult = (int)fightData.fightResult;
            FightTurnSceneData data = new FightTurnSceneData(FightTurnSceneData.OpenType.OverView, ReportFrom.MainTips);
            varStore.AddObject(data);
            varStore.AddObject(unitData);
            API.UIService.Open<BattleOverViewPanelService>(varStore);
        }

        /// <summary>
        /// Hides the pop-up without changing mTipTweenState, the queue or any running timer.
        /// </summary>
        private void DisShowReportTip()
        {
            mGameobjReportTip.SetActive(false);
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// The event subscriptions are removed first, then each click listener still present is
        /// removed and its field cleared. The base cleanup runs last.
        /// </summary>
        public override void OnDestroy()
        {
            API.Event.Remove(EventDefine.OnRedPointChange, OnRedPointChange);
            API.Event.Remove(EventDefine.RedPointNumChange, OnRedPointNumChange);
            API.Event.Remove(EventDefine.MailRecord_Change, OnChangeMail);
            if (mbtnMail != null)
            {
                mbtnMail.onClick.RemoveListener(OnClickMain);
                mbtnMail = null;
            }

            if (mbtnBag != null)
            {
                mbtnBag.onClick.RemoveListener(OnClickBag);
                mbtnBag = null;
            }

            if (mbtnTask != null)
            {
                mbtnTask.onClick.RemoveListener(OnClickTask);
                mbtnTask = null;
            }

            if (mbtnCorrd != null)
            {
                mbtnCorrd.onClick.RemoveListener(OnClickCorrd);
                mbtnCorrd = null;
            }

            if (mbtnGoMainCity != null)
            {
                mbtnGoMainCity.onClick.RemoveListener(OnClickCity);
                mbtnGoMainCity = null;
            }

            if (mbtnReport != null)
            {
                mbtnReport.onClick.RemoveListener(OnClickReport);
                mbtnReport = null;
            }

            if (mbtnSkill != null)
            {
                mbtnSkill.onClick.RemoveListener(OnClickSkill);
                mbtnSkill = null;
            }

            if (mArmyBtn != null)
            {
                mArmyBtn.onClick.RemoveListener(OnClickArmy);
                mArmyBtn = null;
            }

            if (mBtnRank != null)
            {
                mBtnRank.onClick.RemoveListener(OnClickRank);
                mBtnRank = null;
            }

            if (mbtnReportPosButton != null)
            {
                mbtnReportPosButton.onClick.RemoveListener(ReportGoto);
                mbtnReportPosButton = null;
            }

            if (mbtnReportShowPanel != null)
            {
                mbtnReportShowPanel.onClick.RemoveListener(ShowReportPanel);
                mbtnReportShowPanel = null;
            }

            if (mbtnReportArrow != null)
            {
                mbtnReportArrow.onClick.RemoveListener(DisShowReportTip);
                mbtnReportArrow = null;
            }
            if (mReportTipTween != null)
            {
                mReportTipTween = null;
            }
            if (mArenaBtn != null)
            {
                mArenaBtn.onClick.RemoveListener(OnClickArena);
                mArenaBtn = null;
            }

            if(mHongBaoRedPoint != null)
            {
                mHongBaoRedPoint.onClick.RemoveListener(OnclikHongBaoHanlder);
                mHongBaoRedPoint = null;
            }
            base.OnDestroy();
        }

        #endregion

        #region NEW_METHOD

        /// <summary>
        /// Opens the alliance battle panel from the attack tip.
        /// </summary>
        private void OnClickAliReportTip()
        {
            API.UIService.Open<AllianceBattlePanelService>(null);
        }

        /// <summary>
        /// Clicks do not open panels here; they are sent as bubble events for the parent main panel
        /// to handle.
        /// </summary>
        void OnClickMain()
        {
            BubbleEvent oEvent = new BubbleEvent(MainPanel.CLICK_MAIL, null);
            DispatchEvent(oEvent);
        }

        void OnClickBag()
        {
            BubbleEvent oEvent = new BubbleEvent(MainPanel.CLICK_BAG, null);
            DispatchEvent(oEvent);
        }

        void OnClickInnerBag()
        {
            BubbleEvent oEvent = new BubbleEvent(MainPanel.CLICK_INNER_BAG, null);
            DispatchEvent(oEvent);
        }

        /// <summary>
        /// The task click event carries a single int 0 as its parameter.
        /// </summary>
        void OnClickTask()
        {
            VarStore store = VarStore.CreateVarStore();
            store.AddInt(0);
            BubbleEvent oEvent = new BubbleEvent(MainPanel.CLICK_TASK, store);
            DispatchEvent(oEvent);
        }

        void OnClickInnerCityTask()
        {
            VarStore store = VarStore.CreateVarStore();
            store.AddInt(0);
            BubbleEvent oEvent = new BubbleEvent(MainPanel.CLICK_TASK, store);
            DispatchEvent(oEvent);
        }

        void OnClickCorrd()
        {
            BubbleEvent oEvent = new BubbleEvent(MainPanel.CLICK_ALLIANCE, null);
            DispatchEvent(oEvent);
        }

        /// <summary>
        /// In the world scene the click raises CLICK_CITY and plays the enter sound; in the
        /// main-city scene it raises CLICK_INNER_CITY and plays the leave sound. Other scenes do
        /// nothing.
        /// </summary>
        void OnClickCity()
        {
            if(API.Scene.CurSceneType == SceneManager.SceneType.MainScene)
            {
                BubbleEvent oEvent = new BubbleEvent(MainPanel.CLICK_CITY, null);
                DispatchEvent(oEvent);

                API.Sound.PlayUIAudio("ui_button_enter_city");
            }
            else if(API.Scene.CurSceneType == SceneManager.SceneType.MainCityScene)
            {
                BubbleEvent oEvent = new BubbleEvent(MainPanel.CLICK_INNER_CITY, null);
                DispatchEvent(oEvent);
                API.Sound.PlayUIAudio("ui_button_leave_city");
            }

        }

        void OnClickReport()
        {
            BubbleEvent oEvent = new BubbleEvent(MainPanel.CLICK_REPORT, null);
            DispatchEvent(oEvent);
        }

        void OnClickSkill()
        {
        }

        void OnClickArmy()
        {
            BubbleEvent oEvent = new BubbleEvent(MainPanel.CLICK_ARMY, null);
            DispatchEvent(oEvent);
        }

        void OnClickArena()
        {
            BubbleEvent oEvent = new BubbleEvent(MainPanel.CLICK_ARENA, null);
            DispatchEvent(oEvent);
        }

        void OnClickRank()
        {
            BubbleEvent oEvent = new BubbleEvent(MainPanel.CLICK_RANK, null);
            DispatchEvent(oEvent);
        }

        void OnClickCityInnerCity()
        {
            BubbleEvent oEvent = new BubbleEvent(MainPanel.CLICK_INNER_CITY, null);
            DispatchEvent(oEvent);
        }

        void OnClickGMHandler()
        {
            BubbleEvent oEvent = new BubbleEvent(MainPanel.CLICK_INNER_GM, null);
            DispatchEvent(oEvent);
        }

        /// <summary>
        /// Shows the alliance attack tip when the count is positive, and its number only when above
        /// one. For example, 1 shows the tip without a number and 5 shows "5". The text is written
        /// in every case.
        /// </summary>
        public void OnGuildAttacted(int guildAttacted)
        {
            mAlliBtnReportTip.gameObject.SetActive(guildAttacted > 0);
            mAlliReportText.gameObject.SetActive(guildAttacted > 1);
            mAlliReportText.text = guildAttacted.ToString();
        }

        #endregion
    }
}
