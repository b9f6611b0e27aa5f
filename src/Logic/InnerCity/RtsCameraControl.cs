using UnityEngine;

namespace Civilization.Logic.InnerCity
{
    /// <summary>
    /// The inner city camera: its position is kept within the scene's bounds, it jumps or glides to
    /// a point, and panning and zooming can be turned off (during the guide).
    /// </summary>
    public class RtsCameraControl : MonoBehaviour
    {
        private const float GlideSpeed = 8f;

        private float mMaxX = float.MaxValue;
        private float mMinX = float.MinValue;
        private float mMaxY = float.MaxValue;
        private float mMinY = float.MinValue;
        private Rect mCameraRect;
        private float mResolution;
        private float mStartSize = -1f;
        private bool mGliding;
        private Vector3 mTarget;

        public bool allowPan = true;
        public bool allowZoom = true;

        /// <summary>
        /// The camera's position is kept between the bounds; cameraRect and resolution are the
        /// view the scene was laid out for.
        /// </summary>
        public void InitBounds(int maxX, int minX, int maxY, int minY, Rect cameraRect, float resolution)
        {
            mMaxX = maxX;
            mMinX = minX;
            mMaxY = maxY;
            mMinY = minY;
            mCameraRect = cameraRect;
            mResolution = resolution;
            Camera cam = GetComponent<Camera>();
            if (cam != null && mStartSize < 0f)
            {
                mStartSize = cam.orthographicSize;
            }
            transform.localPosition = Clamp(transform.localPosition);
        }

        private Vector3 Clamp(Vector3 pos)
        {
            pos.x = Mathf.Clamp(pos.x, Mathf.Min(mMinX, mMaxX), Mathf.Max(mMinX, mMaxX));
            pos.y = Mathf.Clamp(pos.y, Mathf.Min(mMinY, mMaxY), Mathf.Max(mMinY, mMaxY));
            return pos;
        }

        /// <summary>
        /// Moves the camera to pos (x and y; the camera keeps its z), at once or gliding there.
        /// </summary>
        public void JumpTo(Vector3 pos, bool immediately = false)
        {
            pos.z = transform.localPosition.z;
            mTarget = Clamp(pos);
            mGliding = !immediately;
            if (immediately)
            {
                transform.localPosition = mTarget;
            }
        }

        /// <summary>
        /// Zoom back to the size the camera had when the bounds were first set.
        /// </summary>
        public void ResetDistance()
        {
            Camera cam = GetComponent<Camera>();
            if (cam != null && mStartSize >= 0f)
            {
                cam.orthographicSize = mStartSize;
            }
        }

        public void SetAllowPan(bool value)
        {
            allowPan = value;
        }

        public void SetAllowZoom(bool value)
        {
            allowZoom = value;
        }

        void Update()
        {
            if (!mGliding)
            {
                return;
            }
            Vector3 pos = Vector3.Lerp(transform.localPosition, mTarget, Mathf.Clamp01(Time.deltaTime * GlideSpeed));
            if (Vector3.Distance(pos, mTarget) < 0.01f)
            {
                pos = mTarget;
                mGliding = false;
            }
            transform.localPosition = pos;
        }
    }
}
