/*
 * Auto-loading prefab pool whose Load override loads Effect_Build_OnFire from the UI effects
 * folder.
 */
using Civilization.Core.Pools;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.Scene.World
{
    public class BuildOnFirePool : AutoPrefabPools
    {
        private readonly string PrefabPath = API.StringHelper.StringBuilder(ResourceDefine.EffectsUIPath, "Effect_Build_OnFire");
        public BuildOnFirePool()
        {
        }
        protected override void Load()
        {
            Load(PrefabPath);
        }
    }
}
