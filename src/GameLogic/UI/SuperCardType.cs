namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// HeroInfo.SuperCard: an orange card that is a super card shows the six effect.
    /// </summary>
    public enum SuperCardType
    {
        None = 0,
        SuperCard = 1,
    }
}
