namespace Civilization.GameLogic.UI
{
    public class LeftMidMainPart : BaseMainPart
    {
    }
}
