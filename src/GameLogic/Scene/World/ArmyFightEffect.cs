/*
 * Shows one pooled fight effect under its own GameObject: the item is popped as soon as the pool
 * is loaded and handed back to the pool by Disabled. Destroy also hands it back before destroying
 * the GameObject.
 */
using UnityEngine;
using Civilization.Core.Pools;
using Civilization.Launch.Event;
using Civilization.Launch.Define;

namespace Civilization.GameLogic.Scene.World
{
    /// <summary>
    /// 军队战斗效果
    /// </summary>
    public class ArmyFightEffect : SingleEffect
    {
        private ArmyFightPool fightPool;
        private GameObject mEffect;

        public ArmyFightEffect(string id) : base(id, -1)
        {
            fightPool = Core.Helpers.Helper.Pool.Create<ArmyFightPool>("ArmyFightPool");
            // If the pool is already loaded the item is popped during construction.
            if (fightPool.Loaded)
            {
                Actived();
            }
            else
            {
                fightPool.AddEventListener(AutoPrefabEvent.POOL_CREATE_COMPLETE, OnPoolCreateComplete);
            }
        }

        /// <summary>
        /// Any AutoPrefabEvent from the one pool triggers activation, after which the listener is
        /// removed so it runs once.
        /// </summary>
        void OnPoolCreateComplete(BubbleEventBase bEvent)
        {
            AutoPrefabEvent e = bEvent as AutoPrefabEvent;
            if (e != null)
            {
                Actived();
                fightPool.RemoveEventListener(AutoPrefabEvent.POOL_CREATE_COMPLETE, OnPoolCreateComplete);
            }
        }

        protected override void Actived()
        {
            // Pops only while no item is held, so repeated activation keeps a single instance.
            if (fightPool != null && this.mEffect == null && fightPool.Loaded)
            {
                this.mEffect = fightPool.PopItem();
                if (this.mEffect != null && gameObject != null)
                {
                    mEffect.transform.localScale = Vector3.one;
                    mEffect.transform.SetParent(gameObject.transform, false);
                }
            }
        }

        protected override void Disabled()
        {
            if (fightPool != null && this.mEffect != null && fightPool.Loaded)
            {
                // Clearing the field lets a later Actived pop a fresh item.
                fightPool.PushItem(this.mEffect);
                this.mEffect = null;
            }
        }

        public override void Destroy()
        {
            Disabled();
            if (gameObject != null)
            {
                GameObject.Destroy(gameObject);
            }
            base.Destroy();
        }
    }
}
