/*
 * Holds the data shapes for the arena feature: grade tiers with their win-count rewards,
 * leaderboard rows, rank state, own and enemy armies, battle reports and timers. Only ArenaGrade
 * carries logic. Its lookups walk its own Rewards list. Once the current win count passes this
 * grade's highest usable reward, they fetch the next tier through
 * BattleArenaDataService.GetBattleArenaStage(AGrade + 1) and search that tier's list instead.
 * Results come back as a RewardID string, and the win count and grade tied to that reward are
 * written to ref parameters; an empty string means nothing was found.
 */
using System;
using System.Collections.Generic;
using Civilization.Core.Net;
using Civilization.GameLogic.ServerData;
using Civilization.Launch.Helpers;
using Civilization.Launch;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.Model
{
    #region 报名数据 实际上是经验奖励数据
    //经验奖励数据
    public class ArenaWinReward
    {
        public int WinCount;
        public string RewardID;
    }

    //报名成功返回结果数据
    public class BattleArenaSignUpResult
    {
        public ARENA_ERROR Error;
        public int BeginBattleArenaTimeLeft;//报名成功后 报名时间结束 剩余的时间
    }

    // 段位数据 和配置文件匹配  
    public class ArenaGrade
    {
        public int Index;
        public Grade AGrade;
        public string Name;
        public int BaseScore;
        public int NextGradeScore;
        public int DailyScore;
        public int HeroTroops;
        public int Level;
        /// <summary>
        /// Rewards are read in list order. MaxWinCount and all three lookup methods skip entries
        /// whose RewardID is "-1". AllRewardID filters on WinCount &gt; 0 instead, so it can
        /// include them.
        /// </summary>
        public List<ArenaWinReward> Rewards;
        /// <summary>
        /// Walks Rewards from the end and returns the WinCount of the last entry whose RewardID is
        /// not "-1". It returns 0 when the list is null, empty or holds only "-1" entries. Example:
        /// WinCounts 3, 6 and 10, with the 10 entry set to "-1", give 6.
        /// </summary>
        public int MaxWinCount
        {
            get
            {
                if (Rewards != null && Rewards.Count > 0)
                {
                    for (int i = Rewards.Count - 1; i >= 0; i--)
                    {
                        if (Rewards[i].RewardID != "-1")
                        {
                            return Rewards[i].WinCount;
                        }
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// Returns the RewardID of the first entry in Rewards, whatever its WinCount. It returns
        /// the empty string when Rewards is null or empty, or when that first entry is null.
        /// </summary>
        public string MaxRewardID()
        {
            if (Rewards != null && Rewards.Count>0)
            {
                ArenaWinReward reward = Rewards[0];
                if(reward != null)
                {
                    return reward.RewardID;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Collects, in list order, the RewardID of each non-null entry with a WinCount above zero.
        /// The result is an empty list, never null, when no entry qualifies.
        /// </summary>
        public List<string> AllRewardID()
        {
            List<string> allID = new List<string>();
            if (Rewards != null && Rewards.Count > 0)
            {
                for(int i = 0;i < Rewards.Count;++i)
                {
                    ArenaWinReward reward = Rewards[i];
                    if(reward != null && reward.WinCount > 0)
                    {
                        allID.Add(reward.RewardID);
                    }
                }
            }
            return allID;
        }
        //获取下一个奖励ID
        public string GetNextRewardIDByWinCount(int curWinCount,ref int nextRewardWinCountCond,ref Grade nextRwardGradeCond)
        {
            // With a null or empty list this returns the empty string and leaves both ref values
            // unchanged. Otherwise the grade output is first reset to Grade.None and is set again
            // only when the reward comes from the next tier.
            if (Rewards != null && Rewards.Count > 0)
            {
                // winCount is curWinCount + 1, so the next-tier branch is taken once curWinCount
                // reaches MaxWinCount. Example: with rewards at 3, 6 and 10, curWinCount 4 stays
                // in this grade and gives the 6 entry, with nextRewardWinCountCond 6 and grade
                // None; curWinCount 10 moves on to the next tier.
                int winCount = curWinCount + 1;
                // 当前胜场
                nextRwardGradeCond = Grade.None; // 下一个奖励 属于哪个段位
                // 当前段位内 的胜场奖励 是 负数 或者是 当前胜场已经  大于最大战了 ，需要在下一段位里面找奖励
                if (MaxWinCount < winCount)
                {
                    // Steps one grade up by enum arithmetic. When the service returns null for
                    // that grade, the empty string comes back and nextRewardWinCountCond keeps its
                    // old value.
                    Grade nextGrage = AGrade + 1;
                    ArenaGrade tmpArenaGrage = BattleArenaDataService.GetBattleArenaStage(nextGrage);
                    if (tmpArenaGrage != null)
                    {
                        List<ArenaWinReward> tmpWin = tmpArenaGrage.Rewards;
                        // The first entry that is not "-1" and whose WinCount exceeds this grade's
                        // MaxWinCount is returned. The two branches below together cover every
                        // curWinCount and set the same outputs. Example: a next tier at 8, 12 and
                        // 15 with MaxWinCount 10 skips 8 and returns the 12 entry with grade
                        // AGrade + 1.
                        for (int i = 0; i < tmpWin.Count; i++)
                        {
                            if (tmpWin[i].RewardID == "-1")
                            {
                                continue;
                            }
                            //小于 当前最大胜场 不能取
                            if (tmpWin[i].WinCount <= MaxWinCount)
                            {
                                continue;
                            }
                            if (tmpWin[i].WinCount <= curWinCount)
                            {
                                nextRewardWinCountCond = tmpWin[i].WinCount;//下一个领取的 最小胜场数
                                nextRwardGradeCond = nextGrage;//下一段位
                                return tmpWin[i].RewardID;//在下一级别里面获取奖励
                            }
                            else if (tmpWin[i].WinCount > curWinCount)
                            {
                                nextRewardWinCountCond = tmpWin[i].WinCount;//下一个领取的 最小胜场数
                                nextRwardGradeCond = nextGrage;//下一段位
                                return tmpWin[i].RewardID;//在下一级别里面获取奖励
                            }
                        }
                    }
                    return string.Empty;
                }

                // Here curWinCount is below MaxWinCount, so the search always finds at least the
                // entry MaxWinCount came from. The first non-"-1" entry above curWinCount in list
                // order wins, and the grade output stays None.
                for (int i = 0; i < Rewards.Count; i++)
                {
                    ArenaWinReward r = Rewards[i];
                    if (r != null && r.WinCount > curWinCount && r.RewardID != "-1")
                    {
                        nextRewardWinCountCond = r.WinCount;
                        return r.RewardID;
                    }
                }
            }
            return string.Empty;
        }
        //获取下一个奖励ID
        public string GetNextRewardIDByWinCount2(int curWinCount, ref int nextRewardWinCountCond, ref Grade nextRwardGradeCond)
        {
            // Same search as GetNextRewardIDByWinCount; only the next-tier step differs.
            if (Rewards != null && Rewards.Count > 0)
            {
                int winCount = curWinCount + 1;
                // 当前胜场
                nextRwardGradeCond = Grade.None; // 下一个奖励 属于哪个段位
                // 当前段位内 的胜场奖励 是 负数 或者是 当前胜场已经  大于最大战了 ，需要在下一段位里面找奖励
                if (MaxWinCount < winCount)
                {
                    Grade nextGrage = AGrade + 1;
                    ArenaGrade tmpArenaGrage = BattleArenaDataService.GetBattleArenaStage(nextGrage);
                    if (tmpArenaGrage != null)
                    {
                        List<ArenaWinReward> tmpWin = tmpArenaGrage.Rewards;
                        for (int i = 0; i < tmpWin.Count; i++)
                        {
                            if (tmpWin[i].RewardID == "-1")
                            {
                                continue;
                            }
                            //小于 当前最大胜场 不能取
                            if (tmpWin[i].WinCount <= MaxWinCount)
                            {
                                continue;
                            }
                            // In the next tier an entry must also have a WinCount of at least
                            // curWinCount, or the result is empty. Example: MaxWinCount 10,
                            // curWinCount 13 and a next tier at 12 and 15 skip 12 and return the
                            // 15 entry; with curWinCount 16 nothing is returned.
                            if (tmpWin[i].WinCount >= curWinCount)
                            {
                                nextRewardWinCountCond = tmpWin[i].WinCount;//下一个领取的 最小胜场数
                                nextRwardGradeCond = nextGrage;//下一段位
                                return tmpWin[i].RewardID;//在下一级别里面获取奖励
                            }
                        }
                    }
                    return string.Empty;
                }

                for (int i = 0; i < Rewards.Count; i++)
                {
                    ArenaWinReward r = Rewards[i];
                    if (r != null && r.WinCount > curWinCount && r.RewardID != "-1")
                    {
                        nextRewardWinCountCond = r.WinCount;
                        return r.RewardID;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取列表展示的 奖励ID
        /// </summary>
        /// <param name="curWinCount">当前胜场数</param>
        /// <param name="nextRewardWinCountCond"></param>
        /// <param name="nextRwardGradeCond"></param>
        /// <returns></returns>
        public string GetRewardIDByWinCount(int curWinCount, ref int nextRewardWinCountCond, ref Grade nextRwardGradeCond)
        {
            // An exact WinCount match returns its RewardID. Otherwise the first higher entry only
            // writes its WinCount to nextRewardWinCountCond, and the result is empty. Example:
            // with rewards at 3, 6 and 10, curWinCount 6 gives the 6 entry, while curWinCount 4
            // gives empty with nextRewardWinCountCond 6.
            if (Rewards != null && Rewards.Count > 0)
            {
                // The test is strict, so a curWinCount equal to MaxWinCount is still matched
                // below. Beyond it the search moves to GetNextRewardIDByWinCount2. That method
                // resets the grade output to Grade.None and sets it again only when it finds an
                // entry, so the value assigned here does not survive.
                if (MaxWinCount < curWinCount)
                {
                    nextRwardGradeCond = AGrade + 1;
                    return GetNextRewardIDByWinCount2(curWinCount, ref nextRewardWinCountCond, ref nextRwardGradeCond);
                }

                // The first non-"-1" entry at or above curWinCount, in list order, decides. An
                // exact match leaves nextRewardWinCountCond untouched.
                for (int i = 0; i < Rewards.Count; i++)
                {
                    ArenaWinReward r = Rewards[i];
                    if (r != null && r.RewardID != "-1")
                    {
                        if (r.WinCount == curWinCount)//正好
                        {
                            return r.RewardID;
                        }
                        else if (r.WinCount > curWinCount)//下一个
                        {
                            nextRewardWinCountCond = r.WinCount;
                            return string.Empty;
                        }
                    }
                }
            }
            return string.Empty;
        }
    }
    #endregion

    #region 个人榜单数据

    //玩家榜单数据
    public class ArenaPlayerData
    {
        public bool           BSelf;                 //是否是自己
        public int            Rank;                  //排名
        public int            DeltaRank;             //排名变化
        public string         PlayerName;            //玩家名称
        public string         GuildName;             //所在公会
        public int            PhotoID;               //头像ID
        public DataType       DType;                 //数据来源类型
        public int            YestodayWinNum;        //昨日胜利场次
        public int            BeforeYestodayWinNum;  //前天胜利场次
        public int            Score;                 //当前积分
        public Grade          ArenaGrade;
    }

    #endregion


    // 竞技场数据和计算
    public class ArenaRankData
    {
        public int Mode;                            // 区分战报类型 [0今天 -1昨日 -2 前天]
        public int Offset;
        public Grade ArenaGrade;                    // 段位类型
        /// <summary>
        /// Initialised empty, like OffsetList, so rows can be added without a null check.
        /// </summary>
        public List<ArenaPlayerData> PlayerData = new List<ArenaPlayerData>();
        public int Rank;                            // 排名
        public int ArenaScore;                      // 天梯积分
        public int TodayScore;                      // 今日胜利积分
        public int ChallengCount;                   // 进攻次数
        public int TodayWinNum;                     // 今日胜利次数
        public int DrawToday;                       // 今天获得的所有海浪之力
        public bool Breceived;                      // 胜利奖励 领取奖励方式 [服务器主动推]
        public int RewardID;                        // 经验奖励
        public BattleState TodayBattleState;        // 当前状态
        public BattleState TomorrowBattleState;     // 当前状态
        public string ArenaBattleTime;              // 逗号分割
        public List<int> OffsetList = new List<int>();
    }

    //请求数据完成返回结果
	public class BattleResult : NetData
    {
        // 战斗类型
        public EnemyType EType;
        // 剩余兵力
        public int SoldierNum;
        // 自定义分数
        public int ConstomScore;
	}


    #region 他人部队信息合 兵牌信息
    // 他人部队信息基本信息
    public class EnemyBaseInfo
    {
        public int        Index;                  //战斗力排行
        public int        ID;                     //基表ID
        public EnemyType  Type;                   //战斗类型，是兵牌还是部队
        public string     Name;                   //名称
        public int        Level;                  //当前等级
        public int        StarLevel;              //当前星级
        public int        UpStartLevel;           //上阵条件星级
    }

    // 对方部队信息
    public class EnemyArmyInfo : EnemyBaseInfo
    {
        public string  HeroID;                          //英雄ID
        public int     Rank;                            //因为 GuildAthleticGeneralInfo 定义里没有该值，所以多加一个字段
        public int     Score;                           //因为 GuildAthleticGeneralInfo 定义里没有该值，所以多加一个字段
        public General EnemyGeneral;                    // 对方数据
    }
    // 对方兵牌信息
    public class EnemySoldierInfo : EnemyBaseInfo
    {
        public string      CardID;                      //兵牌ID
        public int         SoldierNum;                  //人口
        public int         NeedCredits;                 //所需战功值
        public General     CardInfo;                    //兵牌信息
    }
    #endregion

    #region 我的部队信息 合 兵牌信息
    //我的部队信息
    public class SelfArmyInfo
    {
        public int Index;                               //战斗力排行
        public int ID;                                  //基表ID
        public string HeroID;                           //英雄ID
        public int Level;                               //当前等级
        public int StarLevel;                           //当前星级
        public int UpStarLevel;                         //上阵条件星级
        public int CanUse;                              //是否可以使用,（总兵力-上阵兵力）大于0可以用这个兵牌，否则不显示该条目
        public int SoldiersNum1;                        //第一阵型
        public int SoldiersNum2;                        //第二阵型
        public int SoldiersNum3;                        //第三阵型
        public int SoldiersNum4;                        //第四阵型
        public int SoldiersNum5;                        //第五阵型
        public int FormationName;                       //阵型名称
        public int Integral;                            //当前积分
        public General SelfGeneral;                     // 自己数据
        public int MaxSoldiersNum;                      // 英雄最大带兵数

        /// <summary>
        /// Sum of the five per-formation soldier counts, recomputed on each read.
        /// </summary>
        public int TotalSoldiersNum
        {
            get { return SoldiersNum1 + SoldiersNum2 + SoldiersNum3 + SoldiersNum4 + SoldiersNum5; }
        }
       
    }

    #endregion

    #region  竞技场全部入口入口数据
   
    //战斗报名部队信息
    public class BattleArenaArmyInfo
    {
        public int             ErrorID;                 //返回错误ID
        public Grade           CurGrade;                //天梯段位
        public int             CurScore;                //当前积分
        public int             MinScore;                //最低积分
        public int             Rank;                    //排名
        public int             ChallengCount;           //进攻次数
        public int             RecoverCount;            //恢复次数 判断是否可以点击 体力
        public int             RecoverTotalCount;       //连续恢复次数
        public int             VictoryCount;            //胜利场次
        public int             DrawToday;               //今天可获得积分
        /// <summary>
        /// Typed as the base class, so it can hold EnemyArmyInfo and EnemySoldierInfo entries
        /// alike.
        /// </summary>
        public List<EnemyBaseInfo> EnemyArmyList = new List<EnemyBaseInfo>();    //部队数据接收
        public List<SelfArmyInfo> SelfArmyList = new List<SelfArmyInfo>();       //兵牌数据接收

    }

    #endregion

    // 竞技场战报数据
    public class ArenaBattleReportData
    {
        public ArenaReportType ReportType;
        public ArenaAttackType AttackType;
        /// <summary>
        /// Unlike the lists in the detail class below, this starts as null until assigned.
        /// </summary>
        public List<BattleReportUnit> BattleReportItemList;
    }

    // 竞技场战报细节数据
    public class ArenaBattleReportItemDetailData
    {
        public BattleReportUnit BattleReportItem = null;
        public string StrActionInfo = string.Empty;
        public string ResultInfo = string.Empty;
        public string LeftArmyInfo;
        public string RightArmyInfo;
        public List<TeamResult> LeftTeamResultList = new List<TeamResult>();
        public List<TeamResult> RightTeamResultList = new List<TeamResult>();
        public BattleReport BattleReportInfo;
    }

    // 竞技场状态 数据
    public class BattleArenaStatus
    {
        public BattleState State;
    }

    //  开启时间--结束时间  显示数据
    public class BattleArenaTime
    {
        public long LeftStateTime;
        public long TommorwStateLeftTime;
        public BattleTimeState TimeState;
    }
}
