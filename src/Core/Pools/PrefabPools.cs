using System.Collections.Generic;
using UnityEngine;
using Civilization.Launch.Helpers;

namespace Civilization.Core.Pools
{
    /// <summary>
    /// Instances of one prefab kept for reuse. The template and the idle instances sit, inactive,
    /// under the pool's own object below the pool root; PopItem hands out an idle instance, or a
    /// new one when none is idle, and PushItem takes one back.
    /// </summary>
    public class PrefabPools : Pools
    {
        protected GameObject mPrefab;
        protected GameObject mPool;
        private readonly Stack<GameObject> mItems = new Stack<GameObject>();

        /// <summary>
        /// Makes the pool's object under root; a template or instances that are already there
        /// move under it.
        /// </summary>
        public void SetRoot(GameObject root)
        {
            if (mPool == null)
            {
                mPool = new GameObject(string.IsNullOrEmpty(PoolName) ? GetType().Name : PoolName);
            }
            if (root != null)
            {
                mPool.transform.SetParent(root.transform, false);
            }
            if (mPrefab != null)
            {
                mPrefab.transform.SetParent(mPool.transform, false);
            }
            foreach (GameObject item in mItems)
            {
                if (item != null)
                {
                    item.transform.SetParent(mPool.transform, false);
                }
            }
        }

        /// <summary>
        /// Takes prefab as the template and makes size idle instances of it at once.
        /// </summary>
        public void CreatePrefab(GameObject prefab, int size = 0)
        {
            mPrefab = prefab;
            if (mPrefab == null)
            {
                return;
            }
            if (mPool != null)
            {
                mPrefab.transform.SetParent(mPool.transform, false);
            }
            for (int i = 0; i < size; i++)
            {
                GameObject item = InstantiateItem();
                if (item != null)
                {
                    PushItem(item);
                }
            }
        }

        public virtual GameObject InstantiateItem()
        {
            if (mPrefab != null)
            {
                return Object.Instantiate(mPrefab);
            }
            LogHelper.LogError("PrefabPools::InstantiateItem prefab template is null, please invoke CreatePrefab() before use");
            return null;
        }

        /// <summary>
        /// An idle instance, active and taken out of the pool, or a new one.
        /// </summary>
        public GameObject PopItem()
        {
            while (mItems.Count > 0)
            {
                GameObject item = mItems.Pop();
                if (item != null)
                {
                    item.transform.SetParent(null, false);
                    item.SetActive(true);
                    return item;
                }
            }
            return InstantiateItem();
        }

        public void PushItem(GameObject item)
        {
            if (item == null || mItems.Contains(item))
            {
                return;
            }
            item.SetActive(false);
            if (mPool != null)
            {
                item.transform.SetParent(mPool.transform, false);
            }
            mItems.Push(item);
        }

        public override void Destroy()
        {
            foreach (GameObject item in mItems)
            {
                if (item != null)
                {
                    Object.Destroy(item);
                }
            }
            mItems.Clear();
            if (mPrefab != null)
            {
                Object.Destroy(mPrefab);
                mPrefab = null;
            }
            if (mPool != null)
            {
                Object.Destroy(mPool);
                mPool = null;
            }
        }
    }
}
