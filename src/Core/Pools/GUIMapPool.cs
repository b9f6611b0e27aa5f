using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Core.Pools
{
    /// <summary>
    /// Closed panel prefabs kept by prefab id, so that the panel opens again without loading. A
    /// kept prefab waits, inactive, under the pool's object.
    /// </summary>
    public class GUIMapPool
    {
        private readonly GameObject mRoot;
        private readonly Dictionary<string, Stack<PoolItem>> mItems = new Dictionary<string, Stack<PoolItem>>();

        public GUIMapPool(GameObject root)
        {
            mRoot = root;
        }

        /// <summary>
        /// Starts empty; anything kept before is destroyed.
        /// </summary>
        public void Init()
        {
            foreach (Stack<PoolItem> items in mItems.Values)
            {
                foreach (PoolItem item in items)
                {
                    if (item.ItemObejct != null)
                    {
                        Object.Destroy(item.ItemObejct);
                    }
                }
            }
            mItems.Clear();
        }

        /// <summary>
        /// A kept prefab of the id, taken out of the pool; null when there is none.
        /// </summary>
        public PoolItem PopItem(string prefabId)
        {
            Stack<PoolItem> items;
            if (!string.IsNullOrEmpty(prefabId) && mItems.TryGetValue(prefabId, out items))
            {
                while (items.Count > 0)
                {
                    PoolItem item = items.Pop();
                    if (item != null && item.ItemObejct != null)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        public void PushItem(string prefabId, PoolItem item)
        {
            if (string.IsNullOrEmpty(prefabId) || item == null || item.ItemObejct == null)
            {
                return;
            }
            GameObject go = item.ItemObejct as GameObject;
            if (go != null)
            {
                go.SetActive(false);
                if (mRoot != null)
                {
                    go.transform.SetParent(mRoot.transform, false);
                }
            }
            Stack<PoolItem> items;
            if (!mItems.TryGetValue(prefabId, out items))
            {
                items = new Stack<PoolItem>();
                mItems.Add(prefabId, items);
            }
            items.Push(item);
        }
    }
}
