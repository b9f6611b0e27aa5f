namespace Civilization.GameLogic.Define
{
    /// <summary>
    /// World defines. AgeIDEnum counts the world ages as the era index the server sends
    /// (WorldTrendHelper.EraIndex).
    /// </summary>
    public static class WorldDef
    {
        public enum AgeIDEnum
        {
            Renaissance = 3,
        }
    }
}
