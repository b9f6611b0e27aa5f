/*
 * Owns a Pools.Cache directly rather than through an ISystem handler. The Init override ignores
 * its argument, so the base handler stays null, and the load, unload and destroy calls are all
 * overridden here. Unload clears the cache, destroy tears it down and drops it, and Get returns
 * null after that.
 */
using UnityEngine;
using Civilization.Core.Pools;
using Civilization.Core.Interface;

namespace Civilization.Core.Helpers
{ 
    public class GlobalCacheHelper : BaseHelper
    {
        private Civilization.Core.Pools.Cache mCache;
        public GlobalCacheHelper()
        {
            Init(null);
        }

        /// <summary>
        /// Fixed at 0, because no handler exists to report a priority.
        /// </summary>
        public override int Prior { get { return 0; } }

        protected override void Init(ISystem handler)
        {
            mCache = new Civilization.Core.Pools.Cache();
        }

        public override void OnSystemLoad() { }
        public override void OnSystemUnload()
        {
            if(mCache != null)
            {
                mCache.Clear();
            }
        }

        public override void OnSystemDestroy()
        {
            if (mCache != null)
            {
                mCache.Destroy();
                mCache = null;
            }
        }

        public void SetGlobalCache()
        {
        }

        public Object Get(string path)
        {
            if(mCache != null)
            {
                return mCache.Get(path);
            }
            return null;
        }

    }
}
