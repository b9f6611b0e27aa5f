namespace Civilization.GameLogic.Define
{
    /// <summary>
    /// Custom messages sent by the panels under a name of their own.
    /// </summary>
    public enum CEvent
    {
        /// <summary>
        /// Throws the alliance catapult at a tile: x, y.
        /// </summary>
        ClientPlayerRequestCSBuildThrowStone = ClientMsgDefine.CLIENT_CUSTOMMSG_CATAPULT,
        /// <summary>
        /// Searches the world tree for one treasure: its id. The day and week counts come back on 424.
        /// </summary>
        ClientFunctionGetImperialCrownTreasure = ClientMsgDefine.CLIENT_CUSTOMMSG_ASK_FIND_GUILDTRE,
    }
}
