using Civilization.GameLogic.Service;

namespace Civilization.GameLogic
{
    /// <summary>
    /// Card types the drop list tells material cards apart by. A material card whose type was
    /// never set from its config keeps the field's default 0, the hero card number no material
    /// card has.
    /// </summary>
    public static class MaterialCardType
    {
        public const HeroManager.Card_Type None = default(HeroManager.Card_Type);
    }
}
