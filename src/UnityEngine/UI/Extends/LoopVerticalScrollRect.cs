namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// A loop list that scrolls top to bottom: rows are as high as their rects, and the content
    /// moves up as the list scrolls down.
    /// </summary>
    [AddComponentMenu("UI/Extends/LoopVerticalScrollRect", 50)]
    public class LoopVerticalScrollRect : LoopScrollRect
    {
        protected override float GetSize(Rect rect)
        {
            return rect.height;
        }

        protected override float GetDimension(Vector2 vector)
        {
            return vector.y;
        }

        protected override Vector2 GetVector(float value)
        {
            return new Vector2(0f, value);
        }
    }
}
