using Civilization.Launch.Event;

namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// One row of a loop list (or a LogicScrollRect). The list adds the cell class it was given to each row it makes,
    /// calls Init once, then SetData with the row's object each time the row is filled (index is
    /// set before). ClearData runs when the row goes back to the pool, Destroy when it is
    /// destroyed. Events the cell dispatches go to the list's listeners.
    /// </summary>
    public class ScrollCellBase : MonoBehaviour
    {
        protected object m_data;

        private IEventDispatcher mDispatcher;
        private bool mInited;

        public int index { get; private set; }

        /// <summary>
        /// True when this row is the list's selected one; setting it true selects this row.
        /// </summary>
        public virtual bool Selected
        {
            get
            {
                LoopScrollRect owner = mDispatcher as LoopScrollRect;
                return owner != null && owner.SelectedIndex == index;
            }
            set
            {
                LoopScrollRect owner = mDispatcher as LoopScrollRect;
                if (owner == null)
                {
                    return;
                }
                if (value)
                {
                    owner.SelectedIndex = index;
                }
                else if (owner.SelectedIndex == index)
                {
                    owner.SelectedIndex = -1;
                }
            }
        }

        internal void Fill(IEventDispatcher dispatcher, int cellIndex, object value)
        {
            mDispatcher = dispatcher;
            index = cellIndex;
            if (!mInited)
            {
                mInited = true;
                Init();
            }
            SetData(value);
        }

        public virtual void Init()
        {
        }

        public virtual void SetData(object value)
        {
            m_data = value;
        }

        public virtual object GetData()
        {
            return m_data;
        }

        public virtual void ClearData()
        {
            m_data = null;
        }

        public virtual void Destroy()
        {
            m_data = null;
            mDispatcher = null;
        }

        public bool DispatchEvent(BubbleEventBase eve)
        {
            return mDispatcher != null && mDispatcher.DispatchEvent(eve);
        }

        public GameObject GetChild(string strName)
        {
            Transform oTransform = transform.Find(strName);
            return oTransform != null ? oTransform.gameObject : null;
        }

        public T GetChild<T>(string strName) where T : Component
        {
            Transform oTransform = transform.Find(strName);
            return oTransform != null ? oTransform.GetComponent<T>() : null;
        }
    }
}
