namespace Civilization.GameLogic.UI
{
    public class ConquerShopItem
    {
    }
}
