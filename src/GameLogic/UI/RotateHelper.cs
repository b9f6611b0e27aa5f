using UnityEngine;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Turns a card about its vertical axis: forward shows the back side, reverse the front again.
    /// The front is shown while the card faces the camera.
    /// </summary>
    public class RotateHelper : MonoBehaviour
    {
        public Transform mRectFront;
        public float mDuration = 0.3f;

        private float mAngle;
        private float mTarget;

        public bool Rotating { get; private set; }

        public void PlayForward()
        {
            Play(180f);
        }

        public void PlayReverse()
        {
            Play(0f);
        }

        private void Play(float target)
        {
            mTarget = target;
            Rotating = !Mathf.Approximately(mAngle, mTarget);
        }

        private void Update()
        {
            if (!Rotating)
            {
                return;
            }
            mAngle = Mathf.MoveTowards(mAngle, mTarget, 180f * Time.deltaTime / mDuration);
            transform.localRotation = Quaternion.Euler(0f, mAngle, 0f);
            if (mRectFront != null)
            {
                mRectFront.gameObject.SetActive(mAngle < 90f);
            }
            Rotating = !Mathf.Approximately(mAngle, mTarget);
        }
    }
}
