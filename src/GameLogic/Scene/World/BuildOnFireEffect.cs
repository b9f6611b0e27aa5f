/*
 * Puts a burning effect on a building at a scale given by the caller, taken from a shared
 * BuildOnFirePool. If the pool is ready, the constructor activates at once. Otherwise it activates
 * on the pool's first PREFAB_CREATE_COMPLETE event and then stops listening. Actived pops one
 * instance and Disabled pushes it back. Destroy returns the instance before destroying the host
 * object.
 */
using Civilization.Core.Helpers;

namespace Civilization.GameLogic.Scene.World
{
    public class BuildOnFireEffect : DynamicEffect
    {
        BuildOnFirePool mBuildOnFirePool;
        UnityEngine.GameObject mEffect;
        /// <summary>
        /// The scale is applied to each popped instance and kept for the life of the effect, so
        /// every reactivation reuses it.
        /// </summary>
        UnityEngine.Vector3 mScaleVector;

        public BuildOnFireEffect(string id, UnityEngine.Vector3 scale) : base(id, -1)
        {
            mScaleVector = scale;
            mBuildOnFirePool = Helper.Pool.Create<BuildOnFirePool>("BuildOnFirePool");
            if (mBuildOnFirePool.Loaded)
            {
                Actived();
            }
            else
            {
                mBuildOnFirePool.AddEventListener((uint)Launch.Event.BubbleEventConstant.BubbleEventConstantEnum.PREFAB_CREATE_COMPLETE, OnPoolCreateComplete);
            }
        }

        private void OnPoolCreateComplete(Launch.Event.BubbleEventBase bEvent)
        {
            var cEvent = bEvent as Core.Pools.AutoPrefabEvent;
            if (cEvent != null)
            {
                Actived();
                mBuildOnFirePool.RemoveEventListener((uint)Launch.Event.BubbleEventConstant.BubbleEventConstantEnum.PREFAB_CREATE_COMPLETE, OnPoolCreateComplete);
            }
        }

        protected override void Actived()
        {
            if (null != mBuildOnFirePool && mEffect == null && mBuildOnFirePool.Loaded)
            {
                mEffect = mBuildOnFirePool.PopItem();
                if (mEffect != null && gameObject != null)
                {
                    // The scale is set before parenting without keeping world position, so this
                    // value becomes the local scale under the host.
                    mEffect.transform.localScale = mScaleVector;
                    mEffect.transform.SetParent(gameObject.transform, false);
                }
            }
        }

        protected override void Disabled()
        {
            if (null != mBuildOnFirePool && mEffect != null && mBuildOnFirePool.Loaded)
            {
                mBuildOnFirePool.PushItem(mEffect);
                mEffect = null;
            }
        }

        public override void Destroy()
        {
            Disabled();
            if (gameObject != null)
            {
                UnityEngine.Object.Destroy(gameObject);
            }
            base.Destroy();
        }
    }
}
