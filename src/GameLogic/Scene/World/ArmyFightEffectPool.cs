/*
 * Five prefab pools for army fight effects, each an AutoPrefabPools that only supplies its prefab
 * path through its Load override. Two paths sit under the UI effects folder and three under the
 * battle flag effects folder. ArmyFightResultEffect picks the draw, lose or win pool by fight
 * result.
 */
namespace Civilization.GameLogic.Scene.World
{
    public class ArmyFightDrawWaittingPool : Core.Pools.AutoPrefabPools
    {
        private readonly string PrefabPath = Define.ResourceDefine.EffectsUIPath + "Ani_Battle_DrawWaitting";

        public ArmyFightDrawWaittingPool() { }

        /// <summary>
        /// Forwards to the base Load overload with this pool's fixed prefab path.
        /// </summary>
        protected override void Load()
        {
            Load(PrefabPath);
        }
    }

    public class ArmyFightPool : Core.Pools.AutoPrefabPools
    {
        private readonly string PrefabPath = Define.ResourceDefine.EffectsUIPath + "Effect_Army_Attack";

        public ArmyFightPool() { }

        protected override void Load()
        {
            Load(PrefabPath);
        }
    }

    public class ArmyFightDrawPool : Core.Pools.AutoPrefabPools
    {
        private readonly string PrefabPath = Define.ResourceDefine.BattleFlagEffectsPath + "Ani_Battle_draw";

        public ArmyFightDrawPool() { }

        protected override void Load()
        {
            Load(PrefabPath);
        }
    }

    public class ArmyFightWinPool : Core.Pools.AutoPrefabPools
    {
        private readonly string PrefabPath = Define.ResourceDefine.BattleFlagEffectsPath + "Ani_Battle_Win";

        public ArmyFightWinPool() { }

        protected override void Load()
        {
            Load(PrefabPath);
        }
    }

    public class ArmyFightLosePool : Core.Pools.AutoPrefabPools
    {
        private readonly string PrefabPath = Define.ResourceDefine.BattleFlagEffectsPath + "Ani_Battle_Lose";

        public ArmyFightLosePool() { }

        protected override void Load()
        {
            Load(PrefabPath);
        }
    }
}
