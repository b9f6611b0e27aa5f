namespace Civilization.GameLogic.UI
{
    public class LeftTopMainPart : BaseMainPart
    {
    }
}
