namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Kinds of city a RedifInfo row stands for (its CityType): the main city, a sub city, and an
    /// extra city.
    /// </summary>
    public enum CityVIs
    {
        UIMAINCITY = 0,
        UISUBCITY = 1,
        UIEXTRACITY = 2,
    }
}
