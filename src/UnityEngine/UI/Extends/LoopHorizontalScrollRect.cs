namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// A loop list that scrolls left to right: rows are as wide as their rects, and the content
    /// moves left as the list scrolls on.
    /// </summary>
    [AddComponentMenu("UI/Extends/LoopHorizontalScrollRect", 50)]
    public class LoopHorizontalScrollRect : LoopScrollRect
    {
        protected override float GetSize(Rect rect)
        {
            return rect.width;
        }

        protected override float GetDimension(Vector2 vector)
        {
            return -vector.x;
        }

        protected override Vector2 GetVector(float value)
        {
            return new Vector2(-value, 0f);
        }
    }
}
