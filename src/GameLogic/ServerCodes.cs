namespace Civilization.GameLogic
{
    // Sub codes and values that server messages and records carry, under the names the services
    // and panels read them by.

    /// <summary>
    /// Kind of area an unlocked fog record frees (UnlockFogAreaInfo.nType).
    /// </summary>
    public enum FreeAreaType
    {
        PROVINCE = 1,
        URBAN_AREA = 2,
    }

    /// <summary>
    /// Ancient country of a city or alliance; NONE_COUNTRY for one without.
    /// </summary>
    public enum ANCIENT_COUNTRY
    {
        NONE_COUNTRY = 0,
        ANCIENT_COUNTRY_LDY = 1,
    }

    /// <summary>
    /// Resource types of player grids; the special resource farms start at BT_ResFarm.
    /// </summary>
    public enum eBuildType
    {
        BT_ResFarm = 1,
        BT_ResGranary = 2,
    }

    /// <summary>
    /// Commands of the move service message.
    /// </summary>
    public enum MoveServiceCommand : byte
    {
        MSC_TRAIN_START = 1,
        MSC_TRAIN_END = 2,
    }

    /// <summary>
    /// Chat sub channels, numbered after the chat room types (ChatTypeData).
    /// </summary>
    public enum EnumChatChannel
    {
        EnumChatSubChannel_Talent = 12,
    }

    /// <summary>
    /// Result of changing the player notice.
    /// </summary>
    public enum ChangePlayerNoticeRet
    {
        SUCCESS = 0,
        IN_DISK = 1,
    }

    /// <summary>
    /// Slot of a custom message where its sub code starts; slots 0 and 1 hold the message head.
    /// </summary>
    public enum CSCustom
    {
        START_SUB = 2,
    }

    /// <summary>
    /// Abandon state of a tile: 0 can be abandoned, 1 is being abandoned and can be cancelled.
    /// </summary>
    public enum AbandonTileEnum
    {
        CARN_ABANDON_TILE = 0,
        CANCEL_ABANDON_TILE = 1,
    }

    /// <summary>
    /// Operations of the trade house option request.
    /// </summary>
    public enum TradeHouseSelectOptionOpCode
    {
        TRADE_HOUSE_SELECT_OPT_OP_SELECT_OPT = 1,
    }

    /// <summary>
    /// What a scene switch carries in its first slot.
    /// </summary>
    public enum SwitchSceneParams
    {
        FightDataReport = 1,
    }

    /// <summary>
    /// Map replies (message 201) after the world scene sub codes: the owner names of grids.
    /// </summary>
    public enum SC_INFO
    {
        SC_NAME = 29,
    }

    /// <summary>
    /// Row a refilled list shows first.
    /// </summary>
    public enum RefillCellType
    {
        MIDDLE = 1,
    }

    /// <summary>
    /// Battle modes handed to the army chooser as the battle type.
    /// </summary>
    public static class NBattleMode
    {
        public const int NBATTLE_MODE_HERO_HUNT = 1;
    }

    /// <summary>
    /// Cost types of market items.
    /// </summary>
    public enum CostType
    {
        COST_TYPE_HERO_EVOLUTION = 1,
    }

    /// <summary>
    /// Common server operations.
    /// </summary>
    public enum CommonSvrOpe
    {
        OPE_BUILD_UPGRADE = 1,
    }

    /// <summary>
    /// Arena rank query modes as the rank reply returns them (ArenaRankData.Mode): 0 is the rows
    /// of the player's own grade, other values page the tiers.
    /// </summary>
    public static class ARENA_RANK_MODE
    {
        public const int PLAY_ARENA_RANK_MODE_SELF = 0;
    }
}
