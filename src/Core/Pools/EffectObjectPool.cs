using UnityEngine;
using UnityEngine.UI.Extends;

namespace Civilization.Core.Pools
{
    /// <summary>
    /// A pool of one effect prefab, handed out and taken back by the effect's EffectWatcher.
    /// </summary>
    public class EffectObjectPool : Pools
    {
        private readonly PrefabPools mObjects = new PrefabPools();

        public void SetRoot(GameObject root)
        {
            mObjects.PoolName = PoolName;
            mObjects.SetRoot(root);
        }

        public void CreatePrefab(GameObject prefab, int size = 0)
        {
            mObjects.CreatePrefab(prefab, size);
        }

        /// <summary>
        /// Null when the prefab carries no EffectWatcher.
        /// </summary>
        public EffectWatcher PopItem()
        {
            GameObject item = mObjects.PopItem();
            if (item == null)
            {
                return null;
            }
            EffectWatcher watcher = item.GetComponent<EffectWatcher>();
            if (watcher == null)
            {
                mObjects.PushItem(item);
            }
            return watcher;
        }

        public void PushItem(EffectWatcher watcher)
        {
            if (watcher != null)
            {
                mObjects.PushItem(watcher.gameObject);
            }
        }

        public override void Destroy()
        {
            mObjects.Destroy();
        }
    }
}
