/*
 * Sends each drag on its object either to Logic or to scrollRect, choosing once when the drag
 * begins. The choice is held in mDragLogic, so OnDrag and OnEndDrag send the rest of the drag to
 * the same side. When Logic is not a ScrollDragBaseLogic, every drag scrolls the list.
 */
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// Sits on a card of a card list: a drag mostly along the list scrolls the list, a drag
    /// mostly across it pulls the card out through Logic (a ScrollDragBaseLogic).
    /// </summary>
    [AddComponentMenu("UI/Extends/ScrollDrag")]
    public class ScrollDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public CScrollRect scrollRect;
        [System.NonSerialized]
        public object Logic;

        /// <summary>
        /// Non-null only while the current drag belongs to Logic.
        /// </summary>
        private ScrollDragBaseLogic mDragLogic;

        public void OnBeginDrag(PointerEventData eventData)
        {
            // The first delta decides: (3, 10) is more vertical, so Logic takes it; (10, 3) or a
            // tie such as (5, 5) goes to the scroll rect.
            mDragLogic = Mathf.Abs(eventData.delta.y) > Mathf.Abs(eventData.delta.x) ? Logic as ScrollDragBaseLogic : null;
            if (mDragLogic != null)
            {
                Canvas canvas = GetComponentInParent<Canvas>();
                // The copy goes under the nearest parent Canvas, or under the root when there is
                // none.
                mDragLogic.OnBeginDrag(canvas != null ? canvas.transform : transform.root, gameObject);
            }
            else if (scrollRect != null)
            {
                scrollRect.OnBeginDrag(eventData);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (mDragLogic != null)
            {
                mDragLogic.OnDrag(eventData);
            }
            else if (scrollRect != null)
            {
                scrollRect.OnDrag(eventData);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (mDragLogic != null)
            {
                mDragLogic.EndDrag(eventData);
                // Cleared so that the next drag chooses again.
                mDragLogic = null;
            }
            else if (scrollRect != null)
            {
                scrollRect.OnEndDrag(eventData);
            }
        }
    }
}
