using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// A drop target for UGUISnailDrag: a drop hands the dragged object and this one to
    /// OnDropCallBack.
    /// </summary>
    [AddComponentMenu("UI/Extends/UGUISnailDrop")]
    public class UGUISnailDrop : MonoBehaviour, IDropHandler
    {
        public Action<GameObject, GameObject> OnDropCallBack;

        public void OnDrop(PointerEventData eventData)
        {
            if (OnDropCallBack != null && eventData.pointerDrag != null)
            {
                OnDropCallBack(eventData.pointerDrag, gameObject);
            }
        }
    }
}
