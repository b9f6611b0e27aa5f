using Civilization.GameLogic.ServerData;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Reserve troop kinds a recruiting building trains.
    /// </summary>
    public static class RecruitRedifInfo
    {
        /// <summary>
        /// Troop kinds, numbered as ResType numbers the city's reserve troops.
        /// </summary>
        public enum RepType
        {
            R_INFANTRY = ResType.CITY_RESOURCE_TYPE_REDIF_INFANTRY,
            R_CAVARY = ResType.CITY_RESOURCE_TYPE_REDIF_CAVALRY,
            R_ARCHERAY = ResType.CITY_RESOURCE_TYPE_REDIF_ARCHER,
        }
    }
}
