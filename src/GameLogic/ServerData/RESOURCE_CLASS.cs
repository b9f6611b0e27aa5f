namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// Map resource id bases: a city's resource id is RESCLASS_CITY plus its city type.
    /// </summary>
    public enum RESOURCE_CLASS
    {
        RESCLASS_CITY = 10000,
    }
}
