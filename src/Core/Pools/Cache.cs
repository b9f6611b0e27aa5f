using System.Collections.Generic;
using Civilization.Core.Helpers;

namespace Civilization.Core.Pools
{
    /// <summary>
    /// Assets kept by path: the first Get of a path loads the asset, later ones return the same
    /// asset until the cache is cleared.
    /// </summary>
    public class Cache
    {
        private Dictionary<string, UnityEngine.Object> mAssets = new Dictionary<string, UnityEngine.Object>();

        public UnityEngine.Object Get(string path)
        {
            if (string.IsNullOrEmpty(path) || mAssets == null)
            {
                return null;
            }
            UnityEngine.Object asset;
            if (mAssets.TryGetValue(path, out asset) && asset != null)
            {
                return asset;
            }
            asset = Helper.Asset.LoadAsset(path);
            if (asset != null)
            {
                mAssets[path] = asset;
            }
            return asset;
        }

        public void Clear()
        {
            if (mAssets != null)
            {
                mAssets.Clear();
            }
        }

        public void Destroy()
        {
            Clear();
            mAssets = null;
        }
    }
}
