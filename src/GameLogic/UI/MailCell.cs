namespace Civilization.GameLogic.UI
{
    public class MailCell
    {
    }
}
