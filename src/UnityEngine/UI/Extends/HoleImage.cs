using System.Collections.Generic;

namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// A mask picture with holes cut in it (a circle, or up to two rects): it stops pointer events
    /// except inside a hole, so that only the control under the hole can be used. Hole centres are
    /// local positions in the mask's rect; a hole of size 0 is no hole.
    /// </summary>
    [AddComponentMenu("UI/Extends/HoleImage", 50)]
    public class HoleImage : RawImage, ICanvasRaycastFilter
    {
        private struct Hole
        {
            public Vector2 center;
            public float width;
            public float height;
            public bool circle;
        }

        private List<Hole> mHoles = new List<Hole>();

        /// <summary>
        /// One round hole of this radius.
        /// </summary>
        public void SetHole(Vector2 center, float radius)
        {
            mHoles.Clear();
            AddHole(center, radius * 2f, radius * 2f, true);
        }

        public void SetHoleRect(Vector2 center, float width, float height)
        {
            mHoles.Clear();
            AddHole(center, width, height, false);
        }

        public void SetHoleRect(Vector2 center, float width, float height, Vector2 center2, float width2, float height2)
        {
            mHoles.Clear();
            AddHole(center, width, height, false);
            AddHole(center2, width2, height2, false);
        }

        public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
        {
            Vector2 localPoint;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPoint, eventCamera, out localPoint))
            {
                return true;
            }
            for (int i = 0; i < mHoles.Count; i++)
            {
                Vector2 d = localPoint - mHoles[i].center;
                if (mHoles[i].circle)
                {
                    if (d.magnitude <= mHoles[i].width / 2f)
                    {
                        return false;
                    }
                }
                else if (Mathf.Abs(d.x) <= mHoles[i].width / 2f && Mathf.Abs(d.y) <= mHoles[i].height / 2f)
                {
                    return false;
                }
            }
            return true;
        }

        private void AddHole(Vector2 center, float width, float height, bool circle)
        {
            if (width > 0f && height > 0f)
            {
                mHoles.Add(new Hole { center = center, width = width, height = height, circle = circle });
            }
        }
    }
}
