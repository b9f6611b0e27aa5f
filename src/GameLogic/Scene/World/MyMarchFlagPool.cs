/*
 * Three auto-loading prefab pools for march flags that differ only in the prefab name they append
 * to the flag model folder: marchFlag_Self, marchFlag_Blue and marchFlag_Red. Each Load override
 * passes that full path to the base loader.
 */
using Civilization.Core.Pools;
using Civilization.GameLogic.Define;
using UnityEngine;

namespace Civilization.GameLogic.Scene.World
{
    public class MyMarchFlagPool:AutoPrefabPools
    {
        /// <summary>
        /// The path is built once per pool instance, when its fields are initialised.
        /// </summary>
        private readonly string PrefabPath = API.StringHelper.StringBuilder(ResourceDefine.FlagModel, "marchFlag_Self");
        public MyMarchFlagPool()
		{
        }
        
        protected override void Load()
        {
            this.Load(PrefabPath);
        }
    }

    public class AllianceMarchFlagPool : AutoPrefabPools
    {
        private readonly string PrefabPath = API.StringHelper.StringBuilder(ResourceDefine.FlagModel, "marchFlag_Blue");
        public AllianceMarchFlagPool()
        {
        }

        protected override void Load()
        {
            this.Load(PrefabPath);
        }
    }

    public class EnemyMarchFlagPool:AutoPrefabPools
    {
        private readonly string PrefabPath = API.StringHelper.StringBuilder(ResourceDefine.FlagModel, "marchFlag_Red");
        public EnemyMarchFlagPool()
		{
        }

        protected override void Load()
        {
            this.Load(PrefabPath);
        }
    }
}
