namespace Civilization.GameLogic.Network.Protos
{
    /// <summary>
    /// What the alliance can do with one of its tiles now, as the abandon reply names it.
    /// </summary>
    public enum GUILD_TILE_ADDRESS
    {
        AT_UNABANDON = 10,
        AT_ABANDON = 11,
    }
}
