namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Buff sums the server is asked for on custom message 124.
    /// </summary>
    public enum BUFF_CALC_TYPE
    {
        /// <summary>
        /// The march speed bonus.
        /// </summary>
        BUFF_CALC_MARCH_SPEED = 1,
    }
}
