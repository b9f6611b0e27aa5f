using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic
{
    /// <summary>
    /// Item types of the ware config rows, as HeroSerializer numbers the cards.
    /// </summary>
    public static class WareItemType
    {
        public const int Hero = (int)HeroSerializer.Card_Type.HeroCard;
    }
}
