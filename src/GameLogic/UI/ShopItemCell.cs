namespace Civilization.GameLogic.UI
{
    public class ShopItemCell
    {
    }
}
