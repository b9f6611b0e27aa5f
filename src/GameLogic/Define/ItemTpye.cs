namespace Civilization.GameLogic.Define
{
    /// <summary>
    /// Kinds of a speed-up option (BuildSpeedUpInfo.Type): gem cost 0 and item card 1, as
    /// BuildSpeedUpPanel sends them, and the free speed-up.
    /// </summary>
    public enum ItemTpye
    {
        Gem = 0,
        FreeSpeed = 2,
    }
}
