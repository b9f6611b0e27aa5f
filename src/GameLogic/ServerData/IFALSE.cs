namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// Int flags the server sends for yes/no fields.
    /// </summary>
    public enum IFALSE
    {
        TRUE = 1,
    }
}
