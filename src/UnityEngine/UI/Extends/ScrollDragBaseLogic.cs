using Civilization.Launch.Event;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// Events a drag logic raises to its listeners.
    /// </summary>
    public enum EventTouchType
    {
        ON_DRAG_END = 1100,
    }

    /// <summary>
    /// What happens when a card is dragged out of a card list (or off a DragHandler): a copy of
    /// the card is taken from the pool and follows the pointer, and where it is let go the drop
    /// target's DropHandler gets it. Subclasses decide whether a drag may start, fill the copy,
    /// and answer the drop; every drag end raises EventTouchType.ON_DRAG_END.
    /// </summary>
    public class ScrollDragBaseLogic : EventDispatcher
    {
        protected object data;
        protected ScrollRectPool scrollRectPool;
        protected CHorizontalCardLayoutGroup group;
        protected Element element;
        protected GameObject cloneObj;

        public virtual void Init(object data, ScrollRectPool pool, CHorizontalCardLayoutGroup group, Element element)
        {
            this.data = data;
            this.scrollRectPool = pool;
            this.group = group;
            this.element = element;
        }

        protected virtual bool IsBeginDrag(GameObject dragObj)
        {
            return true;
        }

        protected virtual void DragBeginInit(GameObject cloneObj)
        {
        }

        /// <summary>
        /// Puts a copy of the card under parent where dragObj is, when the drag may start.
        /// </summary>
        public virtual void OnBeginDrag(Transform parent, GameObject dragObj)
        {
            if (scrollRectPool == null || !IsBeginDrag(dragObj))
            {
                return;
            }
            cloneObj = scrollRectPool.NextAvailableObject(true);
            if (cloneObj == null)
            {
                return;
            }
            cloneObj.transform.SetParent(parent, false);
            cloneObj.transform.position = dragObj.transform.position;
            cloneObj.transform.localScale = Vector3.one;
            DragBeginInit(cloneObj);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            RectTransform cloneRect = cloneObj != null ? cloneObj.transform as RectTransform : null;
            if (cloneRect != null)
            {
                cloneRect.anchoredPosition += eventData.delta;
            }
        }

        /// <summary>
        /// The drag ended, on dropHandler or on no drop target (null).
        /// </summary>
        public virtual void OnEndDrag(DropHandler dropHandler)
        {
        }

        public virtual void OnDrop(DropHandler dropHandler)
        {
        }

        internal void EndDrag(PointerEventData eventData)
        {
            GameObject target = eventData.pointerCurrentRaycast.gameObject;
            OnEndDrag(target != null ? target.GetComponentInParent<DropHandler>() : null);
            DispatchEvent(new BubbleEvent((int)EventTouchType.ON_DRAG_END));
        }
    }
}
