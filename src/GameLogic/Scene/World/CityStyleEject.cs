namespace Civilization.GameLogic.Scene.World
{
    /// <summary>
    /// The inner city style (API.Role.InnerCityStyle) a city model is drawn in.
    /// </summary>
    public enum CityStyleEject
    {
        CITY_MODEL_ORI_CITY = 0,
    }
}
