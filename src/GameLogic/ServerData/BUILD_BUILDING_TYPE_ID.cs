namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// Building classes of a map resource id (class * 10000 + city type); common cities are
    /// class 1, as the city panels number them (10000 + city type).
    /// </summary>
    public static class BUILD_BUILDING_TYPE_ID
    {
        public const int BUILD_BUILDING_TYPE_COMMON = 1;
    }
}
