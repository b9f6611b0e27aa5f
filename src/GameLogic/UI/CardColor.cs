namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// A hero's card colour (HeroInfo.Color, General.nColor), as the card effects pick it.
    /// </summary>
    public enum CardColor
    {
        Blue = 3,
        Purple = 4,
        Orange = 5,
        Red = 6,
    }

    /// <summary>
    /// HeroInfo.SuperCard: an orange card that is a super card shows the six effect.
    /// </summary>
    public enum SuperCardType
    {
        None = 0,
        SuperCard = 1,
    }
}
