using System;
using System.Collections;
using System.Collections.Generic;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using UnityEngine.UI.Extends;

namespace UnityEngine.UI
{
    /// <summary>
    /// A scroll list that keeps rows only for the objects in and near the view: as the view nears
    /// an end of the content a row is added there, and a row lying more than threshold outside
    /// the view is handed back to the pool (UpdateItems, per scroll direction). Rows come from
    /// PrefabPool with the cell class set by SetCellClass, and their events go to the list's
    /// listeners. itemTypeStart and itemTypeEnd are the objects of the first row and the one
    /// after the last. Positions run along the scroll axis from the view's start edge, with
    /// directionSign the way the content grows (-1 downwards).
    /// </summary>
    public abstract class LogicScrollRect : ScrollRect, IEventDispatcher
    {
        [SerializeField]
        private ScrollRectPool m_PrefabPool;

        public float threshold = 100f;

        [HideInInspector]
        public int itemTypeStart = 0;
        [HideInInspector]
        public int itemTypeEnd = 0;

        protected float contentSpacing = 0f;
        protected GridLayoutGroup m_GridLayout = null;
        protected int directionSign = 0;

        protected Type ScrollCellClass;
        protected ArrayList objectsToFill;

        private List<ScrollCellBase> mCells = new List<ScrollCellBase>();
        private EventDispatcher mEventDispatcher = new EventDispatcher();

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
                return m_PrefabPool;
            }
            set { m_PrefabPool = value; }
        }

        private int TotalCount
        {
            get { return objectsToFill != null ? objectsToFill.Count : 0; }
        }

        protected abstract float GetSize(RectTransform item);

        protected abstract float GetDimension(Vector2 vector);

        protected abstract Vector2 GetVector(float value);

        /// <summary>
        /// Adds or removes one row at an end for the view and content bounds given; true when it
        /// changed the rows.
        /// </summary>
        protected abstract bool UpdateItems(Bounds viewBounds, Bounds contentBounds);

        protected override void Awake()
        {
            base.Awake();
            onValueChanged.AddListener(OnScrollValueChanged);
        }

        public void SetCellClass<T>() where T : ScrollCellBase
        {
            ScrollCellClass = typeof(T);
        }

        public void SetObjectsToFill(ArrayList values)
        {
            if (values != null)
            {
                objectsToFill = values;
            }
        }

        public void AddSingleItemAtEnd(object obj)
        {
            if (objectsToFill == null)
            {
                objectsToFill = new ArrayList();
            }
            objectsToFill.Add(obj);
        }

        /// <summary>
        /// Makes the rows again so that the view ends offset objects before the last one.
        /// </summary>
        public void RefillCellsFromEnd(int offset = 0)
        {
            ClearCells();
            if (content == null)
            {
                return;
            }
            itemTypeEnd = Mathf.Max(0, TotalCount - offset);
            itemTypeStart = itemTypeEnd;
            float viewSize = GetViewSize();
            float sizeFilled = 0f;
            while (itemTypeStart > 0)
            {
                float size = NewItemAtStart();
                sizeFilled += size;
                if (size <= 0f || sizeFilled >= viewSize)
                {
                    break;
                }
            }
            content.anchoredPosition = GetVector(-directionSign * Mathf.Max(0f, GetContentSize() - viewSize));
            UpdateBounds();
        }

        public void ClearCells()
        {
            while (mCells.Count > 0)
            {
                RemoveCell(mCells.Count - 1);
            }
            itemTypeStart = 0;
            itemTypeEnd = 0;
        }

        /// <summary>
        /// Adds the row of the object after the last row; returns its size, 0 when there is none.
        /// </summary>
        protected float NewItemAtEnd()
        {
            if (itemTypeEnd >= TotalCount)
            {
                return 0f;
            }
            ScrollCellBase cell = CreateCell(itemTypeEnd, mCells.Count);
            if (cell == null)
            {
                return 0f;
            }
            mCells.Add(cell);
            itemTypeEnd++;
            return GetSize(cell.transform as RectTransform);
        }

        /// <summary>
        /// Adds the row of the object before the first row, moving the content so that the rows in
        /// view stay where they are; returns its size, 0 when there is none.
        /// </summary>
        protected float NewItemAtStart()
        {
            if (itemTypeStart <= 0)
            {
                return 0f;
            }
            ScrollCellBase cell = CreateCell(itemTypeStart - 1, 0);
            if (cell == null)
            {
                return 0f;
            }
            mCells.Insert(0, cell);
            itemTypeStart--;
            float size = GetSize(cell.transform as RectTransform);
            content.anchoredPosition -= GetVector(directionSign * size);
            return size;
        }

        /// <summary>
        /// Hands the last row back; returns its size, 0 when there is none.
        /// </summary>
        protected float DeleteItemAtEnd()
        {
            if (mCells.Count == 0)
            {
                return 0f;
            }
            float size = GetSize(mCells[mCells.Count - 1].transform as RectTransform);
            RemoveCell(mCells.Count - 1);
            itemTypeEnd--;
            return size;
        }

        /// <summary>
        /// Hands the first row back, moving the content so that the rows in view stay where they
        /// are; returns its size, 0 when there is none.
        /// </summary>
        protected float DeleteItemAtStart()
        {
            if (mCells.Count == 0)
            {
                return 0f;
            }
            float size = GetSize(mCells[0].transform as RectTransform);
            RemoveCell(0);
            itemTypeStart++;
            content.anchoredPosition += GetVector(directionSign * size);
            return size;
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

        private void OnScrollValueChanged(Vector2 position)
        {
            UpdateBounds();
        }

        /// <summary>
        /// Lets UpdateItems add and remove rows until the rows cover the view.
        /// </summary>
        private void UpdateBounds()
        {
            if (content == null)
            {
                return;
            }
            for (int guard = 0; guard <= TotalCount * 2; guard++)
            {
                float viewSize = GetViewSize();
                float contentStart = GetDimension(content.anchoredPosition);
                float contentSize = GetContentSize();
                Bounds viewBounds = new Bounds(GetVector(directionSign * viewSize / 2f), GetVector(viewSize));
                Bounds contentBounds = new Bounds(GetVector(contentStart + directionSign * contentSize / 2f), GetVector(contentSize));
                if (!UpdateItems(viewBounds, contentBounds))
                {
                    break;
                }
            }
        }

        private float GetViewSize()
        {
            RectTransform view = viewport != null ? viewport : transform as RectTransform;
            return view != null ? Mathf.Abs(GetDimension(view.rect.size)) : 0f;
        }

        private float GetContentSize()
        {
            float size = 0f;
            for (int i = 0; i < mCells.Count; i++)
            {
                size += GetSize(mCells[i].transform as RectTransform);
            }
            return size;
        }

        private ScrollCellBase CreateCell(int itemIndex, int siblingIndex)
        {
            if (ScrollCellClass == null || PrefabPool == null || content == null)
            {
                return null;
            }
            GameObject go = PrefabPool.NextAvailableObject(true);
            if (go == null)
            {
                return null;
            }
            go.transform.SetParent(content, false);
            go.transform.SetSiblingIndex(siblingIndex);
            ScrollCellBase cell = go.GetComponent(ScrollCellClass) as ScrollCellBase;
            if (cell == null)
            {
                cell = go.AddComponent(ScrollCellClass) as ScrollCellBase;
            }
            cell.Fill(this, itemIndex, objectsToFill[itemIndex]);
            return cell;
        }

        private void RemoveCell(int cellIndex)
        {
            ScrollCellBase cell = mCells[cellIndex];
            mCells.RemoveAt(cellIndex);
            if (cell == null)
            {
                return;
            }
            cell.ClearData();
            if (PrefabPool != null)
            {
                PrefabPool.ReturnObjectToPool(cell.GetComponent<PoolObject>());
            }
        }
    }
}
