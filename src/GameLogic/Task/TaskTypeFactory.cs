/*
 * Maps each task criteria number to a task class and builds a fresh, initialized instance of that
 * class on request. Init fills the table through Register, which stores the type under the enum's
 * int value. Create looks up a raw int, instantiates the stored type by reflection and calls its
 * Init before returning it. Create returns null for any number nothing was registered under, which
 * includes every number before Init has run. Destroy empties the table but keeps it, so Init can
 * fill it again.
 */
using System;
using System.Collections.Generic;

namespace Civilization.GameLogic.Task
{
    /// <summary>
    /// 任务类工厂
    /// </summary>
    public class TaskTypeFactory
    {
        // 类 字典 
        Dictionary<int, Type> dictionary;

        /// <summary>
        /// The table is created here rather than in Init, so Create can be called before Init and
        /// simply finds nothing.
        /// </summary>
        public TaskTypeFactory()
        {
            dictionary = new Dictionary<int, Type>();
        }
        // 初始化
        public void Init()
        {
            //加入字典等待取类型
            Register<TaskBuildLevel>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_BUILD_LEVEL);//建筑升级到任意等级
            // Each Register call adds one criteria-to-class entry. Register keeps the first class
            // seen for a key, so calling Init a second time without Destroy logs a ":has Contains"
            // error for every key here and changes nothing.
            Register<TaskArmyCapacity>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_ARMY_CAPACITY);//军队到达一定兵力
            Register<TaskLandOccupy>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_LAND_OCCUPY);//占领主城周围农地等资源
            Register<TaskExchange>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_EXCHANGE);// 进行限时的商城交易
            Register<TaskSpecalResOcc>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_SPECAIL_RES_OCC);//开启金矿、银矿或铜矿
            Register<TaskNobility>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_NOBILITY);//爵位升级
            Register<TaskOccupyCity>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_CITY_OCCUPY);//占领土著城市
            Register<TaskOccupyGuild>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_GUILD_OCCUPY);//公会占领土著城市
            Register<TaskGuildLevel>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_GUILD_LEVEL);//公会达到一定等级
            Register<TaskGuildNation>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_GUILD_NATION);//公会达到一定国力
            Register<TaskJoinGuild>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_JOIN_GUILD);//成功加入公会
            Register<TaskUnLockArea>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_UNLOCK_AREA);//解锁资源区域
            Register<TaskChallenge>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_CHALLENGE);//通过试炼指定关卡
            Register<TaskHeroLevel>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_HERO_LEVEL);//武将升级到任意等级
            Register<TaskPlayerLevel>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_PLAYER_LEVEL);//主角达到一定等级
            Register<TaskPubRecruit>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_PUB_RECRUIT);//进行一次酒馆招募
            // The pairing is set only by these calls, not by matching names: TaskCreatArmy serves
            // CREATE_ARMY, and further down TaskSliver serves PAY_SILVER_COUNT and
            // TaskGoldMineDuranle serves GOLD_MINE_DURABLE.
            Register<TaskCreatArmy>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_CREATE_ARMY);//创建出任意士兵
            Register<TaskRedifRecruit>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_REDIF_RECRUIT);//招募一次士兵(任意方式招募)
            Register<TaskTaxation>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_TAXATION);//提升军队容纳人口
            Register<TaskArmyCons>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_ARMY_CONS);//进行人口调配
            Register<TaskLandSweep>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_LAND_SWEEP);//消灭营地或叛军
            Register<TaskOutput>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_OUTPUT);//训练出任意士兵total>=2000
            Register<TaskFocusProd>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_FOCUS_PROD);//采集出指定资源
            Register<TaskOccPlayerRes>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_OCC_PLAYER_RES);//占领玩家资源城的矿田
            Register<TaskOccPlayerCity>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_OCC_PLAYER_CITY);//占领玩家城市
            Register<TaskOccPlayerSpeRes>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_OCC_PLAYER_SPE_RES);//占领玩家目标资源城市中n个特殊矿井
            Register<TaskChallengeN>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_CHALLENGE_N);//自由试炼撑过n关
            Register<TaskResOutPut>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_ALL_RES_OUTPUY);//主城内所有建筑总产量value(每小时在线)
            Register<TaskGuildBuild>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_GUILD_BUILD);//公会捐钱
            Register<TaskTalentPoint>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_TALENT_POINT);//武将花Value点天赋点
            Register<TaskArmyAddHero>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_ARMY_ADD_HERO);//上阵value次武将
            Register<TaskGuildTransport>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_GUILD_TRANSPORT);//公会跑镖
            Register<TaskTransferArmy>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_TRANSFER_ARMY);//行军移动值为value的行军路程
            Register<TaskOccGoldMine>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_OCC_GOLD_MINE);//开采value产量的金矿金币
            Register<TaskMigrate>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_MIGRATE);//土著城市迁移
            Register<TaskGoldMineDuranle>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_GOLD_MINE_DURABLE);//恢复value点金矿耐久
            Register<TaskCityDurable>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_S_CITY_DURABLE);//修复value点主城耐久
            Register<TaskMarketTrade>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_MARKET_TRADE);//在市场交易value次
            Register<TaskMarketBuy>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_MARKET_BUY);//市场购买任意资源x值
            Register<TaskHeroCount>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_HERO_COUNT);//拥有value个武将
            Register<TaskGuildMemOccCity>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_GUILD_MEM_OCC_CITY);//驻军城市
            Register<TaskSoldierLevelUp>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_SOLDIER_LEVEL_UP);//士兵进阶到value级
            Register<TaskHeroStageUp>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_STAGE_UP);//强化任意武将到value次
            Register<TaskHeroSkillLevelUp>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_SKILL_LEVEL_UP);//武将技能强化到value级
            Register<TaskUnLockSoldier>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_UNLOCK_SOLDIER);//解锁xxx士兵进阶
            Register<TaskFormationFullHero>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_FULL_HERO);//上阵6个武将
            Register<TaskCriteriaTypeGuildContribution>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_GUILD_CONTRIBUTION);// 公会贡献度
            Register<TaskCriteriaTypeArenaScore>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_ARENA_SCORE);// 竞技场积分
            Register<TaskCriteriaTypeExploit>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_EXPLOIT);// 大航海竞技场或禁卫军竞技场功勋奖励
            Register<TaskExpoitShopBuy>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_EXPLOIT_SHOP_BUY);// 大航海功勋商店购买
            Register<TaskDynamicRes>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_DYNAMIC_RES);//动态资源
            Register<TaskSkillLevel>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_SKILLLEVEL_AND_STARHERO);//指定武将达到指定技能等级
            Register<TaskArena>(TaskCriteriaTypes.TASK_CRITERIA_ARENA_REGION);//大航海或禁卫军 竞技场场次
            Register<TaskPayCard>(TaskCriteriaTypes.TASK_CRITERIA_PAY_CARD);//充值支付元素豆
            Register<TaskSoldierLevel>(TaskCriteriaTypes.TASK_CRITERIA_TYPE_SOLDIERLEVEL_AND_STARHERO);//指定武将达到指定士兵阶段
            Register<TaskTalent>(TaskCriteriaTypes.TASK_CRITERIA_TALENT);// 指定武将激活指定天赋
            Register<TaskEvolve>(TaskCriteriaTypes.TASK_CRITERIA_HERO_EVOLVE);// 指定武将进化
            Register<TaskDynamic>(TaskCriteriaTypes.TASK_CRITERIA_DYNAMICRES_COUNT);// 动态资源城市数量
            Register<TaskSliver>(TaskCriteriaTypes.TASK_CRITERIA_PAY_SILVER_COUNT);// 购买雇佣工作数量
            Register<TaskSumtreasurereward>(TaskCriteriaTypes.TASK_CRITERIA_SUMTREASUREREWARD_COUNT);//探索打开宝箱数量
            Register<TaskSumGtreWard>(TaskCriteriaTypes.TASK_CRITERIA_SUMGTREWARDCOUNT_COUNT);//探索完成次数
            Register<TaskOverRuins>(TaskCriteriaTypes.TASK_CRITERIA_OVER_RUINS_DV);//剿灭废墟小怪
            Register<TaskOverStrivefor>(TaskCriteriaTypes.TASK_CRITERIA_OVER_STRIVEFOR);//侦服叛军
            Register<TaskOccupy>(TaskCriteriaTypes.TASK_CRITERIA_OCCUPY_MC);//系统矿井
            Register<TaskMsWar>(TaskCriteriaTypes.TASK_CRITERIA_MS_WAR);//参与禁卫军
            Register<TaskPVP>(TaskCriteriaTypes.TASK_CRITERIA_PVP_GET_EXPLOIT);//参与航海禁卫军pvp
            Register<TaskHeroProp>(TaskCriteriaTypes.TASK_CRITERIA_HERO_PRO_ADD);//Main Attribute 属性
            Register<TaskDeclWarach>(TaskCriteriaTypes.TASK_CRITERIA_DECLWARACH_COUNT);//参与跨服战次数
            Register<TaskCombin>(TaskCriteriaTypes.TASK_CRITERIA_COMBIN_STAR4_HERO);//组合suit
            Register<TaskCollect>(TaskCriteriaTypes.TASK_CRITERIA_COLLECT);
            Register<TaskSearch>(TaskCriteriaTypes.TASK_CRITERIA_SEARCH);//探索
            // TaskSearch and TaskSalvage share the same trailing note but are separate classes
            // keyed by distinct criteria, SEARCH and SALVAGE.
            Register<TaskSalvage>(TaskCriteriaTypes.TASK_CRITERIA_SALVAGE);//探索
            Register<TaskTrain>(TaskCriteriaTypes.TASK_CRITERIA_TRAIN);//训练 
            Register<TaskBeginEvent>(TaskCriteriaTypes.TASK_CRITERIA_BEGIN_EVENT);//特别剧情第一次开始或启动任务
            // From here on the criteria enum names end in a letter suffix (SMALL_TRE_A,
            // WILD_BUILDING_C and so on) and share little with the class names, so each pairing
            // has to be read from its own line.
            Register<TaskDefeatInRegion>(TaskCriteriaTypes.TASK_CRITERIA_SMALL_TRE_A);//大地图区域打死值为x的小宝库次数
            Register<TaskOccupyInRegion>(TaskCriteriaTypes.TASK_CRITERIA_WILD_BUILDING_C);//大地图区域占领名称为某值的野外建筑次数
            Register<TaskPurchaseInRegion>(TaskCriteriaTypes.TASK_CRITERIA_TRADE_TALK_TASK_A);//大地图区域进行交易次数
            Register<TaskSearchInRegion>(TaskCriteriaTypes.TASK_CRITERIA_SEARCH_TASK_G);//大地图区域进行探索次数
            Register<TaskSearchMoneyRegion>(TaskCriteriaTypes.TASK_CRITERIA_SEARCH_TASK_D);//大地图区域进行探索并获得money次数
            Register<TaskSeekAttackInRegion>(TaskCriteriaTypes.TASK_CRITERIA_BIG_TRE_TASK_B);//大地图区域寻找并攻打name矿井次数
        }
        /// <summary>
        /// 注册一个类型
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        private void Register<T>(TaskCriteriaTypes key) where T : TaskTypeBase
        {
            if (this.dictionary != null)
            {
                // Keys are compared as the enum's int value, the same form Create receives, so an
                // enum member and an int from elsewhere find the same entry.
                if (!this.dictionary.ContainsKey((int)key))
                {
                    // Only the Type is stored, and each Create call makes a new object, so no two
                    // callers share a task instance.
                    this.dictionary.Add((int)key, typeof(T));
                }
                else
                {
                    // A duplicate key keeps the class registered first and only logs the key with
                    // ":has Contains". No exception is thrown, so Init continues with the
                    // remaining registrations.
                    Launch.Helpers.LogHelper.LogError(new object[]
                    {
                        key,
                        ":has Contains"
                    });
                }
            }
        }

        // 创建
        public TaskTypeBase Create(int criteriaType)
        {
            // No null check on the table is needed here in the shown code, because the constructor
            // creates it and Destroy only clears it.
            Type type = null;
            if (dictionary.TryGetValue(criteriaType, out type) && type != null)
            {
                // CreateInstance needs a public parameterless constructor, and the task classes
                // shown use theirs to set TaskCriteriaType. A class without one makes this call
                // throw rather than return null. The as-cast cannot yield null here because
                // Register only accepts types derived from TaskTypeBase.
                TaskTypeBase task = Activator.CreateInstance(type) as TaskTypeBase;
                // Init runs before the caller sees the task; for the unlock-area and
                // unlock-soldier tasks it does nothing.
                task.Init();
                return task;
            }
            // Unknown criteria numbers, and any number before Init, give null, so callers must
            // handle a missing task.
            return null;
        }
        // 销毁
        public void Destroy()
        {
            // Clearing keeps the dictionary object itself, so after Destroy Create returns null
            // and Init can register everything again without duplicate errors.
            if (dictionary != null)
                dictionary.Clear();
        }
    }

}
