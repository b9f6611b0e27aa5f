namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Hero card colours by their HeroInfo.Color number (the card's stars).
    /// </summary>
    public enum CardColor
    {
        Blue = 3,
        Purple = 4,
        Orange = 5,
        Red = 6,
    }
}
