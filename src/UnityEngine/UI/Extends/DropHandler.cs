using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// A drop target: a card let go over it is handed to the dragged card's logic (OnDrop with
    /// this target). Its own Logic is the drag logic of the card it holds (a DragHandler on the
    /// same object) unless one is set.
    /// </summary>
    [AddComponentMenu("UI/Extends/DropHandler")]
    public class DropHandler : MonoBehaviour, IDropHandler
    {
        private ScrollDragBaseLogic mLogic;

        public ScrollDragBaseLogic Logic
        {
            get
            {
                if (mLogic == null)
                {
                    DragHandler dragHandler = GetComponent<DragHandler>();
                    return dragHandler != null ? dragHandler.Logic : null;
                }
                return mLogic;
            }
            set { mLogic = value; }
        }

        public void OnDrop(PointerEventData eventData)
        {
            GameObject dragged = eventData.pointerDrag;
            if (dragged == null)
            {
                return;
            }
            ScrollDragBaseLogic dragLogic = null;
            // The dragged object's own handler, the one the drag went to.
            IDragHandler handler = dragged.GetComponent<IDragHandler>();
            DragHandler dragHandler = handler as DragHandler;
            if (dragHandler != null)
            {
                dragLogic = dragHandler.Logic;
            }
            else
            {
                ScrollDrag scrollDrag = handler as ScrollDrag;
                dragLogic = scrollDrag != null ? scrollDrag.Logic as ScrollDragBaseLogic : null;
            }
            if (dragLogic != null)
            {
                dragLogic.OnDrop(this);
            }
        }
    }

    /// <summary>
    /// The card list itself as a drop target: a card dropped here goes back to the list.
    /// </summary>
    [AddComponentMenu("UI/Extends/ScrollBackDrop")]
    public class ScrollBackDrop : DropHandler
    {
    }

    /// <summary>
    /// A hero slot as a drop target.
    /// </summary>
    [AddComponentMenu("UI/Extends/GeneralDropHandler")]
    public class GeneralDropHandler : DropHandler
    {
    }
}
