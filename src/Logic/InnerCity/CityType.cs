/*
 * Distinguishes a main city (0) from a sub city (1).
 */
namespace Civilization.Logic.InnerCity
{
    public enum CityType
    {
        MainCity,
        SubCity
    }
}
