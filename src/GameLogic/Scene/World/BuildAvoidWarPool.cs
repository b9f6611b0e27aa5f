/*
 * Prefab pool whose Load override supplies the avoid-war effect path under the UI effects folder.
 */
namespace Civilization.GameLogic.Scene.World
{
    public class BuildAvoidWarPool : Core.Pools.AutoPrefabPools
    {
        private readonly string PrefabPath = Define.ResourceDefine.EffectsUIPath + "Effect_Build_AvoidWar";

        public BuildAvoidWarPool() { }

        protected override void Load()
        {
            Load(PrefabPath);
        }
    }
}
