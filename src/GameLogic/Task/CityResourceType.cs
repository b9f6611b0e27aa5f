namespace Civilization.GameLogic.Task
{
    /// <summary>
    /// Kinds of city resource land to unlock, each with the kind of its workers.
    /// </summary>
    public enum CityResourceType
    {
        CRT_FARM = 1,
        CRT_FARMER,
        CRT_LOG,
        CRT_LOGGERMAN,
        CRT_SILVERORE,
        CRT_SILVERMINER,
        CRT_ORE,
        CRT_MINER,
    }
}
