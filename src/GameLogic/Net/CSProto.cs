namespace Civilization.GameLogic.Net
{
    /// <summary>
    /// Layout of a custom message from the server: its values start after the two header slots.
    /// </summary>
    public enum CSProto
    {
        SERVER_REV_HEARD_LEN = 2,
    }
}
