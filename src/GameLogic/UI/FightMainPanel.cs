/*
 * Drives the battle playback overlay. OnStart wires its buttons and labels once. OnShow takes a
 * BattleReportUnit from the VarStore and fills in both sides' names, alliance, formation and troop
 * bars from it. The battle owner then pushes updates through SetTimeCount, ChangeTeamCount,
 * SetSpeed, BeginFight and ShowResult, while each button click becomes a UIEvent carrying one of
 * the FightScene_ ids for the owner to handle. mBattleInfo is shared state: InitTeamCount and
 * ShowResult read it, so Reset must have stored a report first. For some live battles the finish
 * button is locked behind a short named countdown timer.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

using Civilization.Core.Helpers;
using Civilization.Core.Timer;
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.Core;
using Civilization.GameLogic;
using Civilization.GameLogic.Service;

using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 战斗主界面
    /// </summary>
    public class FightMainPanel : IPanel
    {
		/// <summary>
		/// Event ids sent through DispatchEvent by the click handlers; both the back button and the
		/// result button send FightScene_StopWar, so a listener cannot tell those two clicks apart.
		/// </summary>
		public const int FightScene_StopWar = 1000;
        public const int FightScene_ShowTeamName = 1001;
		public const int FightScene_AddSpeed = 1002;
		public const int FightScene_SlowSpeed = 1003;
        public const int FightScene_PauseWar = 1004; 
		/// <summary>
		/// Name under which the finish-button countdown is registered with Helper.Timer; BeginFight
		/// and DelayEnableFinishBtnHandler look up and destroy the timer by this name.
		/// </summary>
		private const string DELAYENABLEFINISHBTNHANDLER = "DelayEnableFinishBtnHandler";

        private Button mbtnFightResult;
        private Button mBackBtn;
        private CText mBackBtnTxt;
        private CImage mResult;

        //胜负条
        private int mTeamCount_Left, mTeamMax_Left;
        /// <summary>
        /// The left side is the report's own role and the right side is the enemy; InitTeamCount
        /// sets both the max and current counts, ChangeTeamCount sets only the current ones, and
        /// Refresh draws them.
        /// </summary>
        private Slider mPowerSlider_Left;
        private CText mPowerText_Left;
        private CText mPlayerName_Left;
        private GameObject mAllianceObj_Left;
        private CText mAllianceName_Left;
        private CText mFormationName_Left;

        private int mTeamCount_Right, mTeamMax_Right;
        private Slider mPowerSlider_Right;
        private CText mPowerText_Right;
        private CText mPlayerName_Right;
        private GameObject mAllianceObj_Right;
        private CText mAllianceName_Right;
        private CText mFormationName_Right;


        private CText mTimerText;                           //计时器

        /// <summary>
        /// Report currently shown, taken from slot 0 of the VarStore in Reset; it stays set when
        /// OnShow runs without a store, so later calls reuse the previous report.
        /// </summary>
        private BattleReportUnit mBattleInfo;

        private Button btnShowName;
        private Button btnSpeed;
        private Button btnSlow;
        private CButton mPauseBtn;

        private CText labSpeed;

        private CText txtShowName;
        private Transform mSubViewTrans;

		/// <summary>
		/// Set by Reset when the battle qualifies for the locked finish button; BeginFight starts
		/// the countdown timer only while this is true.
		/// </summary>
		private bool mbShowCountDownOnFinishBtn;
		/// <summary>
		/// Countdown length given to the timer and shown in the first label, so the button first
		/// reads the end text followed by (5).
		/// </summary>
		private const int mStopCoolDownCount = 5;//战斗播放开始多久后可以停止

        public FightMainPanel()
            : base("FightMainPanel", true)
        {

        }

        /// <summary>
        /// Looks up every widget by its path under the panel and hooks the click listeners once;
        /// the speed buttons and label start hidden, and the speed label is primed from the
        /// Battle_Default_Speed game config string.
        /// </summary>
        public override void OnStart()
        {
            mSubViewTrans = GetChild<Transform>("SubView");

            mbtnFightResult = GetChild<Button>("btnFightResult");
            mbtnFightResult.onClick.AddListener(OnClickDetail);

            mBackBtn = GetChild<Button>("SubView/Back");
            mBackBtn.onClick.AddListener(OnClickBackHandler);
            mBackBtnTxt = GetChild<CText>("SubView/Back/txt");

            btnShowName = GetChild<Button>("SubView/btnShowName");
            btnShowName.onClick.AddListener(OnClickShowTeamName);

            btnSpeed = GetChild<Button>("btnSpeed");
            btnSpeed.onClick.AddListener(OnClickAddSpeedHandler);
            btnSpeed.gameObject.SetActive(false);

            btnSlow = GetChild<Button>("btnSlow");
            btnSlow.onClick.AddListener(OnClickSlowSpeedHandler);
            btnSlow.gameObject.SetActive(false);

            txtShowName = GetChild<CText>("SubView/btnShowName/Text");

            labSpeed = GetChild<CText>("labSpeed");
            labSpeed.gameObject.SetActive(false);

            
            
            mPowerSlider_Left = GetChild<Slider>("SubView/Title/LeftArmy/Power/PowerSlider");
            mPowerText_Left = GetChild<CText>("SubView/Title/LeftArmy/Power/PowerText");

            mPlayerName_Left = GetChild<CText>("SubView/Title/LeftArmy/Name/PlayerName/PowerText");
            mAllianceObj_Left = GetChild("SubView/Title/LeftArmy/Name/AlliedName");
            mAllianceName_Left = GetChild<CText>("SubView/Title/LeftArmy/Name/AlliedName/PowerText");
            mFormationName_Left = GetChild<CText>("SubView/Title/LeftArmy/Formation/FormationName/PowerText");

            


            mPowerSlider_Right = GetChild<Slider>("SubView/Title/RightArmy/Power/PowerSlider");
            mPowerText_Right = GetChild<CText>("SubView/Title/RightArmy/Power/PowerText");

            mPlayerName_Right = GetChild<CText>("SubView/Title/RightArmy/Name/PlayerName/PowerText");
            mAllianceObj_Right = GetChild("SubView/Title/RightArmy/Name/AlliedName");
            mAllianceName_Right = GetChild<CText>("SubView/Title/RightArmy/Name/AlliedName/PowerText");
            mFormationName_Right = GetChild<CText>("SubView/Title/RightArmy/Formation/FormationName/PowerText");
            


            mTimerText = GetChild<CText>("SubView/Title/Time");

           

            mResult = GetChild<CImage>("Result");
            // The result image is optional and stays hidden until ShowResult.
            if (mResult != null)
            {
                mResult.gameObject.SetActive(false);
            }
			SetSpeed(API.StringHelper.FloatParse (API.Text.GetGameConfigString ("Battle_Default_Speed"),0));
        }

		public override void OnShow(VarStore varstore)
        {
            base.OnShow(varstore);

            // Reset runs only for a non-null store, so showing again without data keeps the
            // earlier report and widget state; SwitchShow runs on every show so the SubView
            // follows the current ShowBattleUI setting.
            if (varstore != null)
            {
                this.Reset(varstore);
            }

            SwitchShow();
        }

        public void SwitchShow()
        {
            mSubViewTrans.gameObject.SetActive(API.Setting.ShowBattleUI);
        }

        /// <summary>
        /// 重置
        /// </summary>
        /// <param name="varStore"></param>
        public void Reset(VarStore varStore)
        {
            // Restores the buttons that a previous ShowResult may have hidden and hides the result
            // image before the new report is read.
            if (btnShowName != null)
            {
                btnShowName.gameObject.SetActive(true);
            }

            if (mBackBtn != null)
            {
                mBackBtn.gameObject.SetActive(true);
            }

            if (mResult != null)
            {
                mResult.gameObject.SetActive(false);
            }

            //血条
            if (varStore != null)
            {
                mBattleInfo = varStore.GetObject(0) as BattleReportUnit;
            }

            // Without a report nothing else can be filled in, so the labels keep their old text.
            if (mBattleInfo == null)
                return;

            // The toggle label names the action a click will perform: ShowName while names are
            // hidden, HideName while they are shown.
            if (API.Setting.ShowBattleNameState == false)
            {
                txtShowName.text = API.Text.GetUIString("UIBattleReport_ShowName");
            }
            else
            {
                txtShowName.text = API.Text.GetUIString("UIBattleReport_HideName");
            }

            // The bars start full, because the report's soldier sums become both the max and the
            // current counts.
            InitTeamCount(mBattleInfo.mBrrColRoleSolidersSum, mBattleInfo.mBrrColEnemySolidersSum);

            //时间
            SetTimeCount(0);

            //判断是否出阵国战
            if (mBattleInfo.challengeType == ChallengeType.CHALLENGE_GENERAL &&
                mBattleInfo.mBattleType == BattleType.BT_YANWU &&
                Mathf.Abs(API.GameTime.GetServerTimestamp + 3 - mBattleInfo.mBrrColDate) < 5   //差值小于5s                  
                )
            {
                // The locked finish button applies only to a general challenge of type BT_YANWU
                // whose report date lies in a narrow window around server time: |now + 3 - date| <
                // 5 holds for now - 2 < date < now + 8, so with now at 100 a date of 101 qualifies
                // and a date of 96 does not.
                mbShowCountDownOnFinishBtn = true;
				// Shows the label at the full count with the button disabled right away, before
				// BeginFight starts the timer.
				DelayEnableFinishBtnHandler(mStopCoolDownCount, null);
            }
            else
            {
                // Otherwise BeginFight starts no countdown.
                mbShowCountDownOnFinishBtn = false;
            }
        }

        /// <summary>
        /// 开始战斗
        /// </summary>
        public void BeginFight()
        {
            //判断是否出阵国战，出阵的话那么战斗开始时显示结束按钮，并倒计时，否则直接显示
            if (mbShowCountDownOnFinishBtn)
            {
                // Any timer left from an earlier BeginFight is destroyed first, so only one timer
                // exists under the shared name.
                if (Helper.Timer.IsHaveTimer(DELAYENABLEFINISHBTNHANDLER))
                {
                    Helper.Timer.DestroyTimer(DELAYENABLEFINISHBTNHANDLER);
                }
				DelayEnableFinishBtnHandler(mStopCoolDownCount, null);
				// Registers a count timer with this handler as its callback; the handler unlocks
				// the button once it is called with a count of zero or less.
				Helper.Timer.CreateCountTimer(DELAYENABLEFINISHBTNHANDLER, mStopCoolDownCount, DelayEnableFinishBtnHandler);
            }
        }

        private void DelayEnableFinishBtnHandler(int c, VarStore var)
        {
            // Once OnDestroy has cleared the button, the timer is stopped so it no longer calls
            // into this panel.
            if (mBackBtn == null || mBackBtnTxt == null)
            {
                Helper.Timer.DestroyTimer(DELAYENABLEFINISHBTNHANDLER);
                return;
            }

            // At zero or below, the plain end text is shown and the button unlocks; above zero,
            // the count is appended in parentheses and the button stays locked.
            if (c <= 0)
            {
                mBackBtnTxt.text = API.Text.GetUIString("UIBattleReport_End");
                mBackBtn.interactable = true;
            }
            else
            {
                mBackBtnTxt.text = API.StringHelper.StringBuilder(API.Text.GetUIString("UIBattleReport_End"), "(", c, ")");
                mBackBtn.interactable = false;
            }
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public void SetTimeCount(int time)
        {
            // Converts the seconds to a DateTime from the epoch and keeps only its Second
            // component, 0 to 59, so 75 becomes 15; the colour turns red while
            // API.Setting.BattlePause is set.
            DateTime start_time = new DateTime(1970, 1, 1).AddSeconds(time);
            mTimerText.text = API.StringHelper.GetIntTime(start_time.Second);
            mTimerText.color = API.Setting.BattlePause ? Color.red : new Color(1f, 171f / 255f, 96f / 255f);
        }

        /// <summary>
        /// 速度显示
        /// </summary>
        public void SetSpeed(float speed)
        {
            // labSpeed is hidden in OnStart, so its text updates here but is not seen unless the
            // label is activated.
            if (labSpeed != null)
            {
                labSpeed.text = API.Text.GetUIString("FightMainPanel_Speed", speed);
            }
        }

        /// <summary>
        /// Needs mBattleInfo already set, as Reset does before calling it; it reads the names,
        /// guilds and formation ids from the report and ends with Refresh to draw the bars.
        /// </summary>
        public void InitTeamCount(int leftcount, int rightcount)
        {
            mTeamMax_Left = leftcount;
            mTeamMax_Right = rightcount;

            mTeamCount_Left = leftcount;
            mTeamCount_Right = rightcount;

            // The alliance row is hidden when the guild name is null or empty.
            if (string.IsNullOrEmpty(mBattleInfo.mstrBrrColRoleGuildName))
            {
                mAllianceObj_Left.SetActive(false);
            }
            else
            {
                mAllianceObj_Left.SetActive(true);
                if (mAllianceName_Left != null)
                {
                    mAllianceName_Left.text = mBattleInfo.mstrBrrColRoleGuildName;
                }
            }

            if (string.IsNullOrEmpty(mBattleInfo.mstrBrrColEnemyGuildName))
            {
                mAllianceObj_Right.SetActive(false);
            }
            else
            {
                mAllianceObj_Right.SetActive(true);
                if (mAllianceName_Right != null)
                {
                    mAllianceName_Right.text = mBattleInfo.mstrBrrColEnemyGuildName;
                }
            }


            if (mPlayerName_Left != null)
            {
                mPlayerName_Left.text = mBattleInfo.mstrBrrColRoleName;
            }
            if (mPlayerName_Right != null)
            {
                mPlayerName_Right.text = mBattleInfo.mstrBrrColEnemyName;
            }


            // Formation names come from the formation XML table; both labels are filled only when
            // both ids resolve, so one missing id leaves both labels with their previous text.
            DFormationSer serial = API.Serial.GetXmlSerializer<DFormationSer>(string.Empty);
            if (serial != null)
            {
                DFormationInfo leftFormation = serial.GetFormationById(mBattleInfo.mBrrColRoleFormation);
                DFormationInfo rightFormation = serial.GetFormationById(mBattleInfo.mBrrColEnemyFormation);
                if (leftFormation != null && rightFormation != null)
                {
                    if (mFormationName_Left != null)
                    {
                        mFormationName_Left.text = API.Text.GetUIString(leftFormation.Name);
                    }

                    if (mFormationName_Right != null)
                    {
                        mFormationName_Right.text = API.Text.GetUIString(rightFormation.Name);
                    }
                }
            }

            Refresh();
        }

        /// <summary>
        /// 更新结果
        /// </summary>
        public void ChangeTeamCount(int left, int right)
        {
            // Only the current counts change; the max stays as set by InitTeamCount, so the bars
            // show the remaining fraction.
            mTeamCount_Left = left;
            mTeamCount_Right = right;

            Refresh();
        }

        /// <summary>
        /// 刷新显示
        /// </summary>
        void Refresh()
        {
            if (mPowerSlider_Left != null && mPowerText_Left != null)
            {
                // Negative counts are clamped to 0 and stored back; the bar value is count / max,
                // so 30 of 120 gives 0.25 and the text 30/120.
                mTeamCount_Left = mTeamCount_Left < 0 ? 0 : mTeamCount_Left;
                float rate_left = mTeamCount_Left / (float)(mTeamMax_Left);
                mPowerSlider_Left.value = rate_left;
                mPowerText_Left.text = API.StringHelper.StringBuilder(mTeamCount_Left, "/", mTeamMax_Left);
            }
            if (mPowerSlider_Right != null && mPowerText_Right != null)
            {
                mTeamCount_Right = mTeamCount_Right < 0 ? 0 : mTeamCount_Right;
                float rate_right = mTeamCount_Right / (float)(mTeamMax_Right);
                mPowerSlider_Right.value = rate_right;
                mPowerText_Right.text = API.StringHelper.StringBuilder(mTeamCount_Right, "/", mTeamMax_Right);
            }
        }

        public void ShowResult()
        {
            // Reads mBattleInfo before the null checks, so it is to be called only after Reset has
            // stored a report.
            int result = mBattleInfo.mBrrColResult;
            if (mResult == null)
                return;

            // Result code 1 picks the victory sprite, 2 picks the defeat sprite, and any other
            // value keeps the victory default.
            string side = "ivictory";

            if (result == 1)
            {
                side = "ivictory";
            }
            else if (result == 2)
            {
                side = "idefeat";
            }
            mResult.ChangeSprite(side);
            mResult.gameObject.SetActive(true);

            // After a won general challenge whose report is under 60 seconds old, the name toggle
            // and back button are hidden; Reset makes them visible again.
            if (mBattleInfo != null && btnShowName != null && mBackBtn != null &&
                mBattleInfo.challengeType == ChallengeType.CHALLENGE_GENERAL &&
                API.GameTime.GetServerTimestamp - mBattleInfo.mBrrColDate < 60 &&
                mBattleInfo.mBrrColResult == 1)
            {
                btnShowName.gameObject.SetActive(false);
                mBackBtn.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Removes the listeners OnStart added and clears the fields; DelayEnableFinishBtnHandler
        /// checks mBackBtn for null and stops the timer once it is cleared.
        /// </summary>
        public override void OnDestroy()
        {
            if (mBackBtn != null)
            {
                mBackBtn.onClick.RemoveListener(OnClickBackHandler);
                mBackBtn = null;
            }

            if (mPauseBtn != null)
            {
                mPauseBtn.onClick.RemoveListener(OnClickPause);
                mPauseBtn = null;
            }

            if (mbtnFightResult != null)
            {
                mbtnFightResult.onClick.RemoveListener(OnClickDetail);
                mbtnFightResult = null;
            }

            if (btnSpeed != null)
            {
                btnSpeed.onClick.RemoveListener(OnClickAddSpeedHandler);
                btnSpeed = null;
            }

            if (btnSlow != null)
            {
                btnSlow.onClick.RemoveListener(OnClickSlowSpeedHandler);
                btnSlow = null;
            }

            base.OnDestroy();
        }

        /// <summary>
        /// 回退
        /// </summary>
        private void OnClickBackHandler()
        {
            // The back button hides itself, then asks the owner to stop the battle.
            if (mBackBtn != null)
            {
                mBackBtn.gameObject.SetActive(false);
            }
            DispatchEvent(new UIEvent(FightScene_StopWar, null));
        }

        /// <summary>
        /// 暂停
        /// </summary>
        private void OnClickPause()
        {
            // The colour is read from API.Setting.BattlePause after the event is dispatched, so it
            // reflects any change made by the handler of FightScene_PauseWar.
            DispatchEvent(new UIEvent(FightScene_PauseWar, null));
            mTimerText.color = API.Setting.BattlePause ? Color.red : new Color(1f, 171f / 255f, 96f / 255f);
        }

        /// <summary>
        /// 细节
        /// </summary>
        private void OnClickDetail()
        {
            DispatchEvent(new UIEvent(FightScene_StopWar, null));
        }

        /// <summary>
        /// 减速
        /// </summary>
        private void OnClickSlowSpeedHandler()
        {
            DispatchEvent(new UIEvent(FightScene_SlowSpeed, null));
        }

        /// <summary>
        /// 加速
        /// </summary>
        private void OnClickAddSpeedHandler()
        {
            DispatchEvent(new UIEvent(FightScene_AddSpeed, null));
        }

        /// <summary>
        /// 切换部队名称显示
        /// </summary>
        private void OnClickShowTeamName()
        {
            // Flips the shared ShowBattleNameState setting and relabels the button to the opposite
            // action, then tells the owner to redraw the names.
            if (API.Setting.ShowBattleNameState == true)
            {
                API.Setting.ShowBattleNameState = false;
                txtShowName.text = API.Text.GetUIString("UIBattleReport_ShowName");
            }
            else
            {
                API.Setting.ShowBattleNameState = true;
                txtShowName.text = API.Text.GetUIString("UIBattleReport_HideName");
            }

            DispatchEvent(new UIEvent(FightScene_ShowTeamName, null));
        }
    }
}
