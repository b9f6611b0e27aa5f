namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// The main screen's top-left part. MainPanel starts, shows and hides it with the others; it
    /// shows its world or city node for the current scene.
    /// </summary>
    public class LeftTopMainPart : BaseMainPart
    {
    }
}
