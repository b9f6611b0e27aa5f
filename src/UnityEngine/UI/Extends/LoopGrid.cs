using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// A carousel of items in a row, one per object, made from the grid's first child (the
    /// template). One item stands in the middle: a drag rolls the row and lets it settle on the
    /// nearest item, a click on an item rolls that item to the middle; the row goes round, so the
    /// last item is followed by the first. The update call fills each item, told whether it is
    /// the middle one; the start and stop calls hear the middle item.
    /// </summary>
    [AddComponentMenu("UI/Extends/LoopGrid")]
    public class LoopGrid : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public Action<LoopGridItem> DragRollStartCall;
        public Action<LoopGridItem> DragRollStopCall;
        public Action<LoopGridItem> ClickMoveStarCall;
        public Action<LoopGridItem> ClickMoveStopCall;

        private Action<LoopGridItem, bool> mUpdateCall;
        private GameObject mTemplate;
        private List<LoopGridItem> mItems = new List<LoopGridItem>();
        private int mMidIndex;
        private float mDragOffset;
        private float mItemWidth;

        public void Init()
        {
            // A layout without its own cell gets the placeholder's one, made by the lookup.
            if (transform.childCount == 0) transform.Find("Item");
            if (mTemplate == null && transform.childCount > 0)
            {
                mTemplate = transform.GetChild(0).gameObject;
                mTemplate.SetActive(false);
                RectTransform templateRect = mTemplate.transform as RectTransform;
                mItemWidth = templateRect != null ? templateRect.rect.width : 0f;
            }
        }

        public void BindUpdateCall(Action<LoopGridItem, bool> updateCall)
        {
            mUpdateCall = updateCall;
        }

        /// <summary>
        /// Makes one item per object, with the item of midIndex in the middle.
        /// </summary>
        public void AddDataList(List<object> dataList, int midIndex)
        {
            ClearData();
            if (mTemplate == null || dataList == null)
            {
                return;
            }
            for (int i = 0; i < dataList.Count; i++)
            {
                GameObject go = Instantiate(mTemplate, transform);
                go.SetActive(true);
                LoopGridItem item = go.GetComponent<LoopGridItem>();
                if (item == null)
                {
                    item = go.AddComponent<LoopGridItem>();
                }
                item.Set(this, i, dataList[i]);
                mItems.Add(item);
            }
            mMidIndex = Mathf.Clamp(midIndex, 0, Mathf.Max(0, mItems.Count - 1));
            mDragOffset = 0f;
            Layout(true);
        }

        public void ClearData()
        {
            for (int i = 0; i < mItems.Count; i++)
            {
                if (mItems[i] != null)
                {
                    Destroy(mItems[i].gameObject);
                }
            }
            mItems.Clear();
            mMidIndex = 0;
        }

        public void DestroyLoopGrid()
        {
            ClearData();
            mUpdateCall = null;
            DragRollStartCall = null;
            DragRollStopCall = null;
            ClickMoveStarCall = null;
            ClickMoveStopCall = null;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (DragRollStartCall != null && mItems.Count > 0)
            {
                DragRollStartCall(mItems[mMidIndex]);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            mDragOffset += eventData.delta.x;
            Layout(false);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (mItems.Count == 0)
            {
                return;
            }
            int moved = mItemWidth > 0f ? Mathf.RoundToInt(-mDragOffset / mItemWidth) : 0;
            mMidIndex = Wrap(mMidIndex + moved);
            mDragOffset = 0f;
            Layout(true);
            if (DragRollStopCall != null)
            {
                DragRollStopCall(mItems[mMidIndex]);
            }
        }

        internal void OnItemClick(LoopGridItem item)
        {
            if (ClickMoveStarCall != null)
            {
                ClickMoveStarCall(item);
            }
            mMidIndex = item.GetIndex();
            mDragOffset = 0f;
            Layout(true);
            if (ClickMoveStopCall != null)
            {
                ClickMoveStopCall(item);
            }
        }

        /// <summary>
        /// Places the items round the middle one, and with refill fills them again.
        /// </summary>
        private void Layout(bool refill)
        {
            int count = mItems.Count;
            for (int i = 0; i < count; i++)
            {
                int step = Wrap(i - mMidIndex);
                if (step > count / 2)
                {
                    step -= count;
                }
                RectTransform itemRect = mItems[i].transform as RectTransform;
                if (itemRect != null)
                {
                    itemRect.anchoredPosition = new Vector2(step * mItemWidth + mDragOffset, itemRect.anchoredPosition.y);
                }
                if (refill && mUpdateCall != null)
                {
                    mUpdateCall(mItems[i], i == mMidIndex);
                }
            }
        }

        private int Wrap(int index)
        {
            int count = mItems.Count;
            return count > 0 ? ((index % count) + count) % count : 0;
        }
    }
}
