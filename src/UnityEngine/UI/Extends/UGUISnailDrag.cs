using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// Drags a copy of its object: the copy is made under the canvas when the drag starts and
    /// handed with this object to OnDragCallBack to be filled, follows the pointer, and is
    /// destroyed when the drag ends. The copy lets pointer events through, so the drop target
    /// under it gets the drop.
    /// </summary>
    [AddComponentMenu("UI/Extends/UGUISnailDrag")]
    public class UGUISnailDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public Action<GameObject, GameObject> OnDragCallBack;

        private GameObject mClone;

        public void OnBeginDrag(PointerEventData eventData)
        {
            Canvas canvas = GetComponentInParent<Canvas>();
            mClone = Instantiate(gameObject, canvas != null ? canvas.transform : transform.root);
            mClone.transform.position = transform.position;
            UGUISnailDrag cloneDrag = mClone.GetComponent<UGUISnailDrag>();
            if (cloneDrag != null)
            {
                Destroy(cloneDrag);
            }
            CanvasGroup canvasGroup = mClone.GetComponent<CanvasGroup>();
            if (canvasGroup == null)
            {
                canvasGroup = mClone.AddComponent<CanvasGroup>();
            }
            canvasGroup.blocksRaycasts = false;
            if (OnDragCallBack != null)
            {
                OnDragCallBack(mClone, gameObject);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            RectTransform cloneRect = mClone != null ? mClone.transform as RectTransform : null;
            if (cloneRect != null)
            {
                cloneRect.anchoredPosition += eventData.delta;
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (mClone != null)
            {
                Destroy(mClone);
                mClone = null;
            }
        }
    }
}
