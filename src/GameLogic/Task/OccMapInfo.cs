using Civilization.GameLogic.Service;

namespace Civilization.GameLogic.Task
{
    /// <summary>
    /// Map values a task's criteria text names: the city types of a RedifInfo row, and the range of
    /// area parents that pack province and region as parent / 1000 and parent % 1000.
    /// </summary>
    public enum OccMapInfo
    {
        MAP_STATIC_SUB_CITY = (int)CityVIs.UISUBCITY,
        MAP_CHEETAH_CITY = (int)CityVIs.UIEXTRACITY,
        NEW_REG_PROVINCE_BEGIN = 1001,
        MAX_REG_END = 10030,
    }
}
