using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// Sits on a map picture: the pointer drags the map about, and after a drag the map drifts on
    /// and slows down until it stops or CanDrift is cleared. Each move hands the map's offset
    /// from its place (its anchored position) to SetOnMapCenterHandler. scale is the scale the
    /// map is shown at.
    /// </summary>
    [AddComponentMenu("UI/Extends/DragableMap")]
    public class DragableMap : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private const float DECELERATION_RATE = 0.135f;
        private const float STOP_SPEED = 1f;

        public Action<Vector2> SetOnMapCenterHandler;
        public bool bDragging;
        public bool CanDrift;
        public float scale = 1f;

        private Vector2 mVelocity;

        public void OnBeginDrag(PointerEventData eventData)
        {
            bDragging = true;
            CanDrift = true;
            mVelocity = Vector2.zero;
        }

        public void OnDrag(PointerEventData eventData)
        {
            Move(eventData.delta);
            if (Time.deltaTime > 0f)
            {
                mVelocity = eventData.delta / Time.deltaTime;
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            bDragging = false;
        }

        private void Update()
        {
            if (bDragging || !CanDrift || mVelocity.magnitude < STOP_SPEED)
            {
                return;
            }
            mVelocity *= Mathf.Pow(DECELERATION_RATE, Time.deltaTime);
            Move(mVelocity * Time.deltaTime);
        }

        private void Move(Vector2 delta)
        {
            RectTransform rectTransform = transform as RectTransform;
            if (rectTransform == null)
            {
                return;
            }
            rectTransform.anchoredPosition += delta;
            if (SetOnMapCenterHandler != null)
            {
                SetOnMapCenterHandler(rectTransform.anchoredPosition);
            }
        }
    }
}
