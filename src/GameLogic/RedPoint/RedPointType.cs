/*
 * Ids for red notification markers, the server notification kinds, guild relation notices and a
 * show flag. Most RedPointType values are implicit, so each entry's number depends on its
 * position, and inserting one renumbers everything after it.
 */
namespace Civilization.GameLogic.RedPoint
{
    public enum RedPointType
    {
        NONE = 0, // 无
        /// <summary>
        /// Implicit numbering makes TASK 1, MAIL 2 and PUB 3, then continues by one per entry up to
        /// FRIEND at 20.
        /// </summary>
        RED_TYPE_TASK, // 主城任务（ buildid为202）
        RED_TYPE_MAIL, // 主城酒馆邮件（buildid 201)
        RED_TYPE_PUB, // 酒馆（Buildid 401)
        RED_TYPE_GUILD,
        RED_TYPE_BATTLEREPORT,
        RED_TYPE_ARMY,
        RED_TYPE_HERO,
        RED_TYPE_ERA,
        RED_TYPE_NEW_ERA,
        RED_TYPE_TRADE,
        RED_TYPE_INFREDIF,
        RED_TYPE_CAVREDIF,
        ED_TYPE_ARCREDIF,
        RED_TYPE_TAXTION,
        RED_TYPE_FORCERES,
        RED_TYPE_CGFOMATION,
        RED_TYPE_CGGENERAL,
        RED_TYPE_ELITE,
        RED_TYPE_UNLOCK_AREA, // 铁匠铺解锁领地矿点
        RED_TYPE_FRIEND, // 好友

        RED_TYPE_ACHIEVEMENT, // 成就（buildid 203）
        RED_TYPE_BATTLEARENA, 

        RED_TYPE_TRAINGENERAL,

        RED_TYPE_SENVENLOGIN, //七天登陆

        RED_TYPE_TROOPSREDPOINT, //出战红点

        RED_TYPE_CHALLENGEREDPOINT, //活动红点
        RED_TYPE_OPERATIONREDPOINT, //运营红点

        RED_TYPE_HBGIFT, //联盟礼包
        RED_TYPE_VITALITYTASK, //精力日常任务
        RED_TYPE_RUINSBATTLE,
        RED_TYPE_TREASURE,

        // --福利页面更改红点
        RED_TYPE_LOGIN_ACTIVITY,    // 登陆活动红点
        /// <summary>
        /// LOGIN_ACTIVITY above is 32, so this welfare group runs 33 to 40 and OTHER_TASK is 41.
        /// </summary>
        RED_TYPE_WELFARE_ACTIVITY,  // 欢庆活动红点
        RED_TYPE_WELFARE_GROUTH,    // 成长基金页面红点
        RED_TYPE_WELFARE_INVEST,    // 投资计划页面红点
        RED_TYPE_WELFARE_WEEK,      // 周礼包页面红点
        RED_TYPE_WELFARE_MONTH,     // 月礼包页面红点
        RED_TYPE_WELFARE_FIRST_PAY, // 首充活动红点
        RED_TYPE_WELFARE_FOUNDATION, // 等级投资红点
        RED_TYPE_WELFARE_EXCHANGE,  // 兑换活动红点
        RED_TYPE_OTHER_TASK,	//其他活动 

        //引导界面英灵碎片获取引导
        HERO_ASSIST,

        //新手
        BD_Noob,
        /// <summary>
        /// HERO_ASSIST is 42 and BD_Noob 43, so the BD and QQDT entries take 43 to 48.
        /// </summary>
        BD_DiaryGift,
        BD_UpgradeGift,

        QQDT_Noob,
        QQDT_DiaryGift,
        QQDT_UpgradeGift,

        /// <summary>
        /// The explicit 50 leaves 49 unused. Adding two or more entries before it would make an
        /// implicit value reach 50 and duplicate this id, which C# accepts silently.
        /// </summary>
        RED_TYPE_NEW_FOMATION = 50,//新英雄编队

        /// <summary>
        /// Entries after the explicit 50 continue from it: 51 and 52, then 53 and 54 for the two
        /// world entries.
        /// </summary>
        RED_TYPE_RANK_FOMATION, // 军机运枢红点(远古战场专属)
        RED_TYPE_RANK_SEABORNETRADE, // 海上贸易红点（远古战场专属)

        RED_TYPE_WORLD_SIN_SEED, //世界异动点
        RED_TYPE_WORLD_LAND_COLLECT, //集字大赢红点
    };

    /// <summary>
    /// Server notification kinds, numbered implicitly from GUILD at 0 up to WELFARE_FOUNDATION at
    /// 14.
    /// </summary>
    public enum S2C_NOTIFY_TYPE
    {
        NEW_NOTIFY_GUILD = 0,		//联盟邀请
        NEW_NOTIFY_ARMY,			//行军结束
        NEW_NOTIFY_TALENT_CHANGE,	//学习天赋	
        NEW_NOTIFY_NEW_ERA,			//新时代
        NEW_NOTIFY_ERA_REWARD_NOT_GET,			//时代页面-->个人成就页面未领取奖励
        NEW_NOTIFY_CAPACITY_REWARD_NOT_GET,		//时代页面-->国运方略页面未领取奖励
        NEW_NOTIFY_WEEK_REWARD_NOT_GET,			//领取战令奖励
        NEW_NOTIFY_DYNAMIC_REWARD_NOT_GET,		//动态活动是否有奖励可领取
        NEW_NOTIFY_GUILD_LUCKY_GIFT_NOT_GET,		//联盟幸运礼包
        NEW_NOTIFY_WELFARE_GROUTH,      //成长基金
        NEW_NOTIFY_WELFARE_INVEST,      // 投资计划
        NEW_NOTIFY_WELFARE_WEEK,        // 周礼包
        NEW_NOTIFY_WELFARE_MONTH,      // 月礼包
        NEW_NOTIFY_WELFARE_FIRST_PAY,   // 首充相关
        NEW_NOTIFY_WELFARE_FOUNDATION,   // 等级投资相关
    }

    /// <summary>
    /// Guild relation notices start at 1, so 0 has no name here.
    /// </summary>
    public enum S2C_ALI_NOITIFY_TYPE
    {
        NEW_NOTIFY_GUILD_ADD_MEMBER = 1,	//关系通知，玩家被加入联盟，则成员列表新增该成员
        NEW_NOTIFY_GUILD_RELATION = 2,	//关系通知，联盟外交条约变更通知
    }
    /// <summary>
    /// Holds only SHOW = 1, so this enum's zero default has no name.
    /// </summary>
    public enum SHOWTYPE
    {
        SHOW = 1,			//显示
    }
}
