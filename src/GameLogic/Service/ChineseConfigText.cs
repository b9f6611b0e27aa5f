namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Guild requests of the diplomacy panel: a clicked alliance name asks for that alliance's
    /// relation info, answered as the other-guild info reply.
    /// </summary>
    public enum ChineseConfigText
    {
        AllianceReAddMsg = AllianceService.CS_SUB_MSG.CS_GUILD_REQUEST_GUILD_RELATION,
    }
}
