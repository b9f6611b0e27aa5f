namespace Civilization.GameLogic.UI
{
    public class ChatTypeCellItem
    {
    }
}
