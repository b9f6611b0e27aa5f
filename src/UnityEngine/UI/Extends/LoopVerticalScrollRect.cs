namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// A loop list that scrolls top to bottom, as LoopScrollRect does.
    /// </summary>
    [AddComponentMenu("UI/Extends/LoopVerticalScrollRect", 50)]
    public class LoopVerticalScrollRect : LoopScrollRect
    {
    }
}
