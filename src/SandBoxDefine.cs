/// <summary>
/// Platform callbacks the pay service reports to the game server on the pay message.
/// </summary>
public static class SandBoxDefine
{
    /// <summary>
    /// Sub-commands of the pay message, after those the pay channels send.
    /// </summary>
    public enum PLATFORM_PROTOCOL
    {
        PlATFORM_CALLBACK_GALVORIO_PRODUCT_DELIVER = 31,
        PlATFORM_CALLBACK_GALVORIO_CONSUME_POINT_SUCCESS = 32,
    }
}
