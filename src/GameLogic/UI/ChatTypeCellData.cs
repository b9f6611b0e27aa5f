namespace Civilization.GameLogic.UI
{
    public class ChatTypeCellData
    {
    }
}
