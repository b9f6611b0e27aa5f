using System;

namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// One card slot of a CHorizontalCardLayoutGroup: it holds a card made from the card pool with
    /// the group's cell class, fills it with data, and keeps how near the view's middle it is
    /// (depth, 0 at the edges to 1 in the middle) for the drawing order.
    /// </summary>
    [AddComponentMenu("UI/Extends/Element")]
    public class Element : MonoBehaviour
    {
        public float depth;
        public GameObject drag;

        private ScrollCellBase mCell;
        private ScrollRectPool mPrefabPool;
        public void Init(Type cellClass, ScrollRectPool prefabPool, RectTransform viewPort, RectTransform rect)
        {
            mPrefabPool = prefabPool;
            if (mCell == null && cellClass != null && prefabPool != null)
            {
                GameObject go = prefabPool.NextAvailableObject(true);
                if (go != null)
                {
                    go.transform.SetParent(transform, false);
                    mCell = go.GetComponent(cellClass) as ScrollCellBase;
                    if (mCell == null)
                    {
                        mCell = go.AddComponent(cellClass) as ScrollCellBase;
                    }
                    mCell.Init();
                }
            }
            if (drag == null)
            {
                ScrollDrag scrollDrag = GetComponentInChildren<ScrollDrag>(true);
                if (scrollDrag != null)
                {
                    drag = scrollDrag.gameObject;
                }
            }
        }

        public void UpdataData(object data)
        {
            if (mCell != null)
            {
                mCell.SetData(data);
            }
        }

        /// <summary>
        /// Empties the card and gives it back to the card pool.
        /// </summary>
        public void Clear()
        {
            if (mCell != null)
            {
                mCell.ClearData();
                if (mPrefabPool != null)
                {
                    mPrefabPool.ReturnObjectToPool(mCell.GetComponent<PoolObject>());
                }
                mCell = null;
            }
        }

        public void UpdateDepth(int order)
        {
            transform.SetSiblingIndex(order);
        }
    }
}
