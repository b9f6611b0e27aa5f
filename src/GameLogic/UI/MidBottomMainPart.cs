namespace Civilization.GameLogic.UI
{
    public class MidBottomMainPart : BaseMainPart
    {
    }
}
