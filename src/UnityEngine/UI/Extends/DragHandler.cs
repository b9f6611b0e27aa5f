using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// Makes its object draggable through its Logic: the dragged copy is put under the canvas.
    /// </summary>
    [AddComponentMenu("UI/Extends/DragHandler")]
    public class DragHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [System.NonSerialized]
        public ScrollDragBaseLogic Logic;

        /// <summary>
        /// A card slot takes the cards dropped on it too: its DropHandler answers through this Logic.
        /// </summary>
        protected virtual void Awake()
        {
            if (GetComponent<DropHandler>() == null)
            {
                gameObject.AddComponent<DropHandler>();
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (Logic != null)
            {
                Canvas canvas = GetComponentInParent<Canvas>();
                Logic.OnBeginDrag(canvas != null ? canvas.transform : transform.root, gameObject);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (Logic != null)
            {
                Logic.OnDrag(eventData);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (Logic != null)
            {
                Logic.EndDrag(eventData);
            }
        }
    }
}
