/*
 * Shows the win, draw or lose banner for a fight as a pooled prefab under the effect's host
 * object. ChangeResult swaps to the pool for the new result and returns the old instance first. If
 * that pool has not finished loading, activation waits for its PREFAB_CREATE_COMPLETE event.
 * Actived pops an instance, restarts its EffectWatcher, plays the matching sound and parents it.
 * Disabled pushes the instance back, and Destroy returns it before destroying the host.
 */
using Civilization.Core.Helpers;

namespace Civilization.GameLogic.Scene.World
{
    public class ArmyFightResultEffect : DynamicEffect
    {
        private UnityEngine.GameObject mEffect = null;

        public ArmyFightResultEffect(string id, FightResultType fightResult) : base(id, 3)
        {
            // Starting from NULL means the first ChangeResult sees a change for any real result.
            // Passing NULL itself leaves no pool chosen and nothing shown.
            this.fightResult = FightResultType.NULL;
            ChangeResult(fightResult);
        }

        public FightResultType fightResult{get; private set;}

        public void ChangeResult(FightResultType fightResultType)
        {
            if (fightResult != fightResultType)
            {
                // Disabled runs before prefabPools is replaced, so the instance goes back to the
                // pool it came from.
                Disabled();
                fightResult = fightResultType;
                prefabPools = GetPools(fightResult);
                if (prefabPools.Loaded)
                {
                    Actived();
                }
                else
                {
                    prefabPools.AddEventListener((uint)Launch.Event.BubbleEventConstant.BubbleEventConstantEnum.PREFAB_CREATE_COMPLETE, OnPoolCreateComplete);
                }
            }
        }

        public void ResetEffect()
        {
            if(mEffect != null)
            {
                UnityEngine.UI.Extends.EffectWatcher watcher = mEffect.GetComponent<UnityEngine.UI.Extends.EffectWatcher>();
                if (watcher != null)
                {
                    watcher.ResetEffect();
                    // The sound plays only when the instance has an EffectWatcher, both here and
                    // in Actived.
                    PlayBattleResultSound();
                }
            }
        }

        private Core.Pools.AutoPrefabPools GetPools(FightResultType result)
        {
            switch (result)
            {
                case FightResultType.Draw:
                    return Helper.Pool.Create<ArmyFightDrawPool>("ArmyFightDrawPool");
                case FightResultType.Failure:
                    return Helper.Pool.Create<ArmyFightLosePool>("ArmyFightLosePool");
                // Win and any other value, NULL included, use the win pool.
                default:
                    return Helper.Pool.Create<ArmyFightWinPool>("ArmyFightWinPool");
            }
        }

        private void OnPoolCreateComplete(Launch.Event.BubbleEventBase bEvent)
        {
            var cEvent = bEvent as Core.Pools.AutoPrefabEvent;
            if (cEvent != null)
            {
                Actived();
                // Once the first completion has been handled, this effect stops reacting to later
                // events from the same pool.
                prefabPools.RemoveEventListener((uint)Launch.Event.BubbleEventConstant.BubbleEventConstantEnum.PREFAB_CREATE_COMPLETE, OnPoolCreateComplete);
            }
        }

        protected override void Actived()
        {
            if (null != prefabPools)
            {
                if (mEffect == null && prefabPools.Loaded)
                {
                    mEffect = prefabPools.PopItem();
                    if (mEffect != null)
                    {
                        if (gameObject != null)
                        {
                            UnityEngine.UI.Extends.EffectWatcher watcher = mEffect.GetComponent<UnityEngine.UI.Extends.EffectWatcher>();
                            if (watcher != null)
                            {
                                watcher.ResetEffect();
                                PlayBattleResultSound();
                            }
                            // Passing false keeps the instance's local position, rotation and
                            // scale instead of its world placement.
                            mEffect.transform.SetParent(gameObject.transform, false);
                        }
                    }
                }
            }
        }
        private void PlayBattleResultSound()
        {
            switch (fightResult)
            {
                case FightResultType.Draw:
                    API.Sound.PlayUIAudio("World_Battle_Draw");
                    break;
                case FightResultType.Failure:
                    API.Sound.PlayUIAudio("World_Battle_Lose");
                    break;
                case FightResultType.Win:
                    API.Sound.PlayUIAudio("World_Battle_Win");
                    break;
                // Any unlisted result plays the lose sound.
                default:
                    API.Sound.PlayUIAudio("World_Battle_Lose");
                    break;
            }
        }
        protected override void Disabled()
        {
            if (null != prefabPools)
            {
                // Nothing is pushed while the pool is still loading; mEffect is null then anyway,
                // because Actived pops only from a loaded pool.
                if (mEffect != null && prefabPools.Loaded)
                {
                    prefabPools.PushItem(mEffect);
                    mEffect = null;
                }
            }
        }
        public override void Destroy()
        {
            Disabled();
            if(gameObject != null)
            {
                UnityEngine.Object.Destroy(gameObject);
            }
            base.Destroy();
        }

        private Core.Pools.AutoPrefabPools prefabPools;
    }
}
