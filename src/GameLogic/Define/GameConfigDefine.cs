/*
 * Collects the string keys for game configuration entries in one class. Most are const fields
 * whose value repeats the field name. The four chat level-limit keys are static properties
 * instead. Each time one is read, it chooses between a plain key and an "Internet_"-prefixed key
 * based on Civilization.Launch.LaunchInfo.bInternet.
 */
namespace Civilization.GameLogic.Define
{
    public class GameConfigDefine
    {
        /// <summary>
        /// Because these are const, each value is copied into calling code when that code is
        /// compiled, so a changed value here only takes effect in code rebuilt against it.
        /// </summary>
        public const string GeneralChallengeSkipLevel = "GeneralChallengeSkipLevel";
        public const string WearyValue = "WearyValue";
        public const string FreeTime = "FreeTime";
        public const string NoticeCanFreeTime = "NoticeCanFreeTime";
        public const string ScaleDistance = "ScaleDistance";

        public const string FavorTotal = "FavorTotal";
        public const string FreshFree = "FreshFree";
        public const string FreshCopper = "FreshCopper";
        public const string CopperCost = "CopperCost";
        public const string SilverCount = "SilverCount";
        public const string FreshSilver = "FreshSilver";
        public const string FortSoldier = "FortSoldier";
        public const string FortCoefficient = "FortCoefficient";
        public const string CreateRoleNameMax = "CreateRoleNameMax";
        public const string CreateAllianceBuildNameMax = "CreateAllianceBuildNameMax";
        public const string FogTenValue = "FogTenValue";
        public const string FogFortyValue = "FogFortyValue";
        public const string FightHeadPosOffset = "FightHeadPosOffset";
        public const string MailCount = "MailCount";

        /// <summary>
        /// This is a property rather than a const, so it cannot be used as a switch case label or
        /// an attribute argument. Its value follows bInternet at the moment of each read.
        /// </summary>
        public static string WorldChatLevelLimt
        {
            get
            {
                // The two keys differ only by the "Internet_" prefix: with bInternet true this
                // returns "Internet_WorldChatLevelLimt", otherwise "WorldChatLevelLimt". The other
                // three chat level-limit properties follow the same pattern.
                if (Civilization.Launch.LaunchInfo.bInternet)
                    return "Internet_WorldChatLevelLimt";
                else
                    return "WorldChatLevelLimt";
            }
        }

        public static string RegionChatLevelLimt
        {
            get
            {
                if (Civilization.Launch.LaunchInfo.bInternet)
                    return "Internet_RegionChatLevelLimt";
                else
                    return "RegionChatLevelLimt";
            }
        }

        public static string NewWorldChatLevelLimt
        {
            get
            {
                if (Civilization.Launch.LaunchInfo.bInternet)
                    return "Internet_NewWorldChatLevelLimt";
                else
                    return "NewWorldChatLevelLimt";
            }
        }

        public static string AncientChatLevelLimit
        {
            get
            {
                if (Civilization.Launch.LaunchInfo.bInternet)
                    return "Internet_AncientChatLevelLimit";
                else
                    return "AncientChatLevelLimit";
            }
        }
        /// <summary>
        /// From WorldChatCost on, the keys are plain consts again and do not depend on bInternet.
        /// </summary>
        public const string WorldChatCost = "WorldChatCost";
        public const string FreshMarketCost = "FreshMarketCost";

        public const string MaxFreeCount = "MaxFreeCount";
        public const string FreeCostMoney = "FreeCostMoney";
        public const string FreeCostTime = "FreeCostTime";

        public const string MarchArmyRetreat = "MarchArmyRetreat";
        public const string DemiseTime = "DemiseTime";
        public const string MaxInputCount = "MaxInputCount";

        public const string MainCityCastlePos = "MainCityCastlePos";
        public const string SubCityCastlePos = "SubCityCastlePos";
        public const string CloseBattleResultTimer = "CloseBattleResultTimer";
        public const string NextGeneralChallengeWaitForSeconds = "NextGeneralChallengeWaitForSeconds";
        /// <summary>
        /// The field name is shorter than its value. The string
        /// "CloseBattleResultTimerWhenChallengeTypeIsGeneral" is the key, so renaming the field
        /// leaves the key unchanged, while editing the string changes which entry is meant.
        /// </summary>
        public const string CloseBattleResultTimerWhenGeneral = "CloseBattleResultTimerWhenChallengeTypeIsGeneral";
        public const string ArmyCostPower = "ArmyCostPower";
        public const string SearchInFogCostPower = "SearchInFogCostPower";
        public const string StudySingularityCostPower = "StudySingularityCostPower";
        /// <summary>
        /// 世界地图 行军UI 行军格子数量
        /// </summary>
        public const string WorldMap_March_Max = "WorldMap_March_Max";

        /// <summary>
        /// 招降前移动城市代价
        /// </summary>
        public const string CMCCBroadCast = "CMCCBroadCast";
        /// <summary>
        /// 需要立即搬迁城市所需描述
        /// </summary>
        public const string ImmediatelyMoveCity = "ImmediatelyMoveCity";
        /// <summary>
        /// 红鸟增益
        /// </summary>
        public const string RedifSoldierEffect = "RedifSoldierEffect";

        //聊天冷却时间
        public const string WroldChatCD = "WroldChatCD";
        /// <summary>
        /// Each chat channel has its own cooldown key, separate from the level-limit properties
        /// above, and none of the cooldown keys varies with bInternet.
        /// </summary>
        public const string RegionChatCD = "RegionChatCD";
        public const string AncientChatCD = "AncientChatCD";

        /// <summary>
        /// 功绩商店信息
        /// </summary>
        public const string ExploitShopCfg = "ExploitShopCfg";
        public const string ArenaShopCfg = "ArenaShopCfg";
        public const string HeroExpReduceCfg = "HeroExpReduceCfg";
        public const string SevenDayTime = "SevenDayTime";
        public const string MarketOpenList = "MarketOpenList";
        public const string TreasureActivityTime = "TreasureActivityTime";
        public const string TreasureAcivityCost = "TreasureAcivityCost";
        public const string SpeedUpMaxCost = "SpeedUpMaxCost";
        public const string ExportIcon = "ExportIcon";//从服务端获取保存数据头像
    }
}
