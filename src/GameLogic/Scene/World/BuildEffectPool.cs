/*
 * Auto-loading prefab pool whose Load override passes the base loader a path built from the UI
 * effects folder and the Effect_AllianceBuild prefab name.
 */
using Civilization.Core.Pools;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.Scene.World
{
    /// <summary>
    /// 联盟建筑升级特效
    /// </summary>
    public class BuildEffectPool : AutoPrefabPools
    {
        private readonly string PrefabPath = API.StringHelper.StringBuilder(ResourceDefine.EffectsUIPath, "Effect_AllianceBuild");
        public BuildEffectPool()
        {
        }

        protected override void Load()
        {
            this.Load(PrefabPath);
        }
    }
}
