/*
 * Puts the avoid-war prefab on a building, taken from a shared BuildAvoidWarPool. The constructor
 * activates at once if the pool is loaded. Otherwise it waits for the pool's
 * PREFAB_CREATE_COMPLETE event and then stops listening. Actived pops one instance and parents it
 * to the host at unit scale, and Disabled returns it.
 */
using Civilization.Core.Helpers;

namespace Civilization.GameLogic.Scene.World
{
    public class BuildAvoidWarEffect : DynamicEffect
    {
        public BuildAvoidWarEffect(string id, int time = -1) : base(id, time)
        {
            mAvoidWarPool = Helper.Pool.Create<BuildAvoidWarPool>("BuildAvoidWarPool");
            if(mAvoidWarPool.Loaded)
            {
                Actived();
            }
            else
            {
                mAvoidWarPool.AddEventListener((uint)Launch.Event.BubbleEventConstant.BubbleEventConstantEnum.PREFAB_CREATE_COMPLETE, OnPoolCreateComplete);
            }
        }

        private void OnPoolCreateComplete(Launch.Event.BubbleEventBase bEvent)
        {
            var cEvent = bEvent as Core.Pools.AutoPrefabEvent;
            if(cEvent != null)
            {
                Actived();
                mAvoidWarPool.RemoveEventListener((uint)Launch.Event.BubbleEventConstant.BubbleEventConstantEnum.PREFAB_CREATE_COMPLETE, OnPoolCreateComplete);
            }
        }

        protected override void Actived()
        {
            // Checking that mEffect is null keeps a second activation from popping another
            // instance.
            if (null != mAvoidWarPool && mEffect == null && mAvoidWarPool.Loaded)
            {
                mEffect = mAvoidWarPool.PopItem();
                if (mEffect != null && gameObject != null)
                {
                    mEffect.transform.localScale = UnityEngine.Vector3.one;
                    // The scale is set before parenting, and with worldPositionStays false it
                    // stays one under the host.
                    mEffect.transform.SetParent(gameObject.transform, false);
                }
            }
        }

        protected override void Disabled()
        {
            if (null != mAvoidWarPool && mEffect != null && mAvoidWarPool.Loaded)
            {
                mAvoidWarPool.PushItem(mEffect);
                mEffect = null;
            }
        }

        public override void Destroy()
        {
            // The instance goes back to the pool before its host object is destroyed.
            Disabled();
            if (gameObject != null)
            {
                UnityEngine.Object.Destroy(gameObject);
            }
            base.Destroy();
        }

        UnityEngine.GameObject mEffect = null;
        BuildAvoidWarPool mAvoidWarPool;
    }
}
