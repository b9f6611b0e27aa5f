/*
 * Shows the detailed result of one battle report and decides whether the player may go straight on
 * to the next challenge stage. OnShow takes the report unit and its detail from the VarStore and
 * sets the result image and effect. SetHeroInfo then decodes the '#'-separated action string into
 * a BattleReport, and ResolveJson reads per-team results from JSON; together they fill the scroll
 * list with the player's heroes. mBrrColSubType decides which half of the 0–9 role index range is
 * the player's side throughout decoding. UpdateAutoCloseState picks a NextStageType and starts a
 * named countdown that relabels the buttons each tick and dispatches the turn-scene event at zero.
 */
using System.Collections.Generic;
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Service;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Helpers;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Define;
using Civilization.Core.Timer;
using Civilization.Core.Interface;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 战斗报告详细面板
    /// </summary>
    public class BattleResultPanel : IPanel
    {
        /// <summary>
        /// Name under which the auto-close countdown is registered with Helper.Timer; it evaluates
        /// to "BattleResultPanel_AutoClose". Every create, check and destroy of the countdown uses
        /// it, and UpdateAutoCloseState destroys before creating, so at most one countdown runs.
        /// </summary>
        private const string AutoClose = nameof(BattleResultPanel) + "_AutoClose";
        private const string After_AutoClose_Timer = nameof(AutoClose) + "Timer";
        /// <summary>
        /// Countdown length in seconds. UpdateAutoCloseState replaces it only when the configured
        /// value is above 0, so a zero or negative setting keeps the previous value, which is 2 at
        /// first.
        /// </summary>
        private float CloseTimer = 2f;
        /// <summary>
        /// Seconds after the battle during which the next-stage button stays locked. It is reloaded
        /// from config in UpdateAutoCloseState after the stage type is chosen, so that choice
        /// compares against the value held before the reload, which is 2 on the first show.
        /// </summary>
        private int NextGeneralStageWaitForSeconds = 2;
        /// <summary>
        /// Set by UpdateAutoCloseState and read on each countdown tick to decide how the next-stage
        /// button is labelled.
        /// </summary>
        private NextStageType mNextStageType = NextStageType.CantNext;

        /// <summary>
        /// Event id dispatched by CloseAndTurnScene, which runs from the OK button, from the shadow
        /// and when the countdown reaches zero.
        /// </summary>
        public const int ON_TURN_SCENE_EVENT = 1222;

        /// <summary>
        /// The panel's events as its service listens for them.
        /// </summary>
        public enum PanelEventId
        {
            Close = 99001,
            /// <summary>
            /// Shares its value with ON_TURN_SCENE_EVENT, so the event CloseAndTurnScene dispatches
            /// is this member.
            /// </summary>
            TurnSceneClose = ON_TURN_SCENE_EVENT,
        }



        /// <summary>
        /// 最大英雄数
        /// </summary>
        private const int MAXHEROS = 5;


        /// <summary> 
        /// 胜利标记 
        /// </summary> 
        private CRawImage ResultImage = null; 

        /// <summary>
        /// Horizontal recycled list whose cells are BattleResultItemCell; SetHeroInfo fills it from
        /// BattleResultItemCellData.
        /// </summary>
        private LoopHorizontalScrollRect LoopScrollRect = null;
        
        /// <summary>
        /// Report unit taken from VarStore slot 1 in OnShow. Its sub type, result, formations and
        /// names drive decoding, the result art and the next-stage decision. DecodeActionToReport,
        /// IsLeftInfo and ResolveJson read it directly, so they run only after OnShow has set it.
        /// </summary>
        private BattleReportUnit mSelectUnitdata = null;


        /// <summary> 
        /// 战斗报告详细数据 
        /// </summary> 
        private BattleReportDetail mDetailData = null;


        /// <summary>
        /// Per-team results for the player's side, filled by ResolveJson with armyPos normalised to
        /// 0–4. SetHeroInfo pairs them by list position with the left army's heroes.
        /// </summary>
        private List<TeamResult> mLeftCampList = null;

        /// <summary>
        /// Per-team results for the other side, with armyPos normalised to 5–9.
        /// </summary>
        private List<TeamResult> mRightCampList = null;


        /// <summary>
        /// Report decoded in SetHeroInfo. ResolveJson reads it on the Strike path, so it must be
        /// assigned first.
        /// </summary>
        private BattleReport mBattleReport = null;


        /// <summary>
        /// Experience total and new level for one raw role index, gathered from BAI_BATTLE_EXP
        /// records. It is a struct, so GetExpData must write the changed copy back into the
        /// dictionary.
        /// </summary>
        private struct ExpNewLevel
        {
            public int Exp;
            public int NewLevel;
            public ExpNewLevel(int exp, int newlevel)
            {
                this.Exp = exp;
                this.NewLevel = newlevel;
            }
        }

		/// <summary>
		/// 遮罩按钮
		/// </summary> 
		private UnityEngine.UI.Extends.CButton mImgShadow = null;

		/// <summary>
		/// Shown only when a next stage is offered; its label carries the remaining countdown
		/// seconds.
		/// </summary>
		private UnityEngine.UI.Extends.CButton mBtnOK = null;
        private UnityEngine.UI.Extends.CText mTextOK = null;
        /// <summary>
        /// Shown only when a next stage is offered; in WaitForSeconds mode it stays
        /// non-interactable until the wait has passed.
        /// </summary>
        private UnityEngine.UI.Extends.CButton mBtnNextStage = null;
        private UnityEngine.UI.Extends.CText mTextNextStage = null;

        public BattleResultPanel() : base("BattleResultPanel", true)
        {

        }
        /// <summary>
        /// Looks up children by path and wires listeners. The shadow and OK both trigger
        /// CloseAndTurnScene, while the next-stage button triggers OnClickNextStage; OnDestroy
        /// removes each of these listeners again.
        /// </summary>
        public override void OnStart()
        {
			mImgShadow = GetChild<CButton>("imgShadow");
			if (mImgShadow != null)
            {
                mImgShadow.onClick.AddListener(CloseAndTurnScene);
			}
			ResultImage = GetChild<CRawImage>("Flag");
            LoopScrollRect = GetChild<LoopHorizontalScrollRect>("LoopScrollRect");
            LoopScrollRect.SetCellClass<BattleResultItemCell>();
            mBtnOK = GetChild<CButton>("BtnOk");
            if (mBtnOK != null)
            {
                mBtnOK.onClick.AddListener(CloseAndTurnScene);
            }
            mTextOK = GetChild<CText>("BtnOk/Text");

            mBtnNextStage = GetChild<CButton>("BtnNextStage");
            if (mBtnNextStage != null)
            {
                mBtnNextStage.onClick.AddListener(OnClickNextStage);
            }
            mTextNextStage = GetChild<CText>("BtnNextStage/Text");
        }
        /// <summary>
        /// Dispatches the generic close event rather than ON_TURN_SCENE_EVENT; only the next-stage
        /// path uses it.
        /// </summary>
        private void ClosePanel()
        {
            UIEvent evt = new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null);
            DispatchEvent(evt);
        }

        private void CloseAndTurnScene()
        {
            LogHelper.Log("BattleResultPanel. CloseAndTurnScene");

            UIEvent evt = new UIEvent(ON_TURN_SCENE_EVENT, null);
            DispatchEvent(evt);
        }

        /// <summary>
        /// Sends a second-stage challenge for the current report's army and challenge type. It then
        /// stops the countdown before closing, so the timer cannot later fire CloseAndTurnScene as
        /// well. Nothing happens when no report unit is set.
        /// </summary>
        private void OnClickNextStage()
        {
            ChallengeDataService service = API.DataService.Get<ChallengeDataService>();
            if (mSelectUnitdata != null)
            {
                service.TryChallenge(mSelectUnitdata.ArmyID, (int)mSelectUnitdata.challengeType,
                    ChallengeDataService.CS_CHALLENGE_MSG.CS_CHALLENGE_MSG_CHALLENGE_TWO,  
                                string.Empty);
                if (Helper.Timer.IsHaveTimer(AutoClose))
                {
                    Helper.Timer.DestroyTimer(AutoClose);
                }
                ClosePanel();
            }
        }

        /// <summary>
        /// Reads the report unit from slot 1 and the detail from slot 2. A null or empty store
        /// keeps the data of the previous show; the base is shown and the countdown restarted
        /// either way.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            if (varStore != null && varStore.GetCount() > 0)
            {
                mSelectUnitdata = varStore.GetObject(1) as BattleReportUnit;
                mDetailData = varStore.GetObject(2) as BattleReportDetail;

                // The image name comes from GetResultString, so an unmapped result passes an empty
                // name.
                API.UITools.SetRawImage(ResultImage, ResourceDefine.TextBattleResult, GetResultString(mSelectUnitdata.mBrrColResult),
                    "default", false, null);
                // SetHeroInfo reads mDetailData, so it must follow the assignments above.
                SetHeroInfo();

                //播放战斗结果特效
                int effectpath = GetEffectPath(mSelectUnitdata.mBrrColResult);
                // GetEffectPath returns 0 for results it does not map, and that 0 is passed on to
                // Effect.Play as is.
                API.Effect.Play(effectpath, UIPrefab.transform);
            }

            base.OnShow(null);


            // Must come after the data is read, because it bases the next-stage choice on
            // mSelectUnitdata.
            UpdateAutoCloseState();
           
        }

        /// <summary>
        /// Chooses the next-stage mode and restarts the countdown. A next stage is offered only for
        /// a won general challenge of battle type BT_YANWU reported less than 60 seconds ago, and
        /// never while a guide is active. Example with a 2-second wait: an age of 1 gives
        /// WaitForSeconds, 30 gives ImmediatelyChallengeNextStage, and 60 gives CantNext.
        /// </summary>
        private void UpdateAutoCloseState()
        {
            mNextStageType = NextStageType.CantNext;
            if (mSelectUnitdata != null)
            {
                if (mSelectUnitdata.challengeType == ChallengeType.CHALLENGE_GENERAL
                    && mSelectUnitdata.mBattleType == BattleType.BT_YANWU
                    && API.GameTime.GetServerTimestamp - mSelectUnitdata.mBrrColDate < 60
                    && mSelectUnitdata.mBrrColResult == (int)FightResultType.Win)
                {
                    if (API.DataService.StateRunning<GuideDataService>() && API.DataService.Get<GuideDataService>().HasGuide())
                    {
                        mNextStageType = NextStageType.CantNext;
                    }
                    else if (API.GameTime.GetServerTimestamp - mSelectUnitdata.mBrrColDate <= NextGeneralStageWaitForSeconds)
                    {
                        mNextStageType = NextStageType.WaitForSeconds;
                    }
                    else
                    {
                        mNextStageType = NextStageType.ImmediatelyChallengeNextStage;
                    }
                }
            }

            // Both buttons are hidden in CantNext, leaving the shadow click and the countdown as
            // the ways to close.
            if (mBtnOK != null)
            {
                mBtnOK.gameObject.SetActive(mNextStageType != NextStageType.CantNext);
            }

            if (mBtnNextStage != null)
            {
                mBtnNextStage.gameObject.SetActive(mNextStageType != NextStageType.CantNext);
            }

            // Drops any countdown left from an earlier show, so only one timer runs under the
            // AutoClose name.
            if (Helper.Timer.IsHaveTimer(AutoClose))
            {
                Helper.Timer.DestroyTimer(AutoClose);
            }
            // Reloaded after the choice above, so the new value affects the countdown label and
            // the choice on the next show.
            NextGeneralStageWaitForSeconds = API.StringHelper.IntParse(API.Text.GetGameConfigString("NextGeneralChallengeWaitForSeconds"));
            // A separate config key sets the countdown length when a next stage is offered.
            float timerSeconds = API.StringHelper.FloatParse(API.Text.GetGameConfigString(
                mNextStageType != NextStageType.CantNext ? "CloseBattleResultTimerWhenChallengeTypeIsGeneral" : "CloseBattleResultTimer"));
            if (timerSeconds > 0f)
            {
                CloseTimer = timerSeconds;
            }
            // Paints the labels with the full count before the timer's first tick. The cast
            // truncates, so a CloseTimer of 3.7 shows 3.
            OnTimerCountOver((int)CloseTimer, null);
            Helper.Timer.CreateCountTimer(AutoClose, CloseTimer, new OnTimerCountEvent(OnTimerCountOver), null, false);
        }

        /// <summary>
        /// Timer callback. At 0 it stops the timer and dispatches the turn-scene event. Otherwise
        /// it shows the count on OK and, in WaitForSeconds mode, locks the next-stage button until
        /// the wait has passed.
        /// </summary>
        private void OnTimerCountOver(int count, VarStore varStore)
        {
            if (count == 0)
            {
                Helper.Timer.DestroyTimer(AutoClose);
                CloseAndTurnScene();
            }
            else
            {
                if (mTextOK != null)
                {
                    mTextOK.text = API.StringHelper.StringBuilder(API.Text.GetUIString("UIEnsure"), "(", count.ToString(), ")");
                }

                if (mBtnNextStage != null && mTextNextStage != null)
                {
                    switch (mNextStageType)
                    {
                        case NextStageType.ImmediatelyChallengeNextStage:
                            {
                                mTextNextStage.text = API.Text.GetUIString("UI_NextStage");
                                break;
                            }
                        case NextStageType.WaitForSeconds:
                            {
                                // Seconds of the wait still left, since the time already elapsed
                                // is CloseTimer minus count. Example: with a wait of 3 and
                                // CloseTimer 5, count 5 gives 3, count 3 gives 1, and count 2
                                // gives 0, which unlocks the button.
                                int waitSeconds = NextGeneralStageWaitForSeconds - (int)CloseTimer + count;
                                if (waitSeconds > 0)
                                {
                                    mTextNextStage.text = API.StringHelper.StringBuilder(API.Text.GetUIString("UI_NextStage"), "(", waitSeconds.ToString(), ")");
                                    mBtnNextStage.interactable = false;
                                }
                                else
                                {
                                    mTextNextStage.text = API.Text.GetUIString("UI_NextStage");
                                    mBtnNextStage.interactable = true;
                                }
                                break;
                            }
                    }
                }
            }
        }

        

        /// <summary>
        /// Fills mLeftCampList and mRightCampList from the battle's result JSON. The first two
        /// entries of "army" are the two sides: sub type 0 puts entry 0 on the player's left side,
        /// and sub type 1 swaps them. Any other sub type, or fewer than two army entries, leaves
        /// both lists untouched.
        /// </summary>
        private void ResolveJson(string json)
        {
            if (!string.IsNullOrEmpty(json))
            {
                // json eg: result:-1,army:[{"teamPos":-1,,"isDead":false, "seriNum":27, "soldierCount":0, "wounderSoldierCountSum":0, "comAtkDamageSum":0, "restoreSoldierCountSum":0, "loseSoldierCountSum":0, "teamSkillCountSum":0, 
                //"team":[{"armyPos":0, unitId:6000, "isDead":false, "seriNum":27, "soldierCount":0, "wounderSoldierCountSum":0, "comAtkDamageSum":0, "restoreSoldierCountSum":0, "loseSoldierCountSum":0, "teamSkillCountSum":0, "skirmishAttackCountSum":0, "comAtkCountSum":0},

                LitJson.JsonData data = LitJson.JsonMapper.ToObject(json);
                if (data.Count > 0)
                {
                    object ret = data["result"];
                    if (ret != null)
                    {
                        int result = API.StringHelper.IntParse(ret.ToString());
                        LitJson.JsonData armyArgs = data["army"];
                        if (armyArgs != null && armyArgs.Count >= 2)
                        {
                            LitJson.JsonData leftJosnArg = armyArgs[0];
                            LitJson.JsonData rightJosnArg = armyArgs[1];
                            if (leftJosnArg != null && rightJosnArg != null)
                            {
                                if (mSelectUnitdata.mBrrColSubType == 0)
                                {
                                    LitJson.JsonData leftTeams = leftJosnArg["team"];
                                    SetListInfo(leftTeams, ref mLeftCampList, true);
                                    LitJson.JsonData rightTeams = rightJosnArg["team"];
                                    SetListInfo(rightTeams, ref mRightCampList, false);
                                }
                                else if (mSelectUnitdata.mBrrColSubType == 1)
                                {
                                    LitJson.JsonData leftTeams = leftJosnArg["team"];
                                    SetListInfo(leftTeams, ref mRightCampList, false);
                                    LitJson.JsonData rightTeams = rightJosnArg["team"];
                                    SetListInfo(rightTeams, ref mLeftCampList, true);
                                }
                            }
                        }
                    }
                }
            }
            else if (mSelectUnitdata.mBrrColResult == (int)FightResultType.Strike)
            {
                // With no JSON and a Strike result, soldier counts come from the decoded report
                // instead. Each hero contributes its mIndex as armyPos and TeamNumMax as soldier
                // count, and only the side for the current sub type is built.
                if (mSelectUnitdata.mBrrColSubType == 0)
                {
                    if (mBattleReport != null && mBattleReport.LeftArmy != null && mBattleReport.LeftArmy.heroList != null)
                    {
                        mLeftCampList = new List<TeamResult>();
                        List<HeroFrame> list = mBattleReport.LeftArmy.heroList;
                        for (int i = 0; i < list.Count; i++)
                        {
                            TeamResult team = new TeamResult();
                            team.armyPos = list[i].mIndex;
                            team.soliderCount = list[i].TeamNumMax;
                            mLeftCampList.Add(team);
                        }
                    }
                }
                else if (mSelectUnitdata.mBrrColSubType ==1)
                {
                    mRightCampList = new List<TeamResult>();
                    List<HeroFrame> list = mBattleReport.RightArmy.heroList;
                    for (int i = 0; i < list.Count; i++)
                    {
                        TeamResult team = new TeamResult();
                        team.armyPos = list[i].mIndex;
                        team.soliderCount = list[i].TeamNumMax;
                        mRightCampList.Add(team);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the list through ref only when the team array exists; a null array keeps the
        /// previous list. Teams are parsed in array order.
        /// </summary>
        private void SetListInfo(LitJson.JsonData fTeams, ref List<TeamResult> campList, bool isLeft)
        {
            if (fTeams != null)
            {
                campList = new List<TeamResult>();
                foreach (LitJson.JsonData team in fTeams)
                {
                    campList.Add(ParseTeam(team, isLeft));
                }
            }
        }

        /// <summary>
        /// Builds one TeamResult from a team object. armyPos is shifted into the side's range, left
        /// 0–4 and right 5–9; for example, left 7 becomes 2 and right 3 becomes 8, while values
        /// already in range stay.
        /// </summary>
        private TeamResult ParseTeam(LitJson.JsonData json, bool isLeft)
        {
            TeamResult teamResult = new TeamResult();
            teamResult.armyPos = API.StringHelper.IntParse(json["armyPos"].ToString());
            if (isLeft && teamResult.armyPos >= MAXHEROS)
                teamResult.armyPos -= MAXHEROS;
            else if (!isLeft && teamResult.armyPos < MAXHEROS)
                teamResult.armyPos += MAXHEROS;

            teamResult.isDead = API.StringHelper.BoolParse(json["isDead"].ToString());
            teamResult.soliderCount = API.StringHelper.IntParse(json["soldierCount"].ToString());

            teamResult.wounderSoliderCountSum = API.StringHelper.IntParse(json["wounderSoldierCountSum"].ToString());
            teamResult.comAtkDamageSum = API.StringHelper.IntParse(json["comAtkDamageSum"].ToString());
            teamResult.teamSkillCountSum = API.StringHelper.IntParse(json["teamSkillCountSum"].ToString());
            teamResult.restoreSoliderCountSum = API.StringHelper.IntParse(json["restoreSoldierCountSum"].ToString());
            teamResult.loseSoliderCountSum = API.StringHelper.IntParse(json["loseSoldierCountSum"].ToString());

            // attackTimeSum is optional. Its raw value is scaled by 0.001 and passed to KeepFloat
            // with 1, so 12345 becomes 12.345 before KeepFloat; a missing key gives 0.
            if (json.ContainsKey("attackTimeSum"))
            {
                int fightTime = API.StringHelper.IntParse(json["attackTimeSum"].ToString());
                teamResult.attackTimeSum = API.Tools.KeepFloat(fightTime * 0.001f, 1);
            }
            else
            {
                teamResult.attackTimeSum = 0;
            }
            return teamResult;
        }

        /// <summary>
        /// 设置英雄信息
        /// </summary>
        private void SetHeroInfo()
        {
            // Decoding comes before ResolveJson because ResolveJson's Strike path reads
            // mBattleReport. The player's side is the army whose playerName equals the role name;
            // if neither side matches, the scroll list is left as it was.
            mBattleReport = DecodeActionToReport(mDetailData.mStrActionInfo);
            if (mBattleReport != null)
            {
                ResolveJson(mDetailData.result_info);
                if (mBattleReport.LeftArmy != null && mBattleReport.LeftArmy.playerName != null && mBattleReport.LeftArmy.playerName.Equals(API.Role.Name))
                {
                    List<HeroFrame> heros = mBattleReport.LeftArmy.heroList;
                    List<BattleResultItemCellData> listData = new List<BattleResultItemCellData>();
                    if (heros != null && heros.Count > 0 && mLeftCampList != null && mLeftCampList.Count > 0)
                    {
                        HeroFrame heroFrame = null;
                        // Heroes and camp results are paired by list position, and the loop stops
                        // at the shorter list. The soldier count shown is the camp result's
                        // soliderCount, or 0 for a null entry.
                        for (int i = 0; i < heros.Count && i < mLeftCampList.Count; i++)
                        {
                            heroFrame = heros[i];
                            if (heroFrame != null)
                            {
                                int leftSoldierCount = (mLeftCampList[i] == null ? 0 : mLeftCampList[i].soliderCount);
                                BattleResultItemCellData cellData = new BattleResultItemCellData(heroFrame.HeroId, heroFrame.Exp, leftSoldierCount, heroFrame.TeamNumMax);
                                listData.Add(cellData);
                            }
                        }
                    }

                    if (LoopScrollRect != null)
                    {
                        // Clearing before refilling replaces the cells left from an earlier show.
                        LoopScrollRect.ClearCells(false);
                        LoopScrollRect.SetObjectsToFill(new System.Collections.ArrayList(listData));
                        LoopScrollRect.RefillCells();
                    }
                }
                else if (mBattleReport.RightArmy != null && mBattleReport.RightArmy.playerName != null && mBattleReport.RightArmy.playerName.Equals(API.Role.Name))
                {
                    // No camp results are used on this side: the count is TeamNumCurrent, which
                    // decoding sets equal to TeamNumMax.
                    List<HeroFrame> heros = mBattleReport.RightArmy.heroList;
                    List<BattleResultItemCellData> listData = new List<BattleResultItemCellData>();
                    if (heros != null && heros.Count > 0)
                    {
                        HeroFrame heroFrame = null;
                        for (int i = 0; i < heros.Count; i++)
                        {
                            heroFrame = heros[i];
                            if (heroFrame != null)
                            {
                                BattleResultItemCellData cellData = new BattleResultItemCellData(heroFrame.HeroId, heroFrame.Exp, heroFrame.TeamNumCurrent, heroFrame.TeamNumMax);
                                listData.Add(cellData);
                            }
                        }
                    }

                    if (LoopScrollRect != null)
                    {
                        LoopScrollRect.ClearCells(false);
                        LoopScrollRect.SetObjectsToFill(new System.Collections.ArrayList(listData));
                        LoopScrollRect.RefillCells();
                    }
                }
            }
        }
        /// <summary>
        /// 解码战斗阶段数据
        /// </summary>
        /// <param name="StrFlow"></param>
        /// <returns></returns>
        private BattleReport DecodeActionToReport(string StrFlow)
        {
            // An empty action string yields null, and SetHeroInfo then fills nothing.
            if (string.IsNullOrEmpty(StrFlow))
            {
                return null;
            }
            DFormationSer fser = API.Serial.GetXmlSerializer<DFormationSer>();
            BattleReport mBattle = new BattleReport();
            mBattle.result = mSelectUnitdata.mBrrColResult;

            ArmyFrame armyLeft = new ArmyFrame();
            armyLeft.heroList = new List<HeroFrame>();
            // Default name, which GetFightInitData replaces with the report's role name when a
            // left hero is decoded.
            armyLeft.playerName = API.Role.Name;

            ArmyFrame armyRight = new ArmyFrame();
            armyRight.heroList = new List<HeroFrame>();

            OccupyInfo occupyInfo = new OccupyInfo();

            // Experience per raw role index, summed over all BAI_BATTLE_EXP records. It is applied
            // to heroes only after every record is read, so experience records may come before the
            // init records of their heroes.
            Dictionary<int, ExpNewLevel> RoleIndexExp = new Dictionary<int, ExpNewLevel>();
            // Records are separated by '#' and fields by ','. The first field is the ActionID, and
            // ids not handled below are ignored.
            foreach (string subAct in StrFlow.Split('#'))
            {
                string[] subaction = subAct.Split(',');
                if (subaction.Length == 0)
                    break;

                int i = API.Tools.IntParse(subaction[0]);
                ActionID actType = (ActionID)(i);
                switch (actType)
                {
                    case ActionID.BAI_BATTLE_INIT:
                        {
                            GetFightInitData(subaction, fser, ref armyLeft, ref armyRight);
                            break;
                        }
                    case ActionID.BAI_BATTLE_EXP:
                        {
                            GetExpData(subaction, ref RoleIndexExp, ref armyLeft, ref armyRight);
                            break;
                        }
                    // Fields are a role side (0 or 1) and the exploit. Role 0 is the left army
                    // under sub type 0 and the right army otherwise, role 1 is the reverse, and
                    // any other role is ignored.
                    case ActionID.BAI_BATTLE_EXPLOIT:
                        {
                            int exploit = 0;
                            int role = 0;
                            if (subaction.Length >= 3)
                            {
                                role = API.Tools.IntParse(subaction[1]);
                                exploit = API.Tools.IntParse(subaction[2]);
                                switch (role)
                                {
                                    case 0:
                                        if (mSelectUnitdata.mBrrColSubType == 0)
                                            armyLeft.exploit = exploit;
                                        else
                                            armyRight.exploit = exploit;
                                        break;
                                    case 1:
                                        if (mSelectUnitdata.mBrrColSubType == 0)
                                            armyRight.exploit = exploit;
                                        else
                                            armyLeft.exploit = exploit;
                                        break;
                                }
                            }
                            break;
                        }
                    // Fields are player experience and alliance experience, always stored on the
                    // left army.
                    case ActionID.BAI_BATTLE_PLAYER_EXP:
                        {
                            if (subaction.Length >= 3)
                            {
                                armyLeft.playerEXP = API.Tools.IntParse(subaction[1]);
                                armyLeft.alliaEXP = API.Tools.IntParse(subaction[2]);
                            }
                            break;
                        }
                    default:
                        break;
                }
            }

            // Maps each raw role index to its side through IsLeftInfo and normalises it the same
            // way GetFightInitData sets mIndex, then updates the first hero with that mIndex.
            // Example under sub type 1: index 7 is left and becomes 2, while index 2 is right and
            // becomes 7. An index with no matching hero is dropped.
            foreach (int roleIndex in RoleIndexExp.Keys)
            {
                List<HeroFrame> heroList = null;
                int i = roleIndex;
                if (IsLeftInfo(roleIndex))
                {
                    heroList = armyLeft.heroList;
                    if (roleIndex >= MAXHEROS)
                        i = roleIndex - MAXHEROS;
                }
                else
                {
                    if (roleIndex < MAXHEROS)
                        i = roleIndex + MAXHEROS;
                    heroList = armyRight.heroList;
                }
                for (int j = 0; j < heroList.Count; j++)
                {
                    if (heroList[j].mIndex == i)
                    {
                        ExpNewLevel value = RoleIndexExp[roleIndex];
                        heroList[j].Exp = value.Exp;
                        heroList[j].NewLevel = value.NewLevel;
                        break;
                    }
                }
            }
            mBattle.LeftArmy = armyLeft;

            // Only the right army is passed to SortRightArmy.
            SortRightArmy(ref armyRight.heroList);
            mBattle.RightArmy = armyRight;

            return mBattle;
        }

        /// <summary>
        /// Bubble-sort passes over adjacent pairs, calling Swap on the pair whenever the earlier
        /// hero's mIndex is lower than the next one's.
        /// </summary>
        private void SortRightArmy(ref List<HeroFrame> heroList)
        {
            for (int i = 0; i < heroList.Count; i++)
            {
                for (int j = 0; j < heroList.Count - i - 1; j++)
                {
                    HeroFrame T = heroList[j];
                    HeroFrame P = heroList[j + 1];
                    if (heroList[j].mIndex < heroList[j + 1].mIndex)
                    {
                        T.Swap(ref P);
                        
                    }
                }
            }
        }

        /// <summary>
        /// Decodes one BAI_BATTLE_INIT record of at least 9 fields: role index, hero id, rank, red
        /// rank, level, max troops, soldier type and station. Shorter records are skipped, and a
        /// non-numeric field makes int.Parse throw. The hero starts at full troops and joins the
        /// side IsLeftInfo picks, with mIndex normalised to left 0–4 or right 5–9. It adds to that
        /// side's TeamMax and sets the report's formation, guild and name for that side. Nothing is
        /// added when fser is null.
        /// </summary>
        private void GetFightInitData(string[] subaction, DFormationSer fser, ref ArmyFrame leftarmy, ref ArmyFrame rightarmy)
        {
            if (subaction.Length < 9)
            {
                return;
            }
            HeroFrame hero = new HeroFrame();
            int roleIndex = int.Parse(subaction[1]);
            hero.HeroId = subaction[2];
            hero.RankLevel = int.Parse(subaction[3]);
            hero.redRankLevel = int.Parse(subaction[4]);
            hero.Level = int.Parse(subaction[5]);
            hero.TeamNumMax = int.Parse(subaction[6]);
            hero.mSoldierType = int.Parse(subaction[7]);
            hero.TeamNumCurrent = hero.TeamNumMax;
            int station = int.Parse(subaction[8]);
            if (IsLeftInfo(roleIndex))
            {
                if (fser != null)
                {
                    if (roleIndex >= MAXHEROS)
                        roleIndex -= MAXHEROS;
                    hero.mIndex = roleIndex;
                    hero.position = station;
                    // The station name key is "Report_" followed by the formation's station name
                    // for this position.
                    hero.stationName = API.StringHelper.StringBuilder("Report_", fser.GetFormationStationName(mSelectUnitdata.mBrrColRoleFormation, hero.position));
                    leftarmy.heroList.Add(hero);
                    leftarmy.TeamMax += hero.TeamNumMax;
                    leftarmy.formationId = mSelectUnitdata.mBrrColRoleFormation;
                    leftarmy.allianceName = mSelectUnitdata.mstrBrrColRoleGuildName;
                    leftarmy.playerName = mSelectUnitdata.mstrBrrColRoleName;
                }
            }
            else
            {
                if (fser != null)
                {
                    if (roleIndex < MAXHEROS)
                        roleIndex += MAXHEROS;
                    hero.mIndex = roleIndex;
                    hero.position = station;
                    hero.stationName = API.StringHelper.StringBuilder("Report_", fser.GetFormationStationName(mSelectUnitdata.mBrrColEnemyFormation, hero.position));
                    rightarmy.heroList.Add(hero);
                    rightarmy.TeamMax += hero.TeamNumMax;
                    rightarmy.formationId = mSelectUnitdata.mBrrColEnemyFormation;
                    rightarmy.allianceName = mSelectUnitdata.mstrBrrColEnemyGuildName;
                    rightarmy.playerName = mSelectUnitdata.mstrBrrColEnemyName;
                }
            }
        }

        /// <summary>
        /// Sub type 0 treats role indexes below MAXHEROS as the player's side, and sub type 1 those
        /// at or above it; any other sub type puts every index on the right.
        /// </summary>
        bool IsLeftInfo(int roleIndex)
        {
            bool leftinfo = false;
            if (mSelectUnitdata.mBrrColSubType == 0)
            {
                if (roleIndex < MAXHEROS)
                    leftinfo = true;
            }
            else if (mSelectUnitdata.mBrrColSubType == 1)
            {
                if (roleIndex >= MAXHEROS)
                    leftinfo = true;
            }
            return leftinfo;
        }

        /// <summary>
        /// Reads fields 1 to 3: role index, experience and new level. A repeated role index adds
        /// its experience but keeps the first new level, so records 3,100,5 and 3,50,6 give Exp 150
        /// and NewLevel 5. The value is a struct copy, so it is stored back after the change.
        /// </summary>
        private void GetExpData(string[] subaction, ref Dictionary<int, ExpNewLevel> roleIndexExp, ref ArmyFrame leftarmy, ref ArmyFrame rightarmy)
        {
            int roleIndex = int.Parse(subaction[1]);
            int exp = int.Parse(subaction[2]);
            int newlevel = int.Parse(subaction[3]);
            if (roleIndexExp.ContainsKey(roleIndex))
            {
                ExpNewLevel value = roleIndexExp[roleIndex];
                value.Exp += exp;
                roleIndexExp[roleIndex] = value;
            }
            else
            {
                roleIndexExp.Add(roleIndex, new ExpNewLevel(exp, newlevel));
            }
        }

        /// <summary>
        /// Draw, Failure and ALL_DIE share one effect id; results not listed give 0.
        /// </summary>
        private int GetEffectPath(int resultType)
        {
            FightResultType frt = (FightResultType)resultType;
            switch (frt)
            {
                case FightResultType.Win: return 100010;
                case FightResultType.Draw:
                case FightResultType.Failure:
                case FightResultType.ALL_DIE: return 100011;
            }
            return 0;
        }

        /// <summary>
        /// Maps the result to the image name for the result flag; results not listed give an empty
        /// string.
        /// </summary>
        private string GetResultString(int resultType)
        {
            FightResultType frt = (FightResultType)resultType;
            switch (frt)
            {
                case FightResultType.Win: return "UI_CommonBg_BattleWin";
                case FightResultType.Failure: return "UI_CommonBg_BattleLose";
                case FightResultType.Draw: return "UI_CommonBg_BattleDraw";
                case FightResultType.ALL_DIE: return "UI_CommonBg_BattleAllLose";
            }
            return string.Empty;
        }

        public override void OnHide()
        {
            base.OnHide();
        }
        /// <summary>
        /// Removes each listener added in OnStart and destroys the countdown, so its callback
        /// cannot run after the panel is gone.
        /// </summary>
        public override void OnDestroy()
        {
			if (mImgShadow != null)
			{
                mImgShadow.onClick.RemoveListener(CloseAndTurnScene);
				mImgShadow = null;
			}
			if (mBtnOK != null)
            {
                mBtnOK.onClick.RemoveListener(CloseAndTurnScene);
                mBtnOK = null;
            }
            if (mBtnNextStage != null)
            {
                mBtnNextStage.onClick.RemoveListener(OnClickNextStage);
                mBtnNextStage = null;
            }
            if (Helper.Timer.IsHaveTimer(AutoClose))
            {
                Helper.Timer.DestroyTimer(AutoClose);
            }
            base.OnDestroy();
        }


        /// <summary>
        /// How the next-stage button behaves: hidden, enabled at once, or shown locked with a
        /// countdown until the wait ends.
        /// </summary>
        private enum NextStageType
        {
            CantNext = 0,
            ImmediatelyChallengeNextStage = 1,
            WaitForSeconds = 2
        }
    }
}
