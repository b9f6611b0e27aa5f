/*
 * Draws the part of a march path not yet walked by shortening a LineRenderer from its start.
 * Assigning lineRender copies the renderer's full list of points. Each later percent setting
 * rebuilds the renderer's points from that copy: the point reached after the walked share of the
 * path's length, then the remaining points.
 */
using UnityEngine;

namespace Civilization.GameLogic.Scene.World
{
    /// <summary>
    /// The line that shows a march's path. percent is the part of the path already walked: the
    /// line then starts where the army stands and runs to the end of the path.
    /// </summary>
    public class PathLine : MonoBehaviour
    {
        private LineRenderer mLineRender;
        /// <summary>
        /// The full path copied from the renderer; the renderer itself is rewritten with the
        /// shortened line, so this copy is the only full path left.
        /// </summary>
        private Vector3[] mPath;
        private float mPercent;

        public LineRenderer lineRender
        {
            get { return mLineRender; }
            // The renderer must already hold the full path when it is assigned here, since its
            // points are copied once; the current percent is then applied again.
            set
            {
                mLineRender = value;
                mPath = null;
                if (mLineRender != null)
                {
                    mPath = new Vector3[mLineRender.positionCount];
                    for (int i = 0; i < mPath.Length; i++)
                    {
                        mPath[i] = mLineRender.GetPosition(i);
                    }
                }
                percent = mPercent;
            }
        }

        public float percent
        {
            get { return mPercent; }
            set
            {
                // Values are clamped to 0..1, so 1.5 behaves as 1.
                mPercent = Mathf.Clamp01(value);
                // With fewer than two points there is no length to walk, and the renderer is left
                // unchanged.
                if (mLineRender == null || mPath == null || mPath.Length < 2)
                {
                    return;
                }
                float total = 0f;
                for (int i = 1; i < mPath.Length; i++)
                {
                    total += Vector3.Distance(mPath[i - 1], mPath[i]);
                }
                // For points (0,0,0), (10,0,0), (10,0,10) the total is 20 and percent 0.75 gives
                // 15. The first segment uses 10 of it, the last segment takes the remaining 5, and
                // the head is (10,0,5).
                float walked = total * mPercent;
                int start = 0;
                Vector3 head = mPath[0];
                for (int i = 1; i < mPath.Length; i++)
                {
                    float seg = Vector3.Distance(mPath[i - 1], mPath[i]);
                    // The last segment also catches any distance left over by float rounding.
                    if (walked <= seg || i == mPath.Length - 1)
                    {
                        start = i;
                        // A zero-length segment would divide by zero, so its end point is used
                        // directly.
                        head = seg > 0f ? Vector3.Lerp(mPath[i - 1], mPath[i], Mathf.Clamp01(walked / seg)) : mPath[i];
                        break;
                    }
                    walked -= seg;
                }
                // The head is followed by the points from start on; in the example above that
                // gives 3 - 2 + 1 = 2 points.
                Vector3[] rest = new Vector3[mPath.Length - start + 1];
                rest[0] = head;
                for (int i = start; i < mPath.Length; i++)
                {
                    rest[i - start + 1] = mPath[i];
                }
                mLineRender.positionCount = rest.Length;
                mLineRender.SetPositions(rest);
            }
        }
    }
}
