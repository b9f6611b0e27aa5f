/*
 * Pooled record holding a loaded asset with its file name, a use count and a creation time.
 * Instances come from CreateVar and go back to a pool sized 30 through Destroy, which resets every
 * field first, so a CacheInfo must not be used after Destroy.
 */
using Civilization.Launch.Delegate;
using Civilization.Core.Var;

namespace Civilization.Core.Asset
{
    public class CacheInfo
    {
        public string strFileName = string.Empty;

        public UnityEngine.Object oAsset;
        public int iUseTimes;
        public float fCreateTime = 0.0f;

        public void Destroy()
        {
            oAsset = null;
            iUseTimes = 0;
            strFileName = string.Empty;
            fCreateTime = 0.0f;
            CollectVar(this);
        }


        private static Core.Var.VarHelper mVarStores = new Core.Var.VarHelper(typeof(CacheInfo), 30);

        public static CacheInfo CreateVar()
        {
            return mVarStores.CreateVar() as CacheInfo;
        }

        private static void CollectVar(CacheInfo cacheInfo)
        {
            mVarStores.CollectVar(cacheInfo);
        }
    }

}
