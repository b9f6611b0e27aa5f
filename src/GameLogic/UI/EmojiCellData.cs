namespace Civilization.GameLogic.UI
{
    public class EmojiCellData
    {
    }
}
