using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// An image that the pointer drags about.
    /// </summary>
    [AddComponentMenu("UI/Extends/DragImage", 50)]
    public class DragImage : Image, IDragHandler
    {
        public void OnDrag(PointerEventData eventData)
        {
            rectTransform.anchoredPosition += eventData.delta;
        }
    }
}
