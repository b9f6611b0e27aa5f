/*
 * Holds the data a battle report screen reads. BattleReportDetail is filled either from a VarStore
 * record or from explicit strings. It finds its BattleReportUnit from a cached reference, or, when
 * none was attached, by asking a running BattleReportDataService by UID. left_info and right_info
 * then pick the attacker or defender JSON based on that unit's sub type. BattleReport groups the
 * two ArmyFrame sides, the action list and per-hero statistics, and offers lookup by slot index
 * and an average enemy level. The other classes are plain containers for losses, occupation,
 * statistics and team results.
 */
using System.Collections.Generic;
using Civilization.GameLogic.Scene.World;
using Civilization.Lanuch.Utils;
using Civilization.GameLogic.Service;
using Civilization.Core.Var;

namespace Civilization.GameLogic.UI
{
    //战报详情
    //最初的战报
    public class BattleReportDetail
    {
        /// <summary>
        /// Reads fixed store slots: 3 is the action text as a wide string, 4 and 5 are the attack
        /// and defend JSON, and 6 is the result text. Slots 7 and 8 are optional and are read only
        /// when GetCount shows they exist, so a seven-slot record keeps the passed UID and has no
        /// cached unit.
        /// </summary>
        public BattleReportDetail(ref string battleUID,VarStore store)
        {
            mstrBrrColUid = battleUID;
            mStrActionInfo = store.GetWideStr(3);
            attack_json = store.GetString(4);
            defend_json = store.GetString(5);
            result_info = store.GetString(6);
            if(store.GetCount()>7)
            {
                // The chained assignment overwrites both the field and the caller's variable
                // through ref, so the caller sees the UID stored in slot 7.
                mstrBrrColUid=battleUID=store.GetString(7);
            }
            if(store.GetCount()>8)
            {
                // The as cast gives null when slot 8 holds some other type, which leaves the
                // BattleUnitdata getter to look the unit up by UID instead.
                mBattleUnitdata=store.GetObject(8) as BattleReportUnit;
            }
        }

        /// <summary>
        /// With a null battleUnitdata, neither the UID nor the cached unit is set. Both then stay
        /// null, and the getter's service lookup receives a null UID.
        /// </summary>
        public BattleReportDetail(BattleReportUnit battleUnitdata,string resultInfo, string actionInfo, string attackJson, string defendJson)
        {
            if(battleUnitdata!=null)
            {
                mstrBrrColUid = battleUnitdata.mstrBrrColUid;
                mBattleUnitdata = battleUnitdata;
            }
            result_info = resultInfo;
            mStrActionInfo = actionInfo;
            attack_json = attackJson;
            defend_json = defendJson;
        }

        /// <summary>
        /// The getter prefers the cached unit. Otherwise it asks BattleReportDataService, but only
        /// while that service is running, and returns null if it is not. The looked-up unit is not
        /// stored, so each access repeats the lookup.
        /// </summary>
        public BattleReportUnit BattleUnitdata
        {
            get
            {
                if (mBattleUnitdata != null)
                    return mBattleUnitdata;
                if (API.DataService.StateRunning<BattleReportDataService>())
                {
                    return API.DataService.Get<BattleReportDataService>().GetBattleReportUnitByUID(mstrBrrColUid);
                }
                return null;
            }

            // Null is ignored, so the cached unit cannot be cleared through this property once
            // set.
            set
            {
                if(value!=null)
                    mBattleUnitdata = value;
            }
        }

        /// <summary>
        /// Sub type 0 puts the attack JSON on the left, and any other value puts the defend JSON
        /// there. For example, sub type 1 gives left = defend_json and right = attack_json. Without
        /// a resolvable unit, both sides give an empty string rather than null.
        /// </summary>
        public string left_info
        {
            get
            {
                if (BattleUnitdata != null)
                {
                    if (BattleUnitdata.mBrrColSubType == 0)
                    {
                        return attack_json;
                    }
                    return defend_json;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Mirror of left_info: for a given sub type, the two properties never return the same JSON
        /// field.
        /// </summary>
        public string right_info
        {
            get
            {
                if (BattleUnitdata != null)
                {
                    if (BattleUnitdata.mBrrColSubType == 0)
                    {
                        return defend_json;
                    }
                    return attack_json;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// The key that BattleUnitdata passes to the data service when no unit is cached.
        /// </summary>
        public string mstrBrrColUid;
        public string mStrActionInfo;
        public string attack_json;
        public string defend_json;
        public string result_info;
        
        /// <summary>
        /// Set only by the constructors or the non-null setter, and read first by BattleUnitdata.
        /// </summary>
        private BattleReportUnit mBattleUnitdata;
    }

    //军队参战部分
    public class ArmyFrame
    {
        public string playerName;
        public string allianceName;

        /// <summary>
        /// 军队中武将个数
        /// </summary>
        public int TeamCount;

        /// <summary>
        /// 队伍武将最大个数
        /// </summary>
        public int TeamMax;

        /// <summary>
        /// 阵法
        /// </summary>
        public int formationId;

        /// <summary>
        /// 武将信息列表
        /// </summary>
        public List<HeroFrame> heroList;

        /// <summary>
        /// 功勋
        /// </summary>
        public int exploit;

        /// <summary>
        /// 将领经验
        /// </summary>
        public int playerEXP;

        /// <summary>
        /// 联盟经验
        /// </summary>
        public int alliaEXP;

        /// <summary>
        /// 等级差
        /// </summary>
        public int levelInterval;

        /// <summary>
        /// 经验百分比
        /// </summary>
        public float expPercent;

        public PreLose preLose;


        /// <summary>
        /// 掉落物品字典 <物品ID，物品数量>
        /// </summary>
        public Dictionary<string, int> dropDic = new Dictionary<string, int>();

        /// <summary>
        /// 英雄特性描述
        /// </summary>
        public string heroProp = string.Empty;


        /// <summary>
        /// 计算出的能力类型
        /// </summary>
        public List<string> buffIds = new List<string>();


        /// <summary>
        /// 特殊功勋描述
        /// </summary>
        public string exploitSpec = string.Empty;

        /// <summary>
        /// FreeTalentData pairs a general ID with a talent config ID. Its setters are private, so
        /// entries are fixed once constructed and can only be replaced, not edited.
        /// </summary>
        public List<FreeTalentData> freeTaList = new List<FreeTalentData>();
        public class FreeTalentData
        {
            public FreeTalentData(string geID,string talentCfgID)
            {
                genID = geID;
                talentConfigID = talentCfgID;
            }
            public string genID { get; private set; }
            public string talentConfigID { get; private set; }
        }
        public List<string> paramContent = new List<string>();
    }

    //兵损
    public class PreLose
    {
        /// <summary>
        /// 气候ID
        /// </summary>
        public int climateID;
        public LayerSetting.TypeEnum layerTypeEnum;

        /// <summary>
        /// 攻击兵损
        /// </summary>
        public int attackLoseNum;

        /// <summary>
        /// 防守兵损
        /// </summary>
        public int defenLoseNum;
    }

    /// <summary>
    /// 战斗记录
    /// </summary>
    public class BattleAction
    {
        /// <summary>
        /// 回合
        /// </summary>
        public int round;

        /// <summary>
        /// 攻击者
        /// </summary>
        public int actionIndex;

        /// <summary>
        /// 被攻击者
        /// </summary>
        public int targetIndex;

        /// <summary>
        /// 攻击类型
        /// </summary>
        public int type;

        /// <summary>
        /// 攻击伤害
        /// </summary>
        public int damage;

        /// <summary>
        /// 攻击者名字
        /// </summary>
        public string actionName;

        /// <summary>
        /// 被攻击者名字
        /// </summary>
        public string targetName;

        /// <summary>
        /// 是否左向右打，1为左向右，0为右向左
        /// </summary>
        public int leftToRight;
    }

    /// <summary>
    /// 占领信息
    /// </summary>
    public class OccupyInfo
    {
        /// <summary>
        /// 每回合破坏
        /// </summary>
        public int mDestoryConstructValue;

        /// <summary>
        /// 可否占领
        /// </summary>
        public int mCanOccupy;

        /// <summary>
        /// 城市类型
        /// </summary>
        public CityType mType;

        /// <summary>
        /// 等级
        /// </summary>
        public int mLevel;

        /// <summary>
        /// 城市名
        /// </summary>
        public string mName;
    }

    public class BattleReport
    {
        public int result;

        /// <summary>
        /// 战斗位置
        /// </summary>
        public int battleX;
        public int battleY;

        /// <summary>
        /// 进攻方信息
        /// </summary>
        public ArmyFrame LeftArmy;

        /// <summary>
        /// 防守方信息
        /// </summary>
        public ArmyFrame RightArmy;

        /// <summary>
        /// 回合动作列表
        /// </summary>
        public List<BattleAction> BattleActionList;

        /// <summary>
        /// 战斗数据
        /// </summary>
        public DictionaryEx<int, HeroStatics> HeroStatics;

        /// <summary>
        /// 通过站位得到data
        /// </summary>
        public HeroFrame GetOneHeroInfo(bool isLeft, int frameIndex)
        {
            // Heroes are matched by their mIndex slot, not by list position, so list order does
            // not matter. The first match wins. Null comes back when that side, its hero list, or
            // a matching slot is missing.
            ArmyFrame mArmy = isLeft ? LeftArmy : RightArmy;
            if(mArmy != null && mArmy.heroList != null)
            {
                List<HeroFrame> mList = mArmy.heroList;
                for(int i = 0; i < mList.Count; i++)
                {
                    if(mList[i].mIndex == frameIndex)
                        return mList[i];
                }
            }
            return null;
        }

        /// <summary>
        /// 获得敌军平均等级
        /// </summary>
        /// <returns></returns>
        public int GetEnemyAverageLv()
        {
            // Only RightArmy is treated as the enemy. An empty or missing list returns 0 before
            // the division, so it never divides by zero.
            int tLv = 0;
            if(RightArmy == null || RightArmy.heroList == null || RightArmy.heroList.Count == 0)
                return 0;
            for(int i = 0; i < RightArmy.heroList.Count; i++)
            {
                tLv += RightArmy.heroList[i].Level;
            }
            // Integer division truncates. Levels 10, 11 and 12 give 33 / 3 = 11, while 10 and 11
            // give 21 / 2 = 10.
            return tLv / RightArmy.heroList.Count;
        }
    }

    /// <summary>
    /// 战斗数据
    /// </summary>
    public class BattleStatics
    {
        /// <summary>
        /// 结果
        /// </summary>
        public int result;

        /// <summary>
        /// 进攻方信息
        /// </summary>
        public List<HeroStaticsFrame> leftHeros;

        /// <summary>
        /// 防守方信息
        /// </summary>
        public List<HeroStaticsFrame> rightHeros;
    }

    public class HeroStatics
    {
        /// <summary>
        /// result1
        /// </summary>
        public int statics1;

        /// <summary>
        /// result2
        /// </summary>
        public int statics2;

        /// <summary>
        /// result3
        /// </summary>
        public int statics3;

        /// <summary>
        /// result4
        /// </summary>
        public int statics4;

        /// <summary>
        /// result5
        /// </summary>
        public int statics5;

        /// <summary>
        /// result6
        /// </summary>
        public int statics6;

        /// <summary>
        /// Leaves all six counters at zero.
        /// </summary>
        public HeroStatics(){}

        /// <summary>
        /// 构造函数
        /// </summary>
        public HeroStatics(int statics1, int statics2, int statics3, int statics4, int statics5, int statics6)
        {
            this.statics1 = statics1;
            this.statics2 = statics2;
            this.statics3 = statics3;
            this.statics4 = statics4;
            this.statics5 = statics5;
            this.statics6 = statics6;
        }
    }

    /// <summary>
    /// Copies only the listed HeroFrame fields from the given hero, and any other base fields keep
    /// their defaults. A null hero throws on the first access. The six statistics here are strings,
    /// unlike the int counters in HeroStatics, so values must be formatted before being stored.
    /// </summary>
    public class HeroStaticsFrame : HeroFrame
    {
        public HeroStaticsFrame(HeroFrame hero)
        {
            HeroId = hero.HeroId;
            mIndex = hero.mIndex;
            position = hero.position;
            Level = hero.Level;
            RankLevel = hero.RankLevel;
            TeamNumCurrent = hero.TeamNumCurrent;
            TeamNumMax = hero.TeamNumMax;
            stationName = hero.stationName;
        }

        public string statics1;
        public string statics2;
        public string statics3;
        public string statics4;
        public string statics5;
        public string statics6;
    }

    public class TeamResult
    {
        /// <summary>
        /// Slot of this team in its army, the same kind of index that GetOneHeroInfo matches on for
        /// heroes.
        /// </summary>
        public int armyPos;
        public bool isDead;
        public int soliderCount;
        public int wounderSoliderCountSum;  //重伤士兵数
        public int comAtkDamageSum;         //造成伤害
        public int teamSkillCountSum;       //团队技能次数
        public int restoreSoliderCountSum;  //恢复或回满士兵数
        public int loseSoliderCountSum;     //损失士兵数
        /// <summary>
        /// A float, unlike the integer counts above, so fractional time adds up without rounding.
        /// </summary>
        public float attackTimeSum;         //战斗时间
    }
}
