namespace Civilization.GameLogic.UI
{
    public class ChatItemCell
    {
    }
}
