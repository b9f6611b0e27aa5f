using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using UnityEngine;

namespace Civilization.Core.Pools
{
    /// <summary>
    /// A prefab pool that loads its own prefab: the subclass names the path in Load, which runs as
    /// the pool is made. Once the prefab has loaded, Loaded is set and POOL_CREATE_COMPLETE is
    /// raised with the pool.
    /// </summary>
    public class AutoPrefabPools : PrefabPools
    {
        private readonly EventDispatcher mDispatcher = new EventDispatcher();

        public bool Loaded { get; private set; }

        public AutoPrefabPools()
        {
            Load();
        }

        protected virtual void Load()
        {
        }

        protected void Load(string path)
        {
            Helper.Asset.LoadAssetAsync(path, OnLoadComplete);
        }

        private void OnLoadComplete(Object oAsset, string strFileName, VarStore varStore)
        {
            GameObject prefab = oAsset as GameObject;
            if (prefab != null)
            {
                CreatePrefab(Object.Instantiate(prefab));
            }
            Loaded = true;
            mDispatcher.DispatchEvent(new AutoPrefabEvent(AutoPrefabEvent.POOL_CREATE_COMPLETE, this));
        }

        public void AddEventListener(uint type, OnBubbleEventHandler function)
        {
            mDispatcher.AddEventListener((int)type, function);
        }

        public void RemoveEventListener(uint type, OnBubbleEventHandler function)
        {
            mDispatcher.RemoveEventListener((int)type, function);
        }

        public override void Destroy()
        {
            mDispatcher.RemoveEventListeners();
            base.Destroy();
        }
    }
}
