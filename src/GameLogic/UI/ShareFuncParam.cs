namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Positions of the values in the VarStore the share sub-panel is opened with: the share type
    /// first, then the battle report data or the position, tile name, level and owner.
    /// </summary>
    public enum ShareFuncParam
    {
        ShareType = 0,
        ShareBattleData = 1,
        PosX = 1,
        PosY = 2,
        TileName = 3,
        TileLv = 4,
        TileOwnerName = 5,
    }

    /// <summary>
    /// Share type a panel opens the share sub-panel with (SharePosSubPanelService.ShareType).
    /// </summary>
    public enum E_FriendShare
    {
        E_FriendShare_Tree = Service.SharePosSubPanelService.ShareType.DecarePos,
    }
}
