namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Result code at the head of a custom message reply; 0 is success, as in the other result
    /// codes the server sends.
    /// </summary>
    public enum ECustomErrorCode
    {
        CE_SUCCESS = 0,
    }
}
