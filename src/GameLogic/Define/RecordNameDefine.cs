/*
 * Holds record-name strings as constants in two classes: a long list in RecordNameDefine and a
 * short one in ItemRecordNameDef. Nothing here computes anything. The string value is what
 * identifies a record, while the constant name is only how code refers to it. Values mix
 * snake_case, PascalCase and one dotted form, and several differ from their constant names, so a
 * new entry should copy the exact text of the record it names.
 */
namespace Civilization.GameLogic.Define
{
    /// <summary>
    /// No two constants in this class share a value, and none repeats a value from
    /// ItemRecordNameDef. This keeps one record from being reached under two names, so any addition
    /// should stay distinct from every existing string in both classes.
    /// </summary>
    public class RecordNameDefine
    {
        /// <summary>
        /// 未被占领的名城
        /// </summary>
        public const string UNOCCUPY_FAMOUSCITY = "camp_neutral_region";

        /// <summary>
        /// Plain and other_ variants are distinct strings, for example "march_rec" and
        /// "other_march_rec", and likewise "army_pos_rec" and "other_army_pos_rec" below. Code
        /// handling the other_ variant needs its own constant.
        /// </summary>
        public const string RECORDNAME_CITY = "city_rec";
        public const string RECORDNAME_MARCH = "march_rec";
        public const string RECORDNAME_OTHER_MARCH = "other_march_rec";

        /// <summary>
        /// This is the only value here containing a dot, and it is written out in full as
        /// "Game.GuildRecNew" with no separate prefix constant, so the whole string has to be kept
        /// together.
        /// </summary>
        public const string RECORDNAME_VIR_GUILD = "Game.GuildRecNew";
        public const string AUTO_DEFEND_ARMY_REC = "auto_defend_army_rec";
        public const string RECORDNAME_ARMY_POS = "army_pos_rec";
        public const string RECORDNAME_OTHER_ARMY_POS = "other_army_pos_rec";//试炼场中的另一部分军对坐标
        public const string RECORDNAME_UNLOCKEXPLORE_AREA = "unlock_explore_rec";
        public const string RECORDNAME_UNLOCKVIEW_AREA = "unlock_view_region_rec";
        public const string RECORDNAME_UNLOCKFOG_AREA = "unlock_fog_rec";
        public const string RECORDNAME_RESOURCE = "resource_rec";
        public const string RECORDNAME_CITY_RESOURCE_REC = "city_resource_rec";    //城市资源税收
        public const string RECORDNAME_SKILL_STORAGE = "skill_storage_rec";
        public const string RECORDNAME_SKILL_LEARN = "skill_learn_rec";
        /// <summary>
        /// These three unlock names are PascalCase, while unlock_explore_rec,
        /// unlock_view_region_rec and unlock_fog_rec just above are snake_case. They are separate
        /// strings and cannot be derived from one another.
        /// </summary>
        public const string RECORDNAME_UNLOCK_AREA = "UnlockAreaRec";
        public const string RECORDNAME_UNLOCKLINEREC = "UnlockLineRec";
        public const string RECORDNAME_UNLOCK_CHUNK = "UnlockChunkRec";
        public const string RECORDNAME_BUILD_CONSTRUCT_AND_UPGRADE = "BuildingIndexRec";
        public const string RECORDNAME_BUILD_QUEUE = "BuildingQueueRec";
        public const string RECORDNAME_COLLECTPOS = "CollectPosRec";
        public const string CHALLENGE_REWARD_REC = "challenge_reward_rec";
        /// <summary>
        /// The plain, new and rank challenge records are three different strings: challenge_rec,
        /// challenge_rec_new and challenge_rec_rank. The variant word follows the base name rather
        /// than preceding it.
        /// </summary>
        public const string RECORDNAME_CHALLENGE_REC = "challenge_rec";

        public const string RECORDNAME_NEW_CHALLENGE_REC = "challenge_rec_new";//ch_rec新副本记录

        public const string CHALLENGE_GUARD_REC = "challenge_guard_rec";
        public const string RECORDNAME_RANK_CHALLENGE_REC = "challenge_rec_rank";
        public const string RECORDNAME_RANK_CHA_REWARD_REC = "rank_reward_rec";
        

        public const string BUILDING_RECRUIT_RECORD = "BuildingRecruitRec";
        /// <summary>
        /// 玩家王都记录
        /// </summary>
        public const string RECORDNAME_PLAYER_CAPITAL_REC = "player_capital_rec";

        public const string RECORDNAME_PUBRECRUIT_RECORD = "PubRecruitRec";
        /// <summary>
        /// 酒馆卡包刷新记录
        /// </summary>
        public const string RECORDNAME_PUB_CARDPACK_REFRESH_RECORD = "pub_cardpack_refresh_rec";
        public const string RECORDNAME_CITY_ARMY_REC = "city_army_rec";
        /// <summary>
        /// redis中的
        /// </summary>
        public const string RECORDNAME_TRANSFER_ARMY_REC = "transfer_army_rec";
        public const string RECORDNAME_PUBFAVORREC_RECORD = "PubFavorRec";
        public const string RECORDNAME_PLAYER_GRID = "player_grid_rec";
        public const string RECORDNAME_TAXATIONDECREEREC = "TaxationDecreeRec";
        public const string RECORDNAME_MARKETRECORD = "MarketRec";
        public const string RECORDNAME_EXPLOITSHOPREC = "ExploitShopRec";
        /// <summary>
        /// 竞技场商店
        /// </summary>
        public const string RECORDNAME_ARENASHOPREC = "ArenaShopRec";
        /// <summary>
        /// 城池额外数据
        /// </summary>
        public const string RECORDNAME_CITYEXTRARECORD = "city_rec_extra";
        /// <summary>
        /// 系统邮件
        /// </summary>
        public const string RECORDNAME_MAILRECORD = "system_mail_rec";

        /// <summary>
        /// From here the values alternate between snake_case, such as fort_log_rec, and PascalCase
        /// ending in Record or Rec, such as TaskRecord and DailyAffairsRec. The constant's prefix
        /// does not tell which style the value uses.
        /// </summary>
        public const string RECORDNAME_FORTLOGRECORD = "fort_log_rec";
        public const string RECORDNAME_TASKRECORD = "TaskRecord";
        public const string RECORDNAME_TASKREWARDRECORD = "TaskRewardRecord";
        public const string RECORDNAME_DAILYAFFAIRSRECORD = "DailyAffairsRec";
        public const string RECORDNAME_TAXATIONGETRECORD = "TaxationGetRec";

        /// <summary>
        /// 世界大势完成领取奖励的记录
        /// </summary>
        public const string RECORDNAME_WorldTrendRewardRec = "WorldTrendRewardRec";
        public const string RECORDNAME_GUIDECANRECORD = "GuideCanRec";
        public const string RECORDNAME_HeroHistory = "hero_history_rec";//武将记录

        /// <summary>
        /// 城市采集记录
        /// </summary>
        public const string RECORDNAME_CITY_Base_REC = "city_base_res_rec";

        public const string RECORDNAME_SCIETECHCHOOSEREC = "ScieTechChooseRec";

        public const string RECORDNAME_SCIETECHFINISHREC = "ScieTechFinishRec";

        public const string RECORDNAME_SCIETECHINVESTREC = "ScieTechInvestRec";

        public const string RECORDNAME_ACHIEVEMENTREC = "AchievementRec";

        /// <summary>
        /// collect_rec and collect_history_rec are separate from CollectPosRec above; the three
        /// differ in letter case as well as wording.
        /// </summary>
        public const string RECORDNAME_ARMY_COLLECT = "collect_rec";            //采集信息
        public const string RECORDNAME_HISTROY_COLLECT="collect_history_rec";   //采集历史记录

        public const string RECORDNAME_BJ_NoteLevelRec = "BJ_NoteLevelRec";

        /// <summary>
        /// The ForQQ variant is a separate constant with its own full string, not a suffix added to
        /// BJ_NoteLevelRec at run time.
        /// </summary>
        public const string RECORDNAME_BJ_NoteLevelRecForQQ = "BJ_NoteLevelRecForQQ";

        /// <summary>
        /// redis中key
        /// </summary>
        public const string RECORDNAME_Red_Point = "red_note_rec";

        public const string RECORDNAME_HERO_OFFICER_REC = "OfficerRec";
        public const string RECORDNAME_HEADFRAME = "head_frame_rec";
        /// <summary>
        /// The value, PlayerDysPhotoRec, shares no wording with the constant name RECORDNAME_HEAD,
        /// so search by the value when tracing this record.
        /// </summary>
        public const string RECORDNAME_HEAD = "PlayerDysPhotoRec";
        public const string RECORDNAME_FRIENDS = "friend_rec";
        public const string RECORDNAME_MEDALS = "player_medal_rec";
        public const string REPORT_PERSONALL = "ReportPersonallyRec";
        public const string REPORT_FAVORITES = "ReportFavoritesRec";

        public const string REPORT_OVERLAY = "ReportOverlayRec";

        public const string RECORDNAME_APPLYFRIENDS = "friend_apply_rec";
        public const string RECORDNAME_CONTACTS = "contact_rec";
        public const string RECORDNAME_BLACKLIST = "blacklist_rec";


        public const string GUILDWAR_INFO = "guild_war_info_rec";
        public const string RECORDNAME_CHARGEITEMREC = "charge_item_record";

        public const string RECORDNAME_LINK = "link_obj_rec";

        public const string RECORDNAME_GENERALREWARD = "GeneralRewardRec";

        public const string RECORDNAME_REGIONVERSION = "region_version_rec";//大区和主城和公会数据版本


        public const string RECORDNAME_VITALITYTASK = "DailyVitalityRec";           //每日活跃度系统

        public const string STYLE_RECORD = "style_rec_new";                         //款式信息记录

        public const string INNER_STYLE_RECORD = ""; //扣费信息记录

        public const string HEROW_TYPE_COUNT_REC = "herow_type_count_rec";          //武将消耗数量记录

        public const string LOTTERY_BUY_COUNT_REC = "lottery_buy_count_rec";       //大转盘抽奖次数记录

        /// <summary>
        /// 玩家战略情报等级信息
        /// </summary>
        public const string WAR_STRATAGEM_REC = "WarStratagemRec";


        /// <summary>
        /// exploit_rec is distinct from ExploitShopRec and from the ExploitShopCfg configuration
        /// key, even though all three share a stem.
        /// </summary>
        public const string EXPLOIT_REC = "exploit_rec";                            //功勋系统信息

        public const string ExChangeRec = "ExChangeRec";                            //兑换信息

        /// <summary>
        /// undis 个人建筑
        /// </summary>
        public const string PERSONAL_BUILD = "PersonalBuildingRec";

        //CSShop
        public const string CSSHOPREC = "CSShopRec";
        public const string DYNAMICACTIVITYREC = "DynamicActivityRec";
        public const string NATION_SHOP_BUY_REC = "nation_shop_buy_rec";            //展翼商店每日重置计时Rec

        public const string CUSTOMFORMATIONREC = "CustomFormationRec";          //自定义阵型
        public const string TRADE_HOUSE_EXCHANGE_REC = "trade_house_exchange_rec";      //贸易行兑换信息
        public const string TRADE_HOUSE_PLAYER_EXCHANGE_REC = "trade_house_player_exchange_rec";    // 贸易行玩家兑换信息
        public const string TRADE_HOUSE_NEW_TASK_UID_REC = "trade_house_new_task_uid_rec";          // 贸易行新的任务Uid
        /// <summary>
        /// The constant name speaks of player trade house data, but the value is
        /// trade_house_task_rec; the value is what identifies the record.
        /// </summary>
        public const string PLAYER_TRADE_HOUSE_DATA_REC = "trade_house_task_rec";                   // 贸易行玩家任务数据

        //战场
        public const string BATTLEFIELD_ITEM_REC = "BattleField_Item_Rec";
        
        // hero_Rec
        public const string BATTLEFIELD_HERO_REC = "BattleField_Hero_Rec";

        /// <summary>
        /// 建筑升级领取奖励记录
        /// </summary>
        public const string BUILD_UPDATE_GET_REWARD_REC = "build_update_get_reward_rec";

        /// <summary>
        /// 记录推送唯一标志的Key
        /// </summary>
        public const string PUSH_EVENT_REC = "push_event_rec";

    }

    /// <summary>
    /// A second, separate list of record names whose constants mostly carry Hero, Assist or
    /// TalentTree prefixes. It mixes the same naming styles as RecordNameDefine.
    /// </summary>
    public class ItemRecordNameDef
    {
        public const string HeroSkillRec = "skill_rec";
        public const string AssistSkillRec = "AssistSkillRec";
        /// <summary>
        /// AssistEventRec maps to the short value EventRec, and FreeTalentTreeRec below maps to
        /// TalentBookRec. In both cases the value differs from the constant name.
        /// </summary>
        public const string AssistEventRec = "EventRec";
        public const string HeroEquipRec = "equipment_rec";
        public const string TalentTreeRec = "TalentTreeRec";
        public const string FreeTalentTreeRec = "TalentBookRec";
        public const string HeroSoldierTypeRec = "soldier_type_rec";
        public const string HeroBondRec = "bond_rec";
    }
}
