namespace Civilization.GameLogic.Define
{
    /// <summary>
    /// Sub-messages of the army queue message (PushCustomType.ClientSendData).
    /// </summary>
    public enum NetMessageType
    {
        /// <summary>
        /// Auto defence on or off, as AllianceWarPanelService's CS_SUB_MSG_AUTO_DEFEND_SETTING.
        /// </summary>
        AutoDef = 2,
    }

    public static class NetMessageTypeExtension
    {
        public static int ToInt(this NetMessageType type)
        {
            return (int)type;
        }
    }
}
