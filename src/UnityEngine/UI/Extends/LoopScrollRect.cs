using System;
using System.Collections;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// A scroll list filled from a list of objects: for each object it takes a row from its pool
    /// (under content), gives the row the cell class set by SetCellClass and fills it with the
    /// object and its index. Rows' events go to the list's listeners, and the list raises its own
    /// drag and scroll as events 90001 (begin drag), 90002 (end drag), 90003 (drag) and 90004
    /// (scroll) carrying the PointerEventData, so that an outer list can take the gesture over.
    /// itemTypeStart and itemTypeEnd are the first shown row and the one after the last. It
    /// scrolls top to bottom unless a subclass sets another direction.
    /// </summary>
    public class LoopScrollRect : ScrollRect, IEventDispatcher
    {
        public const int BEGIN_DRAG_EVENT = 90001;
        public const int END_DRAG_EVENT = 90002;
        public const int DRAG_EVENT = 90003;
        public const int SCROLL_EVENT = 90004;

        [Serializable]
        public class BeginDragEvent : UnityEvent { }
        [Serializable]
        public class EndDragEvent : UnityEvent<int> { }
        [Serializable]
        public class FillChangedEvent : UnityEvent { }

        [SerializeField]
        private ScrollRectPool m_PrefabPool;

        [HideInInspector]
        public int itemTypeStart = 0;
        [HideInInspector]
        public int itemTypeEnd = 0;

        protected Type ScrollCellClass;
        protected ArrayList objectsToFill;
        protected List<ScrollCellBase> mCells = new List<ScrollCellBase>();

        private EventDispatcher mEventDispatcher = new EventDispatcher();
        private BeginDragEvent mOnBeginDragEvent = new BeginDragEvent();
        private EndDragEvent mOnEndDragEvent = new EndDragEvent();
        private FillChangedEvent mOnFillChangedEvent = new FillChangedEvent();
        private Action<int> mNewEndDelegate;
        private Action<int> mNewStartDelegate;
        private int mSelectedIndex = -1;
        private int mPageItemNum;
        private bool mFilling;
        // Set by ClearCells: the rows stay cleared until the list is filled again.
        private bool mCleared;

        public ScrollRectPool PrefabPool
        {
            get
            {
                if (m_PrefabPool == null)
                {
                    Transform pools = transform.Find(ScrollRectPool.POOLS);
                    m_PrefabPool = pools != null ? pools.GetComponent<ScrollRectPool>() : null;
                }
                if (m_PrefabPool == null)
                {
                    m_PrefabPool = GetComponentInChildren<ScrollRectPool>(true);
                }
                // A list that is its own content keeps its pool beside it, so that its content
                // holds its rows alone (callers count content's children as the rows).
                if (m_PrefabPool != null && m_PrefabPool.transform.parent == content && content == transform && transform.parent != null)
                {
                    m_PrefabPool.transform.SetParent(transform.parent, false);
                }
                return m_PrefabPool;
            }
            set { m_PrefabPool = value; }
        }

        public ArrayList ObjectData
        {
            get { return objectsToFill; }
        }

        public BeginDragEvent OnBeginDragEvent
        {
            get { return mOnBeginDragEvent; }
        }

        /// <summary>
        /// Raised when a drag ends, with itemTypeEnd.
        /// </summary>
        public EndDragEvent OnEndDragEvent
        {
            get { return mOnEndDragEvent; }
        }

        /// <summary>
        /// Raised after the rows were filled again.
        /// </summary>
        public FillChangedEvent onFillChangedEvent
        {
            get { return mOnFillChangedEvent; }
        }

        /// <summary>
        /// The selected row; a change fills the shown rows again so that they show it.
        /// </summary>
        public int SelectedIndex
        {
            get { return mSelectedIndex; }
            set
            {
                if (mSelectedIndex == value)
                {
                    return;
                }
                mSelectedIndex = value;
                if (mCells.Count > 0 && !mFilling)
                {
                    RefreshCells();
                }
            }
        }

        public Transform SelectedTransform
        {
            get
            {
                ScrollCellBase cell = mSelectedIndex >= 0 && mSelectedIndex < mCells.Count ? mCells[mSelectedIndex] : null;
                return cell != null ? cell.transform : null;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // With no content wired, the rows stand under the scroll itself, which is then its content.
            if (content == null)
                content = GetComponent<RectTransform>();
            onValueChanged.AddListener(OnScrollValueChanged);
        }

        /// <summary>
        /// Objects set with no refill after them come in as rows at the end of the frame, as rows
        /// come in while the list has room for them.
        /// </summary>
        protected virtual void LateUpdate()
        {
            if (!mFilling && !mCleared && objectsToFill != null && mCells.Count < objectsToFill.Count && ScrollCellClass != null)
            {
                FillCells();
            }
        }

        public void SetCellClass<T>() where T : ScrollCellBase
        {
            ScrollCellClass = typeof(T);
        }

        public void SetObjectsToFill(ArrayList values)
        {
            if (values != null)
            {
                mCleared = false;
                objectsToFill = values;
            }
            else
            {
                Debug.LogWarning("LoopScrollRect SetObjectsToFill values is null !");
            }
        }

        /// <summary>
        /// The number of rows one page of data brings: with it set, the new-end callback is called
        /// only when the end of the shown rows passes the end of a page.
        /// </summary>
        public void SetPageItemNum(int num)
        {
            mPageItemNum = num;
        }

        /// <summary>
        /// Called with itemTypeEnd each time scrolling brings a new row in at the end (or passes a
        /// page's end, see SetPageItemNum).
        /// </summary>
        public void SetNewEndDelegate(Action<int> newEndDelegate)
        {
            mNewEndDelegate = newEndDelegate;
        }

        /// <summary>
        /// Called with itemTypeStart each time scrolling brings a new row in at the start.
        /// </summary>
        public void SetNewStartDelegate(Action<int> newStartDelegate)
        {
            mNewStartDelegate = newStartDelegate;
        }

        /// <summary>
        /// Fills the rows and shows them from row offset.
        /// </summary>
        public void RefillCells(int offset = 0)
        {
            FillCells();
            ScrollToItem(offset);
            mOnFillChangedEvent.Invoke();
        }

        /// <summary>
        /// Fills the rows and shows them up to the row offset rows before the last one, moved on by
        /// offsetAnchored when given.
        /// </summary>
        public void RefillCellsFromEnd(int offset = 0, Vector2? offsetAnchored = null)
        {
            FillCells();
            float size = GetCellSize();
            float endOffset = (mCells.Count - offset) * size - GetViewSize();
            if (offsetAnchored.HasValue)
            {
                endOffset += GetDimension(offsetAnchored.Value);
            }
            SetContentOffset(Mathf.Max(0f, endOffset));
            mOnFillChangedEvent.Invoke();
        }

        /// <summary>
        /// Fills the rows again from the objects, keeping the scroll position.
        /// </summary>
        public void RefreshCells()
        {
            FillCells();
            mOnFillChangedEvent.Invoke();
        }

        /// <summary>
        /// Shows the list from this row on.
        /// </summary>
        public void SetBeginItemIndex(int itemIndex)
        {
            ScrollToItem(itemIndex);
        }

        /// <summary>
        /// Takes every row away: back to the pool, or destroyed with the list's listeners removed.
        /// </summary>
        public void ClearCells(bool destroy = false)
        {
            for (int i = mCells.Count - 1; i >= 0; i--)
            {
                RemoveCell(mCells[i], destroy);
            }
            mCells.Clear();
            mCleared = true;
            itemTypeStart = 0;
            itemTypeEnd = 0;
            if (destroy)
            {
                RemoveEventListeners();
            }
        }

        public bool FreshSingleItem(object obj, int idx)
        {
            if (objectsToFill == null || idx < 0 || idx >= objectsToFill.Count || idx >= mCells.Count)
            {
                return false;
            }
            objectsToFill[idx] = obj;
            mCells[idx].Fill(this, idx, obj);
            return true;
        }

        public void AddSingleItemAtEnd(object obj)
        {
            if (objectsToFill == null)
            {
                objectsToFill = new ArrayList();
            }
            objectsToFill.Add(obj);
            FillCells();
            mOnFillChangedEvent.Invoke();
        }

        public void RemoveSingleItem(int idx)
        {
            if (objectsToFill == null || idx < 0 || idx >= objectsToFill.Count)
            {
                return;
            }
            objectsToFill.RemoveAt(idx);
            FillCells();
            mOnFillChangedEvent.Invoke();
        }

        public T[] GetAllScrollBase<T>() where T : ScrollCellBase
        {
            List<T> cells = new List<T>();
            for (int i = 0; i < mCells.Count; i++)
            {
                T cell = mCells[i] as T;
                if (cell != null)
                {
                    cells.Add(cell);
                }
            }
            return cells.ToArray();
        }

        /// <summary>
        /// The object of the first shown row; offsetAnchored gets how far the view is scrolled into
        /// that row.
        /// </summary>
        public object GetTopObjectData(ref Vector2 offsetAnchored)
        {
            if (objectsToFill == null || itemTypeStart < 0 || itemTypeStart >= objectsToFill.Count)
            {
                return null;
            }
            offsetAnchored = GetVector(GetContentOffset() - itemTypeStart * GetCellSize());
            return objectsToFill[itemTypeStart];
        }

        public override void OnBeginDrag(PointerEventData eventData)
        {
            base.OnBeginDrag(eventData);
            mOnBeginDragEvent.Invoke();
            DispatchPointerEvent(BEGIN_DRAG_EVENT, eventData);
        }

        public override void OnDrag(PointerEventData eventData)
        {
            base.OnDrag(eventData);
            DispatchPointerEvent(DRAG_EVENT, eventData);
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            base.OnEndDrag(eventData);
            UpdateItemRange();
            mOnEndDragEvent.Invoke(itemTypeEnd);
            DispatchPointerEvent(END_DRAG_EVENT, eventData);
        }

        public override void OnScroll(PointerEventData data)
        {
            base.OnScroll(data);
            DispatchPointerEvent(SCROLL_EVENT, data);
        }

        #region IEventDispatcher
        public void AddEventListener(int type, OnBubbleEventHandler function)
        {
            mEventDispatcher.AddEventListener(type, function);
        }

        public bool DispatchEvent(BubbleEventBase eve)
        {
            return mEventDispatcher.DispatchEvent(eve);
        }

        public bool HasEventListener(int type)
        {
            return mEventDispatcher.HasEventListener(type);
        }

        public void RemoveEventListener(int type, OnBubbleEventHandler function)
        {
            mEventDispatcher.RemoveEventListener(type, function);
        }

        public void RemoveEventListeners()
        {
            mEventDispatcher.RemoveEventListeners();
        }
        #endregion

        /// <summary>
        /// The row's size along the scroll axis.
        /// </summary>
        protected virtual float GetSize(Rect rect)
        {
            return rect.height;
        }

        /// <summary>
        /// The part of a vector along the scroll axis, counted in the scroll direction (the content
        /// moves up as the list scrolls down).
        /// </summary>
        protected virtual float GetDimension(Vector2 vector)
        {
            return vector.y;
        }

        protected virtual Vector2 GetVector(float value)
        {
            return new Vector2(0f, value);
        }

        protected override void OnDestroy()
        {
            ClearCells(true);
            base.OnDestroy();
        }

        /// <summary>
        /// Makes one row per object (taking rows from the pool or handing spare ones back) and
        /// fills each with its object and index.
        /// </summary>
        private void FillCells()
        {
            int count = objectsToFill != null ? objectsToFill.Count : 0;
            mFilling = true;
            mCleared = false;
            try
            {
                for (int i = mCells.Count - 1; i >= count; i--)
                {
                    RemoveCell(mCells[i], false);
                    mCells.RemoveAt(i);
                }
                for (int i = 0; i < count; i++)
                {
                    if (i >= mCells.Count)
                    {
                        ScrollCellBase cell = CreateCell(i);
                        if (cell == null)
                        {
                            break;
                        }
                        mCells.Add(cell);
                    }
                    mCells[i].Fill(this, i, objectsToFill[i]);
                }
            }
            finally
            {
                mFilling = false;
            }
            UpdateItemRange();
        }

        private ScrollCellBase CreateCell(int cellIndex)
        {
            if (ScrollCellClass == null || PrefabPool == null)
            {
                Debug.LogError("LoopScrollRect has no cell class or pool: " + name);
                return null;
            }
            GameObject go = PrefabPool.NextAvailableObject(true);
            if (go == null)
            {
                return null;
            }
            go.transform.SetParent(content != null ? content : transform, false);
            go.transform.SetSiblingIndex(cellIndex);
            go.transform.localScale = Vector3.one;
            ScrollCellBase cell = go.GetComponent(ScrollCellClass) as ScrollCellBase;
            if (cell == null)
            {
                cell = go.AddComponent(ScrollCellClass) as ScrollCellBase;
            }
            return cell;
        }

        private void RemoveCell(ScrollCellBase cell, bool destroy)
        {
            if (cell == null)
            {
                return;
            }
            cell.ClearData();
            if (destroy)
            {
                cell.Destroy();
                Destroy(cell.gameObject);
            }
            else if (PrefabPool != null)
            {
                PrefabPool.ReturnObjectToPool(cell.GetComponent<PoolObject>());
            }
        }

        private void OnScrollValueChanged(Vector2 position)
        {
            UpdateItemRange();
        }

        /// <summary>
        /// Works out the shown rows from the scroll position, and calls the new-start and new-end
        /// callbacks when rows came in at either side.
        /// </summary>
        private void UpdateItemRange()
        {
            int count = mCells.Count;
            float size = GetCellSize();
            int start = 0;
            int end = count;
            if (size > 0f)
            {
                float offset = GetContentOffset();
                start = Mathf.Clamp(Mathf.FloorToInt(offset / size), 0, count);
                end = Mathf.Clamp(Mathf.CeilToInt((offset + GetViewSize()) / size), start, count);
            }
            int oldStart = itemTypeStart;
            int oldEnd = itemTypeEnd;
            itemTypeStart = start;
            itemTypeEnd = end;
            bool newEnd = mPageItemNum > 0 ? end / mPageItemNum > oldEnd / mPageItemNum : end > oldEnd;
            if (newEnd && mNewEndDelegate != null)
            {
                mNewEndDelegate(end);
            }
            if (start < oldStart && mNewStartDelegate != null)
            {
                mNewStartDelegate(start);
            }
        }

        private void ScrollToItem(int itemIndex)
        {
            SetContentOffset(Mathf.Max(0, itemIndex) * GetCellSize());
            UpdateItemRange();
        }

        private float GetCellSize()
        {
            RectTransform cellRect = null;
            if (mCells.Count > 0 && mCells[0] != null)
            {
                cellRect = mCells[0].transform as RectTransform;
            }
            else if (PrefabPool != null && PrefabPool.poolObjectPrefab != null)
            {
                cellRect = PrefabPool.poolObjectPrefab.transform as RectTransform;
            }
            return cellRect != null ? GetSize(cellRect.rect) : 0f;
        }

        private float GetViewSize()
        {
            RectTransform view = viewport != null ? viewport : transform as RectTransform;
            return view != null ? GetSize(view.rect) : 0f;
        }

        private float GetContentOffset()
        {
            return content != null ? GetDimension(content.anchoredPosition) : 0f;
        }

        private void SetContentOffset(float offset)
        {
            if (content != null)
            {
                content.anchoredPosition = GetVector(offset);
            }
        }

        private void DispatchPointerEvent(int type, PointerEventData eventData)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddObject(eventData);
            DispatchEvent(new BubbleEvent(type, varStore));
        }
    }
}
