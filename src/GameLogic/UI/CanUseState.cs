namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// CanUse flag of an arena self army as the server sends it; 1 marks an army that may be chosen.
    /// </summary>
    public enum CanUseState
    {
        CAN_USE = 1,
    }
}
