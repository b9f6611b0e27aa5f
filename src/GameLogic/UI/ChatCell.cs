namespace Civilization.GameLogic.UI
{
    public class ChatCell
    {
    }
}
