namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Events the battle report overview raises; only these names carry them, numbered in order.
    /// </summary>
    public enum BubbleType
    {
        /// <summary>
        /// Replay the battle from a chosen turn.
        /// </summary>
        ShowFightTurn,
    }
}
