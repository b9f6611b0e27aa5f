/*
 * Ids of game features that can be switched on or off, starting at 1 and counting up implicitly.
 * Inserting an entry mid-list shifts every implicit value after it.
 */
namespace Civilization.GameLogic.GameFuncSwitch
{
    public enum SWITCH_FUNCTION
    {
        /// <summary>
        /// Starting at 1 shifts each implicit value up by one, so CHAT below is 15 and
        /// GLOBAL_EAIGIFT is 22.
        /// </summary>
        SWITCH_FUNCTION_AREA_UNLOCK = 1,			//领地矿点解锁（铁匠铺界面）
        SWITCH_FUNCTION_FORCE_COLLECT,				//强行采集（主城界面）
        SWITCH_FUNCTION_BUILD_LEVELUP,				//建筑升阶（建筑详情界面）
        SWITCH_FUNCTION_BUILD_CANCEL,				//取消建筑（主城界面）
        SWITCH_FUNCTION_BUILD_QUICK,				//快速建造（主城界面）
        SWITCH_FUNCTION_BUILD_MARKET,				//商店（街道界面
        SWITCH_FUNCTION_BUILD_RECRUIT,				//酒馆（兵营界面）
        SWITCH_FUNCTION_BUILD_SCIE_TECH,			//科员（兵营界面）
        SWITCH_FUNCTION_BUILD_TAXATION,				//征收（府衙界面）
        SWITCH_FUNCTION_AFFAIRS,					//事务开关
        SWITCH_FUNCTION_GUIDE,						//引导开关
        SWITCH_FUNCTION_WORLD_TREND,				//世界动态
        SWITCH_FUNCTION_MAIL,						//邮件
        SWITCH_FUNCTION_TASK,						//任务
        SWITCH_FUNCTION_CHAT,						//聊天
        SWITCH_FUNCTION_SHOP,						//商城
        SWITCH_FUNCTION_SHOP_PAY,					//充值
        SWITCH_FUNCTION_MONTH_CARD,					//玩家月卡
        SWITCH_FUNCTION_BUILD_PUB,					//酒馆
        SWITCH_FUNCTION_WORLDCHAT_LOG, //世界聊天日志
        SWITCH_FUNCTION_EXCHANGE_ITEM_CARD, //道具兑换
        SWITCH_FUNCTION_GLOBAL_EAIGIFT, //全民有礼

        //每日活动
        SWITCH_FUNCTION_ALLIANCEACTIVITY1,
        /// <summary>
        /// The twelve daily activity switches take 23 through 34, with ALLIANCEACTIVITY1 at 23.
        /// </summary>
        SWITCH_FUNCTION_ALLIANCEACTIVITY2,
        SWITCH_FUNCTION_ALLIANCEACTIVITY3,
        SWITCH_FUNCTION_ALLIANCEACTIVITY4,
        SWITCH_FUNCTION_ALLIANCEACTIVITY5,
        SWITCH_FUNCTION_ALLIANCEACTIVITY6,
        SWITCH_FUNCTION_ALLIANCEACTIVITY7,
        SWITCH_FUNCTION_ALLIANCEACTIVITY8,
        SWITCH_FUNCTION_ALLIANCEACTIVITY9,
        SWITCH_FUNCTION_ALLIANCEACTIVITY10,
        SWITCH_FUNCTION_ALLIANCEACTIVITY11,
        SWITCH_FUNCTION_ALLIANCEACTIVITY12,

        //活动预告
        SWITCH_FUNCTION_ACTIVETASK, //小额充值	
        /// <summary>
        /// ACTIVETASK is 35, so these implicit values run from 36 up to 41 for BIG_TREASUREWELFARE.
        /// </summary>
        SWITCH_FUNCTION_TREASUREWELFARE, //寻宝活动	
        SWITCH_FUNCTION_FRISTCHARGE,// 首充活动
        SWITCH_FUNCTION_FOUNDATION,// 等级投资
        SWITCH_FUNCTION_INVEST,// 投资计划
        SWITCH_FUNCTION_RENAME,// 改名活动
        SWITCH_FUNCTION_BIG_TREASUREWELFARE, // 大转盘活动
        /// <summary>
        /// The explicit 46 leaves 42 to 45 unused. If five or more implicit entries were added
        /// above, one would reach 46 and duplicate this id, which C# allows without error.
        /// </summary>
        SWITCH_FUNCTION_GUILD_SCITY_WAR = 46, //公会(关卡战)
        SWITCH_FUNCTION_SINGU_SEED = 47, //技能种子
    }
}
