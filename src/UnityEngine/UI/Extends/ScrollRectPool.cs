using System.Collections.Generic;

namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// Makes copies of one prefab (by default the template the prefab keeps under the pool: its
    /// first child, or its child named Cell) for scroll lists, and keeps the copies handed back
    /// for reuse. A list's pool is its child named Pools.
    /// </summary>
    [AddComponentMenu("UI/Extends/ScrollRectPool")]
    public class ScrollRectPool : MonoBehaviour
    {
        public const string POOLS = "Pools";
        private const string TEMPLATE = "Cell";

        [SerializeField]
        private GameObject m_PoolObjectPrefab;

        /// <summary>
        /// The prefab copied; a pool given none takes its template.
        /// </summary>
        public GameObject poolObjectPrefab
        {
            get
            {
                if (m_PoolObjectPrefab == null)
                {
                    Transform template = transform.childCount > 0 ? transform.GetChild(0) : transform.Find(TEMPLATE);
                    if (template != null)
                    {
                        m_PoolObjectPrefab = template.gameObject;
                        m_PoolObjectPrefab.SetActive(false);
                    }
                }
                return m_PoolObjectPrefab;
            }
            set { m_PoolObjectPrefab = value; }
        }

        private Stack<PoolObject> mAvailable = new Stack<PoolObject>();

        /// <summary>
        /// A copy of the prefab, reused when one was handed back; null when there is no prefab.
        /// </summary>
        public GameObject NextAvailableObject(bool active)
        {
            PoolObject poolObject = null;
            while (poolObject == null && mAvailable.Count > 0)
            {
                poolObject = mAvailable.Pop();
            }
            if (poolObject == null)
            {
                if (poolObjectPrefab == null)
                {
                    Debug.LogError("ScrollRectPool has no prefab: " + name);
                    return null;
                }
                GameObject go = Instantiate(poolObjectPrefab);
                poolObject = go.GetComponent<PoolObject>();
                if (poolObject == null)
                {
                    poolObject = go.AddComponent<PoolObject>();
                }
                poolObject.pool = this;
            }
            poolObject.gameObject.SetActive(active);
            return poolObject.gameObject;
        }

        public void ReturnObjectToPool(PoolObject poolObject)
        {
            if (poolObject == null)
            {
                return;
            }
            poolObject.gameObject.SetActive(false);
            poolObject.transform.SetParent(transform, false);
            if (!mAvailable.Contains(poolObject))
            {
                mAvailable.Push(poolObject);
            }
        }
    }
}
