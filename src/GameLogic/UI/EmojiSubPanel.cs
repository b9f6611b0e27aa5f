namespace Civilization.GameLogic.UI
{
    public class EmojiSubPanel
    {
    }
}
