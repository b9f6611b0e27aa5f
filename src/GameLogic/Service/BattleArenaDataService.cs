/*
 * Client-side arena logic. It sends arena challenge and report requests through
 * Helper.Net.SendCustom, decodes the server's positional VarStore replies into model objects, and
 * broadcasts those objects through API.Event. A one-second timer works out the daily arena time
 * window from game config and announces each change. Rank pages build up per mode until Stop runs
 * or the time state leaves State3. Battle reports are decoded from an action string and a JSON
 * summary, and both decoders read mBattleReportUnit. A flag carried across a scene change reopens
 * arena UI after a replay.
 */
namespace Civilization.GameLogic.Service
{
    using Civilization.Core.Helpers;
    using Civilization.Core.Timer;
    using Civilization.Core.Var;
    using Civilization.GameLogic.Delegate;
    using Civilization.GameLogic.Event;
    using Civilization.GameLogic.Manager;
    using Civilization.GameLogic.Model;
    using Civilization.GameLogic.Net;
    using Civilization.GameLogic.Scene.World;
    using Civilization.GameLogic.ServerData;
    using Civilization.GameLogic.UI;
    using Civilization.GameLogic.Xml.Serializer;
    using Civilization.Launch.Event;
    using Civilization.Lanuch.Serializer;
    using Civilization.Launch.Helpers;
    using LitJson;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using UnityEngine;
    using UnityEngine.UI;
    
    /// <summary>
    /// Create starts the timer, Start binds role properties and message callbacks, Stop undoes
    /// those bindings, and Destroy removes the timer. So the timer keeps ticking while the service
    /// is stopped.
    /// </summary>
    public class BattleArenaDataService : BaseService
    {
        /// <summary>
        /// Rank pages, keyed by the requested mode. Only ArenaUserRankCustom fills it and
        /// GetArenaRankData reads the mode 0 entry. It is emptied by Stop and when the timer sees
        /// the time state leave State3.
        /// </summary>
        private Dictionary<int, ArenaRankData> mRankData = new Dictionary<int, ArenaRankData>();

        /// <summary>
        /// Heroes per side. Battle role indices 0..4 and 5..9 form the two halves, and the decoders
        /// fold left-side indices into 0..4 and right-side ones into 5..9. For example, 7 on the
        /// left becomes 2 and 3 on the right becomes 8.
        /// </summary>
        const int MAXHEROS = 5;        

        /// <summary>
        /// Report being shown or decoded. RequestBattleArenaReportDetail sets it, or a reply
        /// rebuilds it. IsLeftInfo, GetFightInitData, ResolveJson and the exploit handling all read
        /// its sub type, formations and names, so it has to be set before a detail or by-UID reply
        /// is decoded.
        /// </summary>
        public BattleReportUnit mBattleReportUnit;

        /// <summary>
        /// A new instance is made on each ArenaUserJoinCustom call and broadcast by reference, so
        /// listeners hold the object this service last filled.
        /// </summary>
        private BattleArenaArmyInfo mBattleArenaArmyInfo;
        /// <summary>
        /// Last decoded report list page, replaced on each list reply.
        /// </summary>
        private ArenaBattleReportData mArenaBattleReportData;
        /// <summary>
        /// Last decoded report detail, replaced on each detail reply.
        /// </summary>
        private ArenaBattleReportItemDetailData mArenaBattleReportItemDetailData;

        /// <summary>
        /// Cached copies of the role's arena status. They are refreshed at Start, on property
        /// change and from every rank reply, and CanArenaBattle reads the today value.
        /// </summary>
        private BattleState mTodayBattleState;
        private BattleState mTommorrowBattleState;

        /// <summary>
        /// Seconds left in the current time state and until the next window opens.
        /// GetCurrArenaBattleTimeState rewrites both on every timer tick.
        /// </summary>
        private long mLeftStateTime;
        private long mTommorwStateLeftTime;
        /// <summary>
        /// Time state from the previous tick. Comparing against it is how OnUpdateTimerEvent sends
        /// ArenaBattleTimeState only when the state changes.
        /// </summary>
        private BattleTimeState mBattleTimeState;

        /// <summary>
        /// Set when a report replay switches scene, so MainCitySceneServiceLoadComplete knows to
        /// restore arena UI after the return. SetInFightState can also change it.
        /// </summary>
        private bool BInFight = false;

        public BattleArenaDataService()
        {
            
        }

        public override bool Create()
        {

            if (base.Create())
            {

                // The timer name is the key that Destroy passes to DestroyTimer, so the two
                // strings must stay equal.
                Helper.Timer.CreateRepeatTimer("BattleArenaDataService", 1f, OnUpdateTimerEvent, null);

                return true; 
            }
           
            return base.Create();
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // Seeds the cached status from the role before binding, so the fields hold valid
                // values before any property change arrives.
                mTodayBattleState = (BattleState)API.Role.ArenaTodayState;
                mTommorrowBattleState = (BattleState)API.Role.ArenaTomorrowState;

                API.Role.BindProp("ArenaTodayStatus", OnArenaTodayStatusPropChange);
                API.Role.BindProp("ArenaTomorrowStatus", OnArenaTomorrowStatusPropChange);


                // Both server message types land in this class, and each callback switches on a
                // sub-message number read from the VarStore.
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_ARENA_CHALLENGE, OnArenaChallengeCustom);
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_ARENA_REPORT, OnArenaReportCustom);

                // Part of the replay round trip: after a Scene_Switch, the main-city load event is
                // what reopens the arena panels.
                API.Event.Add(EventDefine.MainCitySceneServiceLoadCompleteEvent, MainCitySceneServiceLoadComplete);
                
                return true;
            }

            return base.Start(varStore);
        }

        public override bool Stop()
        {
            if (base.Stop())
            {

                // Unbinds with the same method references used in Start. Clearing the rank cache
                // means a later Start begins with no pages.
                API.Role.UnBindProp("ArenaTodayStatus", OnArenaTodayStatusPropChange);
                API.Role.UnBindProp("ArenaTomorrowStatus", OnArenaTomorrowStatusPropChange);


                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_ARENA_CHALLENGE, OnArenaChallengeCustom);
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_ARENA_REPORT, OnArenaReportCustom);

                API.Event.Remove(EventDefine.MainCitySceneServiceLoadCompleteEvent, MainCitySceneServiceLoadComplete);
                
                mRankData.Clear();

                return true;
            }
            return base.Stop();
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                // A successful base reset becomes a full Stop then Start. That re-reads the role's
                // status and drops cached rank pages, but leaves the timer alone.
                Stop();
                Start();
               
                return true;
            }
            return base.Reset();
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                // Removes the repeat timer made in Create by its shared name.
                Helper.Timer.DestroyTimer("BattleArenaDataService");

                return true;
            }
            return base.Destroy();
        }

        /// <summary>
        /// Entry point for arena challenge replies. The sub-message number sits at index 2, and
        /// each handler reads its fields in wire order from the next index, then returns the
        /// position after its last read. Sub numbers 0 to 4 match the first int written by the
        /// request methods, and any other number is ignored.
        /// </summary>
        public void OnArenaChallengeCustom(VarStore args)
        {
            int nPosition = 2;            

            // 副消息号：SC_SUB_MSG_ARENA_USER                
            int nSubMsgID = args.GetInt(nPosition++);
            switch (nSubMsgID)
            {         
              
                //...1. 报名请求的返回
                case 0:
                    nPosition = ArenaUserRegisterCustom(args, nPosition);
                    break;

                //...2. 准备出战请求的返回
                case 1:
                    nPosition = ArenaUserJoinCustom(args, nPosition);
                    break;

                //...3. 部队信息界面请求的返回
                case 2:
                    nPosition = ArenaUserArmyInfoCustom(args, nPosition);
                    break;

                //...4. 排行榜界面请求的返回
                case 3:
                    nPosition = ArenaUserRankCustom(args, nPosition);
                    break;

                //...5. 领取每日比武功勋的返回
                case 4:
                    nPosition = ArenaGetRewardCustom(args, nPosition);
                    break;
            }
        }


        /// <summary>
        /// Sub-message 4, the reply to RequestBattleArenaGetReward: it reads only an error code,
        /// wraps it in NetData and broadcasts it as ArenaBattleGetRewardBack.
        /// </summary>
        static int ArenaGetRewardCustom(VarStore args, int p)
        {
            NetData info = new NetData();

            info.Error_Code = (ARENA_ERROR)args.GetInt(p++);

            VarStore vs = VarStore.CreateVarStore();
            vs.AddObject(info);

            API.Event.Send(EventDefine.ArenaBattleGetRewardBack, vs);

            return p;
        }

        /// <summary>
        /// Sub-message 3, the reply to RequestBattleArenaPanelData. The header holds the mode, the
        /// offset, the viewer's own standing and both status values, and the status values also
        /// overwrite the cached fields. A record count follows, then ten fields per record. Records
        /// merge into the ArenaRankData kept for that mode, and that same object is broadcast, so
        /// listeners see the whole built-up list rather than only this page.
        /// </summary>
        int ArenaUserRankCustom(VarStore args, int p)
        {
            string userName = API.Role.Name;

            int nMode = args.GetInt(p++);
            int nOffset = args.GetInt(p++);
            int nArenaGrade = args.GetInt(p++);
            int nScore = args.GetInt(p++);
            int nWinNum = args.GetInt(p++);
            int nDrawToday = args.GetInt(p++);
            int nChallengCount = args.GetInt(p++);
            int nRecevice = args.GetInt(p++);
            // Any nonzero value counts as claimed, and the raw number is also stored as RewardID.
            bool bRecevied = (nRecevice != 0);
            int nRank = args.GetInt(p++);
            int nTodayScore = args.GetInt(p++);
            mTodayBattleState = (BattleState)args.GetInt(p++);
            mTommorrowBattleState = (BattleState)args.GetInt(p++);


            int nRecordNum = args.GetInt(p++);

            // Looks up the cache entry for this mode, or creates and stores one on the first reply
            // for it.
            ArenaRankData mArenaRankData = null;
            if (mRankData.ContainsKey(nMode))
            {
                mArenaRankData = mRankData[nMode];
            }
            else
            {
                mArenaRankData = new ArenaRankData();
                mRankData.Add(nMode, mArenaRankData);
            }
            if (mArenaRankData != null)
            {
                mArenaRankData.Mode = nMode;
                mArenaRankData.Offset = nOffset;
                mArenaRankData.ArenaGrade = (Grade)nArenaGrade;
                mArenaRankData.ArenaScore = nScore;
                mArenaRankData.TodayScore = nTodayScore;
                mArenaRankData.TodayWinNum = nWinNum;
                mArenaRankData.DrawToday = nDrawToday;
                mArenaRankData.ChallengCount = nChallengCount;
                mArenaRankData.Breceived = bRecevied;
                mArenaRankData.RewardID = nRecevice;
                mArenaRankData.Rank = nRank;
                mArenaRankData.TodayBattleState = mTodayBattleState;
                mArenaRankData.TomorrowBattleState = mTommorrowBattleState;
                // The window text is copied from game config on every reply, not taken from the
                // message.
                mArenaRankData.ArenaBattleTime = API.Text.GetGameConfigString("ArenaBattleTime");

                // Holds kept rows from the yesterday list so they can go ahead of today's rows
                // after the loop.
                List<ArenaPlayerData> temp = new List<ArenaPlayerData>();
                for (var i = 0; i < nRecordNum; i++)
                {
                    ArenaPlayerData mObj = new ArenaPlayerData();
                    int arenaGrade = args.GetInt(p++);
                    int rank = args.GetInt(p++);
                    string name = args.GetWideStr(p++);
                    string allianceName = args.GetWideStr(p++);
                    int photoID = args.GetInt(p++);  
                    int d_type = args.GetInt(p++);
                    int yestodayWineNum = args.GetInt(p++);
                    int beforeYestodayWineNum = args.GetInt(p++);               
                    int deltarank = args.GetInt(p++);
                    int score = args.GetInt(p++);
                    mObj.ArenaGrade = (Grade)arenaGrade;
                    mObj.Rank = rank;
                    mObj.PlayerName = name;
                    mObj.GuildName = allianceName;
                    mObj.PhotoID = photoID;
                    mObj.DType = (DataType)d_type;
                    mObj.YestodayWinNum = yestodayWineNum;
                    mObj.BeforeYestodayWinNum = beforeYestodayWineNum;
                    mObj.DeltaRank = deltarank;
                    mObj.Score = score;

                    // Marks the viewer's own row by exact name match with the role.
                    mObj.BSelf = API.Role.Name.Equals(name);

                    // Mode 0 keeps only players of the viewer's grade, where a role grade of 0
                    // counts as 1. Each absolute index nOffset+i goes into OffsetList whether the
                    // row is kept or not, so a page fetched twice adds nothing the second time.
                    if (nMode == 0)
                    {
                        if (!mArenaRankData.OffsetList.Contains(nOffset + i))
                        {
                            // 昨日排名
                            if(nOffset < -10)
                            {
                                    int rangeGrade = API.Role.ArenaGrade;
                                    if (rangeGrade == 0) rangeGrade = 1;
                                    if ((int)mObj.ArenaGrade == rangeGrade)
                                       temp.Add(mObj);                          
                                             
                            }
                            else
                            {
                                    int rangeGrade = API.Role.ArenaGrade;
                                    if (rangeGrade == 0) rangeGrade = 1; 
                                    if ((int)mObj.ArenaGrade == rangeGrade)
                                        mArenaRankData.PlayerData.Add(mObj);                            
                                    
                            }
                            // Recorded even for rows filtered out by grade, so those indices are
                            // also skipped on a refetch.
                            mArenaRankData.OffsetList.Add(nOffset + i);
                        }
                    }
                    else
                    {
                        // Other modes read records until the first one whose grade is below the
                        // mode number; no records after that one are read.
                        if ((int)mObj.ArenaGrade < nMode)
                        {
                            break;
                        }
                        else
                        {
                            {
                                // A row is appended only when its absolute index is at or past the
                                // current count. With 20 rows cached, a repeat page at offset 0
                                // (indices 0..19) adds nothing, while a page at offset 20 appends.
                                if (nOffset + i >= mArenaRankData.PlayerData.Count)
                                {
                                    mArenaRankData.PlayerData.Add(mObj);
                                }
                            }
                        }
                    }
                }

                //...本段落排名加上昨天排名最后一名
                mArenaRankData.PlayerData.InsertRange(0, temp);
            }

            LogHelper.Log(new object[] { "BattleRankArenaUserRankCustom", nOffset, "=>", nRecordNum });

            VarStore vs = VarStore.CreateVarStore();
            vs.AddObject(mArenaRankData);

            // Sent even when the record count is 0, so the panel still receives the header values.
            API.Event.Send(EventDefine.ArenaRankDataBack, vs);           

            return p;
        }

        /// <summary>
        /// Sub-message 2, the reply to RequestBattleArenaStart. The error code, enemy type, soldier
        /// count and score become a BattleResult, broadcast as BattleArenaStartResult.
        /// </summary>
        static int ArenaUserArmyInfoCustom(VarStore args, int p)
        {
            ARENA_ERROR nErrorCode = (ARENA_ERROR)args.GetInt(p++);

            EnemyType enemyType = (EnemyType)args.GetInt(p++);
            int nSoldierNum = args.GetInt(p++);
            int nConstomScore = args.GetInt(p++);

            BattleResult mBattleResult = new BattleResult();
            mBattleResult.Error_Code = nErrorCode;
            mBattleResult.EType = enemyType;
            mBattleResult.SoldierNum = nSoldierNum;
            mBattleResult.ConstomScore = nConstomScore;

            VarStore vs = VarStore.CreateVarStore();
            vs.AddObject(mBattleResult);
            API.Event.Send(EventDefine.BattleArenaStartResult, vs);    

            return p;
        }

        /// <summary>
        /// Sub-message 1, the reply to RequestBattleArenaStartPanelData. On a non-success code,
        /// five more ints follow and are forwarded as plain ints after the code. On success, the
        /// enemy list, the grade block and the player's own armies are decoded and sent after the
        /// code. Both outcomes use BattleArenaArmyInfoBack, so listeners must check the leading int
        /// before reading the rest.
        /// </summary>
        int ArenaUserJoinCustom(VarStore args, int p)
        {
            mBattleArenaArmyInfo = new BattleArenaArmyInfo();

            ARENA_ERROR nErrorCode = (ARENA_ERROR)args.GetInt(p++);

            // The failure layout differs from the success layout, so the branch must be taken
            // before any further field is read.
            if (nErrorCode != ARENA_ERROR.ARENA_ERROR_SUCCESS)
            {
                int curScore = args.GetInt(p++);
                int curScore1 = args.GetInt(p++);
                int curScore2 = args.GetInt(p++);
                int curScore3 = args.GetInt(p++);
                int curScore4 = args.GetInt(p++);

                VarStore vs = VarStore.CreateVarStore();
                vs.AddInt((int)nErrorCode);
                vs.AddInt(curScore);
                vs.AddInt(curScore1);
                vs.AddInt(curScore2);
                vs.AddInt(curScore3);
                vs.AddInt(curScore4);
                API.Event.Send(EventDefine.BattleArenaArmyInfoBack, vs);  
            }
            else
            {
                // Every enemy record carries the same nine fields whatever its type. Only where
                // those fields are stored changes.
                int nEnemyMembers = args.GetInt(p++);

                for (int i = 0; i < nEnemyMembers; i++)
                {
                    EnemyBaseInfo memberInfo = null;
                    int index = i;
                    int id = args.GetInt(p++);
                    EnemyType type = (EnemyType)args.GetInt(p++);
                    string name = args.GetWideStr(p++);
                    string heroId = args.GetString(p++);
                    int level = args.GetInt(p++);
                    int nColor = args.GetInt(p++);
                    int nStage = args.GetInt(p++);
                    int rank = args.GetInt(p++);
                    int score = args.GetInt(p++);

                    // NPC and player opponents carry a hero. The card from GeneralInfoService gets
                    // this record's level, colour and stage and is marked as not in the handbook.
                    if (type == EnemyType.NPC || type == EnemyType.PLAYER)
                    {
                        EnemyArmyInfo info = new EnemyArmyInfo();
                        info.Index = index;
                        info.ID = id;
                        info.Type = type;
                        info.Name = name;
                        info.HeroID = heroId;
                        info.Level = level;
                        info.StarLevel = nColor;
                        info.UpStartLevel = nStage;
                        info.Rank = rank;
                        info.Score = score;
                        GeneralInfoService gInfoService = API.DataService.Get<GeneralInfoService>();
                        if (gInfoService != null)
                        {
                            var general = gInfoService.GetCard(info.HeroID);
                            if (general != null)
                            {
                                general.InHandBook = false;
                                general.nLevel = level;
                                general.nColor = nColor;
                                general.nStage = nStage;

                                info.EnemyGeneral = general;
                            }
                        }
                        memberInfo = info;
                    }
                    else  //...EnemyType.ENEMY_TYPE_CITY
                    {
                        // Any other type is stored as a soldier entry with the wire fields reused:
                        // the rank slot becomes SoldierNum, the score slot becomes NeedCredits,
                        // and the card is looked up by the hero id.
                        EnemySoldierInfo info = new EnemySoldierInfo();
                        info.Index = index;
                        info.ID = id;
                        info.Type = type;
                        info.Name = name;
                        info.CardID = heroId;
                        info.Level = level;
                        info.StarLevel = nColor;
                        info.UpStartLevel = nStage;
                        info.SoldierNum = rank;
                        info.NeedCredits = score;
                        GeneralInfoService gInfoService = API.DataService.Get<GeneralInfoService>();
                        if (gInfoService != null)
                        {
                            var general = gInfoService.GetCard(info.CardID);
                            if (general != null)
                            {
                                info.CardInfo = general;
                            }
                        }
                        memberInfo = info;
                    }
                 
                    mBattleArenaArmyInfo.EnemyArmyList.Add(memberInfo);
                }

                // The grade block comes after the enemy list. CurGrade sets the troop cap and the
                // minimum score below.
                var arenaGrade = args.GetInt(p++);
                mBattleArenaArmyInfo.CurGrade = (Grade)arenaGrade;
                int arenaScore = args.GetInt(p++);
                mBattleArenaArmyInfo.Rank = args.GetInt(p++);
                mBattleArenaArmyInfo.CurScore = args.GetInt(p++);                           
                mBattleArenaArmyInfo.ChallengCount = args.GetInt(p++);
                mBattleArenaArmyInfo.RecoverCount = args.GetInt(p++);
                mBattleArenaArmyInfo.RecoverTotalCount = args.GetInt(p++);
                mBattleArenaArmyInfo.VictoryCount = args.GetInt(p++);
                mBattleArenaArmyInfo.DrawToday = args.GetInt(p++);

                // Each own army is thirteen fields: id, hero id, level, star, up-star, usability,
                // formation, five soldier counts and integral.
                int nSelfMembers = args.GetInt(p++);
                for (int i = 0; i < nSelfMembers; i++)
                {
                    SelfArmyInfo info = new SelfArmyInfo();

                    info.ID = args.GetInt(p++);
                    info.HeroID = args.GetString(p++);
                    info.Level = args.GetInt(p++);
                    info.StarLevel = args.GetInt(p++);
                    info.UpStarLevel = args.GetInt(p++);
                    info.CanUse = args.GetInt(p++);
                    info.FormationName = args.GetInt(p++);
                    info.SoldiersNum1 = args.GetInt(p++);
                    info.SoldiersNum2 = args.GetInt(p++);
                    info.SoldiersNum3 = args.GetInt(p++);
                    info.SoldiersNum4 = args.GetInt(p++);
                    info.SoldiersNum5 = args.GetInt(p++);
                    info.Integral = args.GetInt(p++);

                    // The troop cap is five times the current grade's HeroTroops, so 200 gives
                    // 1000. It keeps its default when the grade has no config row.
                    ArenaGrade mArenaGrade = GetBattleArenaStage(mBattleArenaArmyInfo.CurGrade);
                    if (mArenaGrade != null)
                        info.MaxSoldiersNum = mArenaGrade.HeroTroops * 5;

                    GeneralInfoService gInfoService = API.DataService.Get<GeneralInfoService>();
                    if (gInfoService != null)
                    {
                        var general = gInfoService.GetGeneralByCfg(info.HeroID);
                        if (general != null)
                        {
                            // The level override goes on a clone of the configured general, not on
                            // the instance GetGeneralByCfg returned.
                            info.SelfGeneral = general.Clone();
                            int arenaG = API.Role.ArenaGrade;
                            Grade mArenaG = (Grade)arenaG;
                            // No grade is treated as Grade1, so a player who has not yet placed
                            // still gets a level.
                            if (mArenaG == Grade.None) mArenaG = Grade.Grade1;
                            ArenaGrade mGradle = GetBattleArenaStage(mArenaG);
                            if (mGradle != null)
                            {
                                info.SelfGeneral.nLevel = mGradle.Level;
                            }
                        }
                    }

                    mBattleArenaArmyInfo.SelfArmyList.Add(info);
                }

                // Usable armies come first (higher CanUse), then higher Integral. Index is then
                // reassigned so it equals the sorted position.
                mBattleArenaArmyInfo.SelfArmyList.Sort(SortSelfArmyInfoList);

                for (int i = 0; i < mBattleArenaArmyInfo.SelfArmyList.Count; ++i)
                {
                    var army = mBattleArenaArmyInfo.SelfArmyList[i];
                    army.Index = i;
                }

                ArenaGrade mArenaGradeInfo = GetBattleArenaStage(mBattleArenaArmyInfo.CurGrade);
                if (mArenaGradeInfo != null)
                {
                    // MinScore is the current grade's DailyScore, and it stays unchanged if the
                    // grade has no config row.
                    mBattleArenaArmyInfo.MinScore = mArenaGradeInfo.DailyScore;
                }

                VarStore vs = VarStore.CreateVarStore();
                vs.AddInt((int)nErrorCode);
                vs.AddObject(mBattleArenaArmyInfo);
                API.Event.Send(EventDefine.BattleArenaArmyInfoBack, vs);    
            }

            return p;
        }

        /// <summary>
        /// Sub-message 0, the sign-up reply: an error code plus a countdown, broadcast as
        /// ArenaBattleSignUpResultBack.
        /// </summary>
        static int ArenaUserRegisterCustom(VarStore args, int p)
        {
            ARENA_ERROR nErrorCode = (ARENA_ERROR)args.GetInt(p++);

            int nCountDown = args.GetInt(p++);

            BattleArenaSignUpResult mBattleArenaSignUpResult = new BattleArenaSignUpResult();
            mBattleArenaSignUpResult.Error = nErrorCode;
            mBattleArenaSignUpResult.BeginBattleArenaTimeLeft = nCountDown;

            VarStore vs = VarStore.CreateVarStore();
            vs.AddObject(mBattleArenaSignUpResult);
            API.Event.Send(EventDefine.ArenaBattleSignUpResultBack, vs);    

            return p;
        }

        /// <summary>
        /// Entry point for arena report replies, with the sub number at index 2 as in the challenge
        /// handler. List, detail and by-UID replies are decoded, while the three collection-related
        /// numbers and unknown numbers are dropped without reading further.
        /// </summary>
        public void OnArenaReportCustom(VarStore args)
        {
            int nPosition = 2;

            
            // 副消息号：SC_SUB_MSG_ARENA_REPORT
            int nSubMsgID = args.GetInt(nPosition++);
            switch ((SC_SUB_MSG_ARENA_REPORT)nSubMsgID)
            {
                //...1. 战报列表请求的返回
                case SC_SUB_MSG_ARENA_REPORT.SC_SUB_MSG_ARENA_REPORT_LIST:
                    nPosition = ArenaReportListCustom(args, nPosition);
                    break;

                //...2. 战报信息请求的返回
                case SC_SUB_MSG_ARENA_REPORT.SC_SUB_MSG_ARENA_REPORT_INFO:
                    nPosition = ArenaReportInfoCustom(args, nPosition);
                    break;

                //...3. 设置收藏请求的返回
                case SC_SUB_MSG_ARENA_REPORT.SC_SUB_MSG_ARENA_REPORT_COLLECT:
                    //...由于2011_5_14需求更改，去除战报收藏功能		
                    break;

                //...4. 设置取消收藏请求的返回
                case SC_SUB_MSG_ARENA_REPORT.SC_SUB_MSG_ARENA_REPORT_NO_COLLECT:
                    //...由于2011_5_14需求更改，去除战报收藏功能					    
                    break;

                case SC_SUB_MSG_ARENA_REPORT.SC_SUB_MSG_ARENA_REPORT_ALL_READ:
                    //...由于2011_5_14需求更改，去除战报收藏功能
                    break;

                //...6. SC_SUB_MSG_ARENA_REPORT_BY_UID 某个战报的请求
                case SC_SUB_MSG_ARENA_REPORT.SC_SUB_MSG_ARENA_REPORT_BY_UID:
                    nPosition = ArenaReportByUIDCustom(args, nPosition);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Replaces mBattleReportUnit with a unit built from the reply, with map position, occupy
        /// state, sub-item count and player id fixed. It then assembles the battle-scene VarStore
        /// in a set order that its readers depend on, and either shows the overview panel or
        /// replays the battle.
        /// </summary>
        int ArenaReportByUIDCustom(VarStore args, int p)
        {
            mBattleReportUnit = new BattleReportUnit();
            mBattleReportUnit.mBrrColDate = args.GetInt64(p++);
            mBattleReportUnit.mstrBrrColUid = args.GetString(p++);
            mBattleReportUnit.mBrrColSubType = args.GetInt(p++);
            mBattleReportUnit.mBrrColPosX = 0;
            mBattleReportUnit.mBrrColPosY = 0;
            mBattleReportUnit.mBrrColResult = args.GetInt(p++);
            mBattleReportUnit.mBrrColIsRead = args.GetInt(p++);
            mBattleReportUnit.mBrrColIsCollect = args.GetInt(p++);
            mBattleReportUnit.mBattleArenaScore = args.GetInt(p++);
            mBattleReportUnit.mOccupyState = AttackResult.BATTLE_REPORT_IGNORE_OCCUPY; 
            mBattleReportUnit.mSubItemNums = 0;

            mBattleReportUnit.playerID = string.Empty;

            // SetItemInfo is given the wide info string before the action strings are read, so the
            // unit is populated before it is added to the VarStore.
            string mstrBattleInfo = args.GetWideStr(p++);
            mBattleReportUnit.SetItemInfo(mstrBattleInfo, false);

            string mStrAction = args.GetWideStr(p++);
            string mStrActionLeftArmyInfo = args.GetString(p++);
            string mStrActionRightArmyInfo = args.GetString(p++);
            string mStrResult = args.GetString(p++);
            string mstrAtk = string.Empty;

            //...发送战报数据
            VarStore battleVs = VarStore.CreateVarStore();
            battleVs.AddInt(3);		//...战报场景
            battleVs.AddString(mStrAction);
            battleVs.AddInt(mBattleReportUnit.mBrrColResult);
            battleVs.AddString(mStrActionLeftArmyInfo);
            battleVs.AddString(mStrActionRightArmyInfo);
            battleVs.AddString(mStrResult);
            battleVs.AddObject(mBattleReportUnit);

            // After the unit comes the battle-type marker, then two empty strings, false and a
            // zero vector as fixed defaults.
            battleVs.AddInt(6);		//战斗类型
            battleVs.AddString(string.Empty);
            battleVs.AddString(string.Empty);
            battleVs.AddBool(false);
            battleVs.AddVector3(new Vector3(0, 0, 0));

            var mArenaGrade = GetBattleArenaStage((Grade)API.Role.ArenaGrade);
            ArenaBattleCustomData mArenaBattleCustomData = null;
            // Only result 1 appends the custom data object. For other results the VarStore ends
            // after the zero vector.
            if (mBattleReportUnit.mBrrColResult == 1)
            {
                mArenaBattleCustomData = new ArenaBattleCustomData(string.Empty, string.Empty);
                battleVs.AddObject(mArenaBattleCustomData);
            }

            int arenaGrade = API.Role.ArenaGrade;

            // PlayerPrefs.GetInt returns 0 for a missing key, so the skip path runs only when the
            // setting is stored as 1. Skipping also needs an arena grade above 1 or a role level
            // of 50 or more, so grade 1 at level 40 still plays the replay.
            int nInt = PlayerPrefs.GetInt("SkipMovieOn");
            if (nInt == 1)
            {
                if (arenaGrade > 1 || API.Role.Level >= 50)
                {
                    VarStore bbInfoVs = VarStore.CreateVarStore();
                    bbInfoVs.AddObject(mBattleReportUnit);
                    API.UIService.Open<ArenaBattleReportOverViewPanelService>(bbInfoVs);

                    var bbInfoService = API.UIService.Get<ArenaBattleReportOverViewPanelService>();
                    if (bbInfoService != null)
                    {
                        // The close listener decides what opens next: the start panel or the
                        // activity panel.
                        bbInfoService.AddEventListener(DispatchEventDefine.ArenaBattleReportOverViewPanelCloseEvent, ArenaBattleReportOverViewPanelClose);
                    }

                    if (mArenaBattleCustomData != null)
                    {
                        // The custom data action runs half a second after the panel opens, and
                        // only for result 1.
                        Helper.Timer.CreateNormalTimer("DelayCustoMdatataDoStth", 0.5f, (VS) => { mArenaBattleCustomData.DoSth(); }, null);
                    }
                }
                else if (API.Scene.CurSceneType == SceneManager.SceneType.FightScene)
                {
                    // Already in the fight scene, so it replays in place and BInFight stays unset.
                    API.Event.Send(EventDefine.Fight_Replay, battleVs);  
                }
                else
                {
                    // Leaving the current scene: BInFight lets the main-city load handler restore
                    // arena UI on the way back.
                    API.Event.Send(EventDefine.Scene_Switch, battleVs); 
                    BInFight = true;
                }

            }
            else
            {
                // Without skipping, the replay follows the same scene rule as above.
                if (API.Scene.CurSceneType == SceneManager.SceneType.FightScene)
                {
                    API.Event.Send(EventDefine.Fight_Replay, battleVs);
                }
                else
                {
                    API.Event.Send(EventDefine.Scene_Switch, battleVs);
                    BInFight = true;
                }

            }

            return p;
        }

        /// <summary>
        /// On closing the overview panel, opens the start panel if CanArenaBattle allows, otherwise
        /// OperationActivityService with argument 19. The overview panel is then closed.
        /// </summary>
        void ArenaBattleReportOverViewPanelClose(BubbleEventBase bEvent)
        {
            if (CanArenaBattle())
                API.UIService.Open<BattleArenaStartPanelService>();
            else
            {
                VarStore bbInfoVs = VarStore.CreateVarStore();
                bbInfoVs.AddInt(19);
                API.UIService.Open<OperationActivityService>(bbInfoVs);
            }
            API.UIService.Close<ArenaBattleReportOverViewPanelService>();
        }

        /// <summary>
        /// Reply to RequestBattleArenaReportDetail. Source type 2 carries the full report header
        /// and rebuilds mBattleReportUnit from it. Any other source type uses the unit stored by
        /// the request. The unit must be in place before decoding, because both decoders read its
        /// sub type, formations and names.
        /// </summary>
        int ArenaReportInfoCustom(VarStore args, int p)
        {
            string mStrBattleInfo = args.GetWideStr(p++);
            string mStrActionLeftArmyInfo = args.GetString(p++);	//...左侧军队信息（如果是玩家行为，战报为对方玩家的部队信息；如果是npc，则为npc的部队信息）
            string mStrActionRightArmyInfo = args.GetString(p++);		//...右侧军队信息（如果是玩家行为，战报为对方玩家的部队信息；如果是npc，则为npc的部队信息）
            string mStrResult = args.GetString(p++);

            int mBrrSourceType = args.GetInt(p++);
         
            if (mBrrSourceType == 2)
            {
                mBattleReportUnit = new BattleReportUnit();
                mBattleReportUnit.mBrrSourceType = mBrrSourceType;

                mBattleReportUnit.playerID = args.GetString(p++);

                mBattleReportUnit.mBrrColDate = args.GetInt64(p++);
                mBattleReportUnit.mstrBrrColUid = args.GetString(p++);
                mBattleReportUnit.mBrrColSubType = args.GetInt(p++);
                mBattleReportUnit.mBrrColResult = args.GetInt(p++);
                mBattleReportUnit.mBrrColIsRead = args.GetInt(p++);
                mBattleReportUnit.mBrrColIsCollect = args.GetInt(p++);
                mBattleReportUnit.mBattleArenaScore = args.GetInt(p++);
                
                string mstrArenaBattleInfo = args.GetWideStr(p++);
                mBattleReportUnit.SetItemInfo(mstrArenaBattleInfo, false);

                mBattleReportUnit.mBattleType = BattleType.BT_ARENA;
            }

            // A new detail object is built per reply. DecodeActionToReport fills BattleReportInfo
            // before ResolveJson, which falls back on those hero frames when the JSON part is
            // empty.
            mArenaBattleReportItemDetailData = new ArenaBattleReportItemDetailData();
            mArenaBattleReportItemDetailData.StrActionInfo = mStrBattleInfo;
            mArenaBattleReportItemDetailData.ResultInfo = mStrResult;
            mArenaBattleReportItemDetailData.BattleReportItem = mBattleReportUnit;
            mArenaBattleReportItemDetailData.LeftArmyInfo = mStrActionLeftArmyInfo;
            mArenaBattleReportItemDetailData.RightArmyInfo = mStrActionRightArmyInfo;

            //...解析action战报
            DecodeActionToReport(mStrBattleInfo, mBattleReportUnit.mBrrColResult, out mArenaBattleReportItemDetailData.BattleReportInfo);
            //...解析JSON战报
            ResolveJson(mStrResult, mBattleReportUnit.mBrrColResult, mArenaBattleReportItemDetailData.BattleReportInfo, ref mArenaBattleReportItemDetailData.LeftTeamResultList, ref mArenaBattleReportItemDetailData.RightTeamResultList);

            VarStore vs = VarStore.CreateVarStore();
            vs.AddObject(mArenaBattleReportItemDetailData);
            API.Event.Send(EventDefine.ArenaBattleReportItemDetailDataBack, vs);

            return p;
        }

        /// <summary>
        /// Reply to RequestBattleArenaReportList. Source type and attack type apply to the whole
        /// page, followed by a record count. Each record has a fixed header plus a wide string
        /// passed to SetItemInfo, and every unit is marked as an arena battle.
        /// </summary>
        int ArenaReportListCustom(VarStore args, int p)
        {
            int mBrrSourceType = args.GetInt(p++);
            int sentAttack = args.GetInt(p++);
            List<BattleReportUnit> mBattleReportUnitList = new List<BattleReportUnit>();

            int nRecordNum = args.GetInt(p++);

            for (var i = 0; i < nRecordNum; i++)
            {
                var tempInfo = new BattleReportUnit();
                tempInfo.mBrrSourceType = mBrrSourceType;
                tempInfo.mBrrColDate = args.GetInt64(p++);
                tempInfo.mstrBrrColUid = args.GetString(p++);
                tempInfo.mBrrColSubType = args.GetInt(p++);
                tempInfo.mBrrColResult = args.GetInt(p++);
                tempInfo.mBrrColIsRead = args.GetInt(p++);
                tempInfo.mBrrColIsCollect = args.GetInt(p++);
                tempInfo.mBattleArenaScore = args.GetInt(p++);
                string mstrBattleInfo = args.GetWideStr(p++);
                tempInfo.SetItemInfo(mstrBattleInfo, false);

                tempInfo.mBattleType = BattleType.BT_ARENA;

                mBattleReportUnitList.Add(tempInfo);
            }

            mArenaBattleReportData = new ArenaBattleReportData();
            mArenaBattleReportData.ReportType = (ArenaReportType)mBrrSourceType;
            mArenaBattleReportData.AttackType = (ArenaAttackType)sentAttack;
            mArenaBattleReportData.BattleReportItemList = mBattleReportUnitList;


            VarStore vs = VarStore.CreateVarStore();
            vs.AddObject(mArenaBattleReportData);
            API.Event.Send(EventDefine.ArenaReportListBack, vs);

            return p;
        }

        /// <summary>
        /// Returns the mode 0 cache, or null before any mode 0 reply arrives or after the cache is
        /// cleared.
        /// </summary>
        public ArenaRankData GetArenaRankData()
        {
            ArenaRankData mArenaRankData = null;

            if (mRankData != null)
            {
                if (mRankData.ContainsKey(0))
                {
                    mArenaRankData = mRankData[0];
                }
            }

            return mArenaRankData;
        }

        /// <summary>
        /// Builds an ArenaGrade from this grade's config row and the next grade's row.
        /// NextGradeScore is one below the next BaseScore, so a next base of 1000 gives 999, and
        /// for the top grade it keeps its default. Returns null when the serializer or this grade's
        /// row is missing.
        /// </summary>
        public static ArenaGrade GetBattleArenaStage(Grade grade)
        {
            ArenaGrade mArenaGradeInfo = null;
            var mArenaGradeConfSer = API.Serial.GetSerializer<arena_grade_confSerializer>();
            if (mArenaGradeConfSer != null)
            {
                arena_grade_confInfo gradesDataInfo = mArenaGradeConfSer.GetArenaGradeConfInfo((int)grade);
                arena_grade_confInfo nextDataInfo = mArenaGradeConfSer.GetArenaGradeConfInfo((int)grade + 1);
                if (gradesDataInfo != null)
                {
                    mArenaGradeInfo = new ArenaGrade();
                    mArenaGradeInfo.AGrade = (Grade)gradesDataInfo.GradeID;
                    mArenaGradeInfo.Name = gradesDataInfo.Name;
                    mArenaGradeInfo.BaseScore = gradesDataInfo.BaseScore;
                    mArenaGradeInfo.DailyScore = gradesDataInfo.DailyScore;
                    mArenaGradeInfo.HeroTroops = gradesDataInfo.HeroTroops;
                    mArenaGradeInfo.Level = gradesDataInfo.PlayLevel;
                    mArenaGradeInfo.Rewards = new List<ArenaWinReward>();
                    // Rewards come from the grade's reward text through GetGradeReward.
                    GetGradeReward(gradesDataInfo.Reward, ref mArenaGradeInfo.Rewards);

                    if (nextDataInfo != null)
                        mArenaGradeInfo.NextGradeScore = nextDataInfo.BaseScore - 1;
                }
            }

            return mArenaGradeInfo;
        }

        /// <summary>
        /// Builds every grade in config array order. Index is the array position and the next grade
        /// is the next array element, so array order decides NextGradeScore. Returns null, not an
        /// empty list, when no row produces a grade.
        /// </summary>
        public static List<ArenaGrade> GetBattleArenaStages()
        {
            List<ArenaGrade> battleArenaGradeInfos = null;
            var mBattleConfSer = API.Serial.GetSerializer<arena_grade_confSerializer>();
            if (mBattleConfSer != null)
            {
                arena_grade_confInfo[] gradesDataInfos = mBattleConfSer.GetArenaGradeConfInfos();
                if (gradesDataInfos != null)
                {
                    for (int i = 0; i < gradesDataInfos.Length; ++i)
                    {
                        arena_grade_confInfo gradesDataInfo = gradesDataInfos[i];
                        arena_grade_confInfo nextDataInfo = null;
                        if (i + 1 < gradesDataInfos.Length)
                        {
                            nextDataInfo = gradesDataInfos[i + 1];
                        }
                        if (gradesDataInfo != null)
                        {
                            ArenaGrade gradeInfo = new ArenaGrade();
                            gradeInfo.Index = i;
                            gradeInfo.AGrade = (Grade)gradesDataInfo.GradeID;
                            gradeInfo.Name = gradesDataInfo.Name;
                            gradeInfo.BaseScore = gradesDataInfo.BaseScore;
                            gradeInfo.HeroTroops = gradesDataInfo.HeroTroops;
                            gradeInfo.DailyScore = gradesDataInfo.DailyScore;
                            gradeInfo.Rewards = new List<ArenaWinReward>();
                            GetGradeReward(gradesDataInfo.Reward, ref gradeInfo.Rewards);

                            // The list is created lazily on the first valid row.
                            if (battleArenaGradeInfos == null)
                                battleArenaGradeInfos = new List<ArenaGrade>();

                            if (nextDataInfo != null)
                                gradeInfo.NextGradeScore = nextDataInfo.BaseScore - 1;

                            battleArenaGradeInfos.Add(gradeInfo);
                        }
                    }
                }
            }

            return battleArenaGradeInfos;
        }

        /// <summary>
        /// Parses reward text into win-count and id pairs. Entries are separated by ';' and ',',
        /// and each entry is a count and an id joined by ':'. For example, "3:a,5:b;10:c" gives
        /// (3,a), (5,b) and (10,c). Pieces without exactly one ':' are skipped, a non-numeric count
        /// becomes 0, and results are appended to the list passed in.
        /// </summary>
        static void GetGradeReward(string reward, ref List<ArenaWinReward> rewards)
        {
            string[] Items = reward.Split(new char[] { ';' });
            if (Items != null)
            {
                for (int i = 0; i < Items.Length; ++i)
                {
                    string[] info = Items[i].Split(new char[] { ',' });
                    for (int j = 0; j < info.Length; ++j)
                    {
                        string[] propInfo = info[j].Split(new char[] { ':' });
                        if (propInfo != null && propInfo.Length == 2)
                        {
                            int winCount = API.StringHelper.IntParse(propInfo[0], 0);
                            string id = propInfo[1];

                            ArenaWinReward winReward = new ArenaWinReward();
                            winReward.WinCount = winCount;
                            winReward.RewardID = id;

                            rewards.Add(winReward);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lists the player's armies that have generals, as cell data. Returns an empty list unless
        /// ArmyInfoService and GeneralInfoService are both running. Armies with no general UID or
        /// an unknown one are skipped, and each general is cloned before it reaches its cell.
        /// </summary>
        public List<ArenaArmyItemCellData> GetAllArmyGenerals()
        {
            List<ArenaArmyItemCellData> cellDatas = new List<ArenaArmyItemCellData>();

            if (API.DataService.StateRunning<ArmyInfoService>())
            {
                ArmyInfoService aService = API.DataService.Get<ArmyInfoService>();
                if (aService != null)
                {
                    if (API.DataService.StateRunning<GeneralInfoService>())
                    {
                        GeneralInfoService gService = API.DataService.Get<GeneralInfoService>();

                        if (gService != null)
                        {
                            List<ArmyInfo> armyInfos = aService.GetArmyGeneralsUID();
                            if(armyInfos != null && armyInfos.Count > 0)
                            {
                                ArmyInfo armyinfo = null;
                                General general = null;
                                for (int i = 0; i < armyInfos.Count; ++i)
                                {
                                    armyinfo = armyInfos[i];
                                    if (string.IsNullOrEmpty(armyinfo.generalUID))
                                        continue;
                                    general = gService.GetGeneralByUID(armyinfo.generalUID);
                                    if (general != null)
                                    {
                                        ArenaArmyItemCellData arenaCellData = GetCellData(general.Clone(), armyinfo);
                                        // GetCellData returns null when CityInfoService is not
                                        // running, and such entries are dropped.
                                        if (arenaCellData != null)
                                            cellDatas.Add(arenaCellData);
                                    }
                                }
                            }                         
                        }
                    }
                }
            }

            return cellDatas;
        }

        /// <summary>
        /// Sub-command 3: asks for a rank page of the given mode, starting at offset and holding up
        /// to pageTotalNum rows. ArenaUserRankCustom decodes the reply.
        /// </summary>
        public void RequestBattleArenaPanelData(int mode, int offset,int pageTotalNum)
        {
            VarStore mVarStore = VarStore.CreateVarStore();
            mVarStore.AddInt(3);
            mVarStore.AddInt(mode);
            mVarStore.AddInt(offset);
            mVarStore.AddInt(pageTotalNum);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_ARENA_CHALLENGE, mVarStore);
        }

        /// <summary>
        /// Today's rank page (mode 0) from the top, as the arena panel first asks for it.
        /// </summary>
        public void RequestBattleArenaPanelData()
        {
            RequestBattleArenaPanelData(0, 0, BattleArenaPanelService.QUERY_AMOUNT);
        }

        /// <summary>
        /// Sub-command 0, then the UID count, then each UID, so the receiver knows how many strings
        /// follow. strUIDs must not be null.
        /// </summary>
        public void SignUpArenaBattle(int armyCount, List<string> strUIDs)
        {
            VarStore mVarStore = VarStore.CreateVarStore();
            mVarStore.AddInt(0);
            mVarStore.AddInt(strUIDs.Count);
            for (int i = 0; i < strUIDs.Count; ++i)
                mVarStore.AddString(strUIDs[i]);

            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_ARENA_CHALLENGE, mVarStore);
        }

        /// <summary>
        /// Sub-command 1 with no arguments, answered through ArenaUserJoinCustom.
        /// </summary>
        public void RequestBattleArenaStartPanelData()
        {
            VarStore mVarStore = VarStore.CreateVarStore();
            mVarStore.AddInt(1);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_ARENA_CHALLENGE, mVarStore);
        }

        /// <summary>
        /// Maps the local game time of day onto the daily window from the "ArenaBattleTime" config,
        /// which has three HH:mm:ss parts separated by ';'. Before the first part is State1, before
        /// the second State2, before the third State3, and after that State4. stateLeftTime counts
        /// to the next boundary, and State4 counts to the first boundary of the next day. Both refs
        /// are left as they were on the early returns.
        /// </summary>
        public BattleTimeState GetCurrArenaBattleTimeState(ref long stateLeftTime,ref long tommorwStateLeftTime)
        {
            BattleTimeState battleTimeState = BattleTimeState.None;
            

            DateTime today = API.GameTime.GetLocalDataTime;
            // Seconds since midnight, so 09:30:00 gives 34200.
            long todayDateTimeSeconds = today.Hour * 3600 + today.Minute * 60 + today.Second;

            // Exactly 02:21:00 gives State5 before config is read. The timer ticks once a second,
            // so this state is seen only when a tick falls in that second.
            if (todayDateTimeSeconds == 2 * 3600 + 21 * 60 + 00)
            {
                return BattleTimeState.State5;
            }

            string strArenaBattleTime = API.Text.GetGameConfigString("ArenaBattleTime");
            string[] timePart = strArenaBattleTime.Split(new char[] { ';' });
            // Any part count other than three gives None.
            if (timePart == null || timePart.Length != 3)
            {
                return battleTimeState;
            }

            long oneDayTimeSeconds = 24 * 3600;

            long todayBeginSeconds = GetDateTimeStrSeconds(timePart[0]);
            long todayEndSeconds = GetDateTimeStrSeconds(timePart[1]);
            long tommorwBeginSeconds = GetDateTimeStrSeconds(timePart[2]);

            // Always the time to the next day's first boundary. With a first part of 10:00:00 at
            // 09:30:00 this is 86400 - 34200 + 36000 = 88200, more than a day.
            tommorwStateLeftTime = oneDayTimeSeconds - todayDateTimeSeconds + todayBeginSeconds;
            // With parts 10:00:00;22:00:00;23:00:00: 09:30:00 gives State1 with 1800 left,
            // 15:00:00 gives State2 with 25200 left, 22:30:00 gives State3 with 1800 left, and
            // 23:30:00 gives State4 with 86400 - 84600 + 36000 = 37800 left.
            if (todayDateTimeSeconds < todayBeginSeconds)
            {
                battleTimeState = BattleTimeState.State1;
                stateLeftTime = todayBeginSeconds - todayDateTimeSeconds;
            }
            else if (todayDateTimeSeconds < todayEndSeconds)
            {
                battleTimeState = BattleTimeState.State2;
                stateLeftTime = todayEndSeconds - todayDateTimeSeconds;
            }
            else if (todayDateTimeSeconds < tommorwBeginSeconds)
            {
                battleTimeState = BattleTimeState.State3;
                stateLeftTime = tommorwBeginSeconds - todayDateTimeSeconds;
            }
            else
            {
                battleTimeState = BattleTimeState.State4;
                stateLeftTime = oneDayTimeSeconds - todayDateTimeSeconds + todayBeginSeconds;
            }

            return battleTimeState;
        }

        /// <summary>
        /// Sub-command 2 with the chosen enemy and own army ids. ArenaUserArmyInfoCustom answers it
        /// as BattleArenaStartResult.
        /// </summary>
        public void RequestBattleArenaStart(int enemyArmyID, int selfArmyID)
        {
            VarStore mVarStore = VarStore.CreateVarStore();
            mVarStore.AddInt(2);
            mVarStore.AddInt(enemyArmyID);
            mVarStore.AddInt(selfArmyID);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_ARENA_CHALLENGE, mVarStore);
        }

        /// <summary>
        /// Stores the unit first, because a detail reply whose source type is not 2 is decoded
        /// against mBattleReportUnit. Sends sub-command 2 on the report channel with the source
        /// type, the report UID and an optional player id.
        /// </summary>
        public void RequestBattleArenaReportDetail(BattleReportUnit battleReportUnit, string playerID = "")
        {
            mBattleReportUnit = battleReportUnit;

            VarStore mVarStore = VarStore.CreateVarStore();
            mVarStore.AddInt(2);
            mVarStore.AddInt(battleReportUnit.mBrrSourceType);
            mVarStore.AddString(battleReportUnit.mstrBrrColUid);
            mVarStore.AddString(playerID);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_ARENA_REPORT, mVarStore);
        }

        /// <summary>
        /// Sub-command 1 on the report channel, with two zero ints before the start index and
        /// count.
        /// </summary>
        public void RequestBattleArenaReportList(int startIndex,int num)
        {
            VarStore mVarStore = VarStore.CreateVarStore();
            mVarStore.AddInt(1);
            mVarStore.AddInt(0);
            mVarStore.AddInt(0);
            mVarStore.AddInt(startIndex);
            mVarStore.AddInt(num);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_ARENA_REPORT, mVarStore);
        }

        /// <summary>
        /// Sub-command 4, whose reply becomes ArenaBattleGetRewardBack.
        /// </summary>
        public void RequestBattleArenaGetReward()
        {
            VarStore mVarStore = VarStore.CreateVarStore();
            mVarStore.AddInt(4);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_ARENA_CHALLENGE, mVarStore);
        }

        /// <summary>
        /// Converts HH:mm:ss text to seconds since midnight, so 22:00:00 gives 79200.
        /// DateTime.ParseExact throws FormatException on text that does not match the pattern.
        /// </summary>
        private long GetDateTimeStrSeconds(string timeStr)
        {
            long todayDateTimeSeconds = 0;
            DateTime dTodayDateTime = DateTime.ParseExact(timeStr, "HH:mm:ss", CultureInfo.InvariantCulture);
            todayDateTimeSeconds = dTodayDateTime.Hour * 3600 + dTodayDateTime.Minute * 60 + dTodayDateTime.Second;
            return todayDateTimeSeconds;
        }

        /// <summary>
        /// Creates the out report with empty left and right armies first, so callers get usable
        /// armies even for an empty action string. Actions are split on '#' and fields on ','. Exp
        /// entries are gathered across all actions and applied to hero frames afterwards, since the
        /// frames come from init actions that may appear anywhere in the string.
        /// </summary>
        private void DecodeActionToReport(string StrFlow, int mIResult, out BattleReport mBattleReport)
        {
            mBattleReport = new BattleReport();
            ArmyFrame mLeftArmy = new ArmyFrame();
            mLeftArmy.heroList = new List<HeroFrame>();
            ArmyFrame mRightArmy = new ArmyFrame();
            mRightArmy.heroList = new List<HeroFrame>();
            mBattleReport.LeftArmy = mLeftArmy;
            mBattleReport.RightArmy = mRightArmy;
            

            if (string.IsNullOrEmpty(StrFlow))
                return;
      
            DFormationSer mDFormationSerializer = API.Serial.GetXmlSerializer<DFormationSer>(string.Empty);

            mBattleReport.result = mIResult;
            // Default left name. GetFightInitData replaces it with the report's role name once a
            // left hero is set up.
            mLeftArmy.playerName = API.Role.Name;

            OccupyInfo mOccupyInfo = new OccupyInfo();
            Dictionary<int, ExpNewLevel> mRoleExp = new Dictionary<int, ExpNewLevel>();

            //...解析战报信息
            string[] action = StrFlow.Split('#');    //...根据敌我信息分割出各单一action 
            foreach (string sentence in action)
            {
                string[] subaction = sentence.Split(new char[] { ',' });    //...把单一action进一步的分割
                // A non-numeric action id parses as 0 and falls through to whichever case 0
                // matches, if any.
                int type = API.StringHelper.IntParse(subaction[0], 0);
                //判断当前action是为哪一方服务的
                switch ((ActionID)type)
                {
                    case ActionID.BAI_PARAM: //参数
                        if (subaction.Length > 1)
                        {
                            // Keeps all text after the first comma, so commas inside the parameter
                            // survive. That text is then passed through ProcessMailContent with
                            // '^'.
                            string msg = sentence.Substring(sentence.IndexOf(',') + 1);
                            string decodemsg = API.ChatDataTool.ProcessMailContent(msg, '^');
                            mLeftArmy.paramContent.Add(decodemsg);
                        }
                        break;
                    case ActionID.BAI_BATTLE_INIT:
                        GetFightInitData(subaction, mDFormationSerializer, ref mLeftArmy, ref mRightArmy);
                        break;
                    case ActionID.BAI_BATTLE_EXP:
                        GetExpData(subaction, ref mRoleExp, ref mLeftArmy, ref mRightArmy);
                        break;
                    case ActionID.BAI_BATTLE_EXPLOIT:
                    case ActionID.BAI_BATTLE_PLAYER_EXP:
                        // These actions are read as triples of an id and two values, so 7 fields
                        // give 2 triples and the last field is ignored. Each triple's own id
                        // decides how it is stored.
                        int eleCount = subaction.Length / 3;
                        for (int i = 0; i < eleCount; i++)
                        {
                            if ((i + 1) * 3 > subaction.Length)
                            {
                                break;
                            }
                            type = API.Tools.IntParse(subaction[i * 3], 0);
                            switch ((ActionID)type)
                            {
                                case ActionID.BAI_BATTLE_EXPLOIT:
                                    int addExploit = 0;
                                    int campileType = 0;
                                    campileType = API.Tools.IntParse(subaction[i * 3 + 1], 0);
                                    addExploit = API.Tools.IntParse(subaction[i * 3 + 2], 0);
                                    // Camp 0 is the left army when the report's sub type is 0 and
                                    // the right army otherwise; camp 1 is the reverse. Other camp
                                    // values are ignored.
                                    switch (campileType)
                                    {
                                        case 0:
                                            if (mBattleReportUnit.mBrrColSubType == 0)
                                            {
                                                mLeftArmy.exploit = addExploit;
                                            }
                                            else
                                            {
                                                mRightArmy.exploit = addExploit;
                                            }
                                            break;
                                        case 1:
                                            if (mBattleReportUnit.mBrrColSubType == 0)
                                            {
                                                mRightArmy.exploit = addExploit;
                                            }
                                            else
                                            {
                                                mLeftArmy.exploit = addExploit;
                                            }
                                            break;
                                    }
                                    break;

                                case ActionID.BAI_BATTLE_PLAYER_EXP:
                                    {
                                        // int.Parse throws on non-numeric fields, unlike the
                                        // default-returning IntParse calls elsewhere.
                                        mLeftArmy.playerEXP = int.Parse(subaction[i * 3 + 1]);
                                        mLeftArmy.alliaEXP = int.Parse(subaction[i * 3 + 2]);
                                    }
                                    break;
                            }
                        }
                        break;
                }
            }

            //...经验处理
            foreach (var key in mRoleExp.Keys)
            {
                // Each exp key is given a side by IsLeftInfo, folded into that side's index range,
                // and matched to the hero frame with that mIndex. With sub type 1, key 7 is left
                // and becomes 2. Keys with no matching frame are dropped.
                List<HeroFrame> heroFrames;
                int roleIndex = key;
                if (IsLeftInfo(key))
                {
                    heroFrames = mLeftArmy.heroList;
                    if (key >= MAXHEROS)
                    {
                        roleIndex -= MAXHEROS;
                    }
                }
                else
                {
                    if (key < MAXHEROS)
                    {
                        roleIndex += MAXHEROS;
                    }
                    heroFrames = mRightArmy.heroList;
                }
                for (int i = 0; i < heroFrames.Count; i++)
                {
                    if (heroFrames[i].mIndex == roleIndex)
                    {
                        ExpNewLevel expNewLevel = mRoleExp[key];
                        HeroFrame hf = heroFrames[i];
                        hf.Exp = expNewLevel.Exp;                    
                        hf.NewLevel = expNewLevel.NewLevel;
                        break;
                    }
                }
            }
            // Only the right army is reordered; the left keeps the order its init actions arrived
            // in.
            SortRightArmy(ref mRightArmy.heroList);
        }

        /// <summary>
        /// Turns one init action into a HeroFrame from eight fields: role index, hero id, rank, red
        /// rank, level, max troops, soldier type and station. Actions with fewer than 9 fields are
        /// ignored, and nothing is added when the formation serializer is missing. The frame starts
        /// at full troops, and each side's TeamMax sums its heroes' max troops.
        /// </summary>
        private void GetFightInitData(string[] subaction, DFormationSer fser, ref ArmyFrame leftarmy, ref ArmyFrame rightarmy)
        {
            if (subaction.Length < 9)
            {
                return;
            }

            HeroFrame hf = new HeroFrame();
            int roleIndex = int.Parse(subaction[1]);
            hf.HeroId = subaction[2];
            hf.RankLevel = int.Parse(subaction[3]);
            hf.redRankLevel = int.Parse(subaction[4]);
            hf.Level = int.Parse(subaction[5]);
            hf.TeamNumMax = int.Parse(subaction[6]);
            hf.mSoldierType = int.Parse(subaction[7]);
            hf.TeamNumCurrent = hf.TeamNumMax;
            int station = int.Parse(subaction[8]);
            if (IsLeftInfo(roleIndex))
            {
                if (fser != null)
                {
                    if (roleIndex >= MAXHEROS)
                    {
                        roleIndex -= MAXHEROS;
                    }
                    hf.mIndex = roleIndex;
                    hf.position = station;
                    // The station label is "Report_" followed by the formation's station name,
                    // using the side's formation from the report unit.
                    hf.stationName = "Report_" + fser.GetFormationStationName(mBattleReportUnit.mBrrColRoleFormation, hf.position);
                    leftarmy.heroList.Add(hf);
                    leftarmy.TeamMax += hf.TeamNumMax;
                    leftarmy.formationId = mBattleReportUnit.mBrrColRoleFormation;
                    leftarmy.allianceName = mBattleReportUnit.mstrBrrColRoleGuildName;
                    leftarmy.playerName = mBattleReportUnit.mstrBrrColRoleName;
                }
            }
            else
            {
                if (fser != null)
                {
                    if (roleIndex < MAXHEROS)
                    {
                        roleIndex += MAXHEROS;
                    }
                    hf.mIndex = roleIndex;
                    hf.position = station;
                    hf.stationName = "Report_" + fser.GetFormationStationName(mBattleReportUnit.mBrrColEnemyFormation, hf.position);
                    rightarmy.heroList.Add(hf);
                    rightarmy.TeamMax += hf.TeamNumMax;
                    rightarmy.formationId = mBattleReportUnit.mBrrColEnemyFormation;
                    rightarmy.allianceName = mBattleReportUnit.mstrBrrColEnemyGuildName;
                    // NPC enemy names are text keys resolved through GetUIString, while player
                    // names are shown as stored.
                    if (mBattleReportUnit.isNPC)
                    {
                        rightarmy.playerName = API.Text.GetUIString(mBattleReportUnit.mstrBrrColEnemyName);
                    }
                    else
                    {
                        rightarmy.playerName = mBattleReportUnit.mstrBrrColEnemyName;
                    }
                }
            }
        }

        /// <summary>
        /// Records exp per role index. Repeated indices add their exp but keep the first new level,
        /// so (3,100,5) then (3,50,6) leaves Exp 150 and NewLevel 5. ExpNewLevel is a struct, so
        /// the changed copy is written back into the dictionary.
        /// </summary>
        private void GetExpData(string[] subaction, ref Dictionary<int, ExpNewLevel> roleIndexExp, ref ArmyFrame leftarmy, ref ArmyFrame rightarmy)
        {
            int roleIndex = int.Parse(subaction[1]);
            int exp = int.Parse(subaction[2]);
            int newlevel = int.Parse(subaction[3]);
            if (roleIndexExp.ContainsKey(roleIndex))
            {
                ExpNewLevel expnewlevel = roleIndexExp[roleIndex];
                expnewlevel.Exp += exp;
                roleIndexExp[roleIndex] = expnewlevel;
            }
            else
            {
                roleIndexExp.Add(roleIndex, new ExpNewLevel(exp, newlevel));
            }
        }

        /// <summary>
        /// Sub type 0 puts indices 0..4 on the left, and sub type 1 puts 5 and above on the left.
        /// For any other sub type every index counts as right.
        /// </summary>
        private bool IsLeftInfo(int roleIndex)
        {
            bool leftinfo = false;
            if (mBattleReportUnit.mBrrColSubType == 0)
            {
                if (roleIndex < MAXHEROS)
                {
                    leftinfo = true;
                }
            }
            else if (mBattleReportUnit.mBrrColSubType == 1)
            {
                if (roleIndex >= MAXHEROS)
                {
                    leftinfo = true;
                }
            }
            return leftinfo;
        }

        /// <summary>
        /// Value type pairing gained exp with the new level for one role index.
        /// </summary>
        struct ExpNewLevel
        {
            public int Exp;
            public int NewLevel;

            public ExpNewLevel(int exp, int newlevel)
            {
                this.Exp = exp;
                this.NewLevel = newlevel;
            }
        }

        //排序，按攻击军队下标从大到小
        private void SortRightArmy(ref List<HeroFrame> heroList)
        {
            // Descending bubble sort on mIndex, with each pass one shorter than the last.
            // Neighbours that are out of order are passed to HeroFrame.Swap.
            for (int i = 0; i < heroList.Count; i++)
            {
                for (int j = 0; j < heroList.Count - i - 1; j++)
                {
                    HeroFrame tmp1 = heroList[j];
                    HeroFrame tmp2 = heroList[j + 1];
                    if (heroList[j].mIndex < heroList[j + 1].mIndex)
                    {
                        tmp1.Swap(ref tmp2);
                    }
                }
            }
        }

        //...解析JSON
        private void ResolveJson(string json, int mIResult, BattleReport mBattleReport, ref List<TeamResult> mLeftCampList, ref List<TeamResult> mRightCampList)
        {
            // The JSON needs a "result" key and an "army" array of at least two entries, where
            // army[0] is the attacker and army[1] the defender. With sub type 0 the attacker's
            // teams fill the left list, and with sub type 1 the defender's do, while the other
            // side fills the right list. Other sub types add nothing.
            if (!String.IsNullOrEmpty(json))    //...JSON部分有值
            {
                JsonData jd = JsonMapper.ToObject(json);
                if (jd.Count > 0)
                {
                    JsonData theResult = jd["result"];
                    if (theResult != null)
                    {
                        int mIBattleResult = API.StringHelper.IntParse(theResult.ToString(), 0);
                        JsonData army = jd["army"];
                        if (army.Count >= 2)
                        {
                            JsonData attacker = army[0];
                            JsonData defender = army[1];
                            if (attacker != null && defender != null)
                            {
                                if (mBattleReportUnit.mBrrColSubType == 0)
                                {
                                    JsonData leftTeams = attacker["team"];
                                    SetListInfo(leftTeams, ref mLeftCampList, true);
                                    JsonData rightTeams = defender["team"];
                                    SetListInfo(rightTeams, ref mRightCampList, false);
                                }
                                else if (mBattleReportUnit.mBrrColSubType == 1)
                                {
                                    JsonData rightTeams = attacker["team"];
                                    SetListInfo(rightTeams, ref mRightCampList, false);
                                    JsonData leftTeams = defender["team"];
                                    SetListInfo(leftTeams, ref mLeftCampList, true);
                                }
                            }
                        }
                    }
                }

            }
            //...没有JSON数据
            else
            {
                //...野外战报出现野蛮人弹出全员死亡对话框
                if (mIResult == 4)
                {
                    // Without JSON, result 4 builds team rows from the decoded hero frames of the
                    // viewer's side at full troop count. Any other result leaves both lists empty.
                    if (mBattleReportUnit.mBrrColSubType == 0)
                    {
                        //...野外战斗，玩家先攻,胜利时队伍无信息，检查使用左侧
                        if (mBattleReport != null && mBattleReport.LeftArmy != null && mBattleReport.LeftArmy.heroList != null)
                        {
                            List<HeroFrame> mLeftHeroFrames = mBattleReport.LeftArmy.heroList;
                            for (int i = 0; i < mLeftHeroFrames.Count; i++)
                            {
                                TeamResult mTeamResult = new TeamResult();
                                mTeamResult.armyPos = mLeftHeroFrames[i].mIndex;
                                mTeamResult.soliderCount = mLeftHeroFrames[i].TeamNumMax;
                                mLeftCampList.Add(mTeamResult);
                            }
                        }
                    }
                    else if (mBattleReportUnit.mBrrColSubType == 1)
                    {
                        List<HeroFrame> mRightHeroFrames = mBattleReport.RightArmy.heroList;
                        for (int i = 0; i < mRightHeroFrames.Count; i++)
                        {
                            TeamResult mTeamResult = new TeamResult();
                            mTeamResult.armyPos = mRightHeroFrames[i].mIndex;
                            mTeamResult.soliderCount = mRightHeroFrames[i].TeamNumMax;
                            mRightCampList.Add(mTeamResult);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Adds one parsed team per element, and a null team node adds nothing.
        /// </summary>
        private void SetListInfo(JsonData fTeams, ref List<TeamResult> campList, bool isLeft)
        {
            if (fTeams != null)
            {
                foreach (JsonData tmpJD in fTeams)
                {
                    campList.Add(ParseTeam(tmpJD, isLeft));
                }
            }
        }

        /// <summary>
        /// armyPos is folded into the side's range like hero indices (left 0..4, right 5..9), so
        /// team rows line up with HeroFrame.mIndex. Numeric fields are read as text with 0 as the
        /// default.
        /// </summary>
        private TeamResult ParseTeam(JsonData json, bool isLeft)
        {
            TeamResult mTeamResult = new TeamResult();

            mTeamResult.armyPos = API.StringHelper.IntParse(json["armyPos"].ToString(), 0);
            //左侧攻击，左侧在上方
            if (isLeft && mTeamResult.armyPos >= 5)
            {
                mTeamResult.armyPos -= 5;
            }
            //右侧攻击，右侧在下方
            else if (!isLeft && mTeamResult.armyPos < 5)
            {
                mTeamResult.armyPos += 5;
            }

            mTeamResult.isDead = API.StringHelper.BoolParse(json["isDead"].ToString(), false);
            mTeamResult.soliderCount = API.StringHelper.IntParse(json["soldierCount"].ToString(), 0);
            mTeamResult.wounderSoliderCountSum = API.StringHelper.IntParse(json["wounderSoldierCountSum"].ToString(), 0);
            mTeamResult.comAtkDamageSum = API.StringHelper.IntParse(json["comAtkDamageSum"].ToString(), 0);
            mTeamResult.teamSkillCountSum = API.StringHelper.IntParse(json["teamSkillCountSum"].ToString(), 0);
            mTeamResult.restoreSoliderCountSum = API.StringHelper.IntParse(json["restoreSoldierCountSum"].ToString(), 0);
            mTeamResult.loseSoliderCountSum = API.StringHelper.IntParse(json["loseSoldierCountSum"].ToString(), 0);
            // attackTimeSum is optional and divided by 1000, so 2345 becomes 2.345 before
            // KeepFloat with 1. When the key is absent the value is 0.
            if (json.ContainsKey("attackTimeSum"))
            {
                int mtempAttrTime = API.StringHelper.IntParse(json["attackTimeSum"].ToString(), 0);
                mTeamResult.attackTimeSum = API.Tools.KeepFloat((mtempAttrTime * 1.0f / 1000), 1);
            }
            else
                mTeamResult.attackTimeSum = 0;

            return mTeamResult;
        }

        /// <summary>
        /// Needs CityInfoService running, otherwise it returns null. The city name is the region at
        /// the army's return coordinates, looked up through WorldMapManager and then passed to
        /// GetRegionString.
        /// </summary>
        ArenaArmyItemCellData GetCellData(General general, ArmyInfo army)
        {
            if (general != null)
            {   
                if (API.DataService.StateRunning<CityInfoService>())
                {
                    CityInfoService service = API.DataService.Get<CityInfoService>();
                    if (service != null)
                    {                                       
                        string cityName = API.Text.GetRegionString(WorldMapManager.Instance.GetRegionCityName(army.nReturnX, army.nReturnY));
                        return new ArenaArmyItemCellData(army,general, cityName);
                    }
                }              
            }

            return null;
        }

        /// <summary>
        /// Looks up the main city by the UID held in MainCityDataService, and returns null unless
        /// both services are running.
        /// </summary>
        City GetCity()
        {
            if (API.DataService.StateRunning<MainCityDataService>())
            {
                MainCityDataService mcService = API.DataService.Get<MainCityDataService>();
                if (mcService != null)
                {
                    if (API.DataService.StateRunning<CityInfoService>())
                    {
                        CityInfoService service = API.DataService.Get<CityInfoService>();
                        if (service != null)
                        {
                            return service.GetCityByUID(mcService.strCityUID);
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Refreshes the cached today state from the role and broadcasts it as
        /// ArenaBattleTodayStatus.
        /// </summary>
        void OnArenaTodayStatusPropChange()
        {
            mTodayBattleState = (BattleState)API.Role.ArenaTodayState;
            BattleArenaStatus mStatus = new BattleArenaStatus();
            mStatus.State = mTodayBattleState;
            VarStore vs = VarStore.CreateVarStore();
            vs.AddObject(mStatus);
            API.Event.Send(EventDefine.ArenaBattleTodayStatus, vs);
        }

        /// <summary>
        /// Same as the today handler, for tomorrow's state and ArenaBattleTommorrowStatus.
        /// </summary>
        void OnArenaTomorrowStatusPropChange()
        {
            mTommorrowBattleState = (BattleState)API.Role.ArenaTomorrowState;
            BattleArenaStatus mStatus = new BattleArenaStatus();
            mStatus.State = mTommorrowBattleState;
            VarStore vs = VarStore.CreateVarStore();
            vs.AddObject(mStatus);
            API.Event.Send(EventDefine.ArenaBattleTommorrowStatus, vs);
        }

        /// <summary>
        /// Runs every second. The left times are zeroed first because GetCurrArenaBattleTimeState
        /// leaves them unchanged on early returns, so State5 and a bad config both report 0.
        /// </summary>
        void OnUpdateTimerEvent(VarStore varStore)
        {
            mLeftStateTime = 0;
            mTommorwStateLeftTime = 0;
            BattleTimeState state = GetCurrArenaBattleTimeState(ref mLeftStateTime,ref mTommorwStateLeftTime);

            // Tests the previous tick's state, so the tick after a State5 tick schedules
            // RequestNewDayData two seconds later.
            if (mBattleTimeState == BattleTimeState.State5)
            {
                Helper.Timer.CreateNormalTimer("BattleArenaPanelServiceNormalTimer", 2f, RequestNewDayData, null);
            }

            if (state != mBattleTimeState)
            {
                // Leaving State3 drops every cached rank page, so the next window starts from
                // fresh requests. ArenaBattleTimeState is then sent with the new values.
                if (mBattleTimeState == BattleTimeState.State3)
                {
                    if (mRankData != null)
                        mRankData.Clear();
                }
                mBattleTimeState = state;
                BattleArenaTime atime = new BattleArenaTime();
                atime.LeftStateTime = mLeftStateTime;
                atime.TommorwStateLeftTime = mTommorwStateLeftTime;
                atime.TimeState = mBattleTimeState;
                VarStore vs = VarStore.CreateVarStore();
                vs.AddObject(atime);
                API.Event.Send(EventDefine.ArenaBattleTimeState, vs);
                
            }
            mBattleTimeState = state;
        }

        /// <summary>
        /// Asks for mode 0 from offset -2 with 5 rows. The reply takes ArenaUserRankCustom's mode 0
        /// path, where -2 counts as the today list.
        /// </summary>
        void RequestNewDayData(VarStore varStore)
        {
            RequestBattleArenaPanelData(0, -2, 5);
        }

        /// <summary>
        /// Higher CanUse sorts first, and ties go to higher Integral. So (CanUse 1, Integral 50)
        /// comes before (1, 30), and both come before (0, 90).
        /// </summary>
        int SortSelfArmyInfoList(SelfArmyInfo mSelfArmyInfo1, SelfArmyInfo mSelfArmyInfo2)
        {
            if (mSelfArmyInfo1.CanUse > mSelfArmyInfo2.CanUse)
            {
                return -1;
            }
            else if (mSelfArmyInfo1.CanUse < mSelfArmyInfo2.CanUse)
            {
                return 1;
            }
            else
            {
                return mSelfArmyInfo2.Integral.CompareTo(mSelfArmyInfo1.Integral);
            }            

        }

        /// <summary>
        /// After a replay that switched scenes, the first load of a main-city or main scene opens
        /// OperationActivityService with 19, then the start panel if CanArenaBattle allows. The
        /// flag is cleared so this happens once, and loads of other scene types keep it set.
        /// </summary>
        void MainCitySceneServiceLoadComplete(ObjectEvent oEvent)
        {

            if (BInFight)
            {
                if (API.Scene.CurSceneType == SceneManager.SceneType.MainCityScene || API.Scene.CurSceneType == SceneManager.SceneType.MainScene)
                {
                    VarStore vs = VarStore.CreateVarStore();
                    vs.AddInt(19);
                    API.UIService.Open<OperationActivityService>(vs);

                    BInFight = false;

                    if (CanArenaBattle())
                    {
                        API.UIService.Open<BattleArenaStartPanelService>();
                    }
                }
            }
        }

        /// <summary>
        /// Lets other code set or clear the flag that MainCitySceneServiceLoadComplete acts on.
        /// </summary>
        public void SetInFightState(bool state)
        {
            BInFight = state;
        }

        /// <summary>
        /// True only while the time state is State1 or State2 and today's status is State2. Every
        /// other combination, including None, gives false.
        /// </summary>
        bool CanArenaBattle()
        {
            bool res = false;
            switch (mBattleTimeState)
            {
                case BattleTimeState.State1:
                case BattleTimeState.State2:
                    switch (mTodayBattleState)
                    {
                        case BattleState.None:
                        case BattleState.State1:
                            break;
                        case BattleState.State2:
                            res = true;
                            break;
                        case BattleState.State3:
                            break;
                    }
                    break;
                default:
                    res = false;
                    break;
            }

            return res;
        }

    }
}
