using Civilization.Launch.Event;

namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// One row of a loop list. The list adds the cell class it was given to each row it makes,
    /// calls Init once, then SetData with the row's object each time the row is filled (index is
    /// set before). ClearData runs when the row goes back to the pool, Destroy when it is
    /// destroyed. Events the cell dispatches go to the list's listeners.
    /// </summary>
    public class ScrollCellBase : MonoBehaviour
    {
        protected object m_data;

        private LoopScrollRect mOwner;
        private bool mInited;

        public int index { get; private set; }

        /// <summary>
        /// True when this row is the list's selected one; setting it true selects this row.
        /// </summary>
        public bool Selected
        {
            get { return mOwner != null && mOwner.SelectedIndex == index; }
            set
            {
                if (mOwner == null)
                {
                    return;
                }
                if (value)
                {
                    mOwner.SelectedIndex = index;
                }
                else if (mOwner.SelectedIndex == index)
                {
                    mOwner.SelectedIndex = -1;
                }
            }
        }

        internal void Fill(LoopScrollRect owner, int cellIndex, object value)
        {
            mOwner = owner;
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
            mOwner = null;
        }

        public bool DispatchEvent(BubbleEventBase eve)
        {
            return mOwner != null && mOwner.DispatchEvent(eve);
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
