namespace Fm_ChatNet
{
    /// <summary>
    /// Message codes from the client to the chat server. The chat server answers a login with
    /// S2C_Login; the others carry what ChatLogic writes for each.
    /// </summary>
    public enum C2SChatMsgType
    {
        C2S_Login = 1,
        C2S_EnterRoom,
        C2S_LeaveRoom,
        C2S_SignalRoomChat,
        C2S_SecretChat,
        C2S_VipChat,
        C2S_UpRoleInfo,
        C2S_ChatVersion,
        C2S_Translate,
    }

    /// <summary>
    /// Message codes from the chat server to the client.
    /// </summary>
    public enum S2CChatMsgType
    {
        S2C_Login = 1,
        S2C_EnterRoom,
        S2C_LeaveRoom,
        S2C_SignalMsgChat,
        S2C_MultiMsgChat,
        S2C_OnLineSecretChat,
        S2C_OffLineSecretChat,
        S2C_UploadRoleInfo,
        S2C_Logout,
        S2C_Translate,
    }
}
