/*
 * Defines the shared contract of world-map effects: position access, the Actived, Disabled and
 * Dead steps driven by Update, and a visibility test against the scene camera. Start and Stop only
 * forward to Actived and Disabled. The camera is captured once, in the constructor.
 */
using Civilization.Core.Pools;
using Civilization.GameLogic.Define;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using UnityEngine;
namespace Civilization.GameLogic.Scene.World
{
    public abstract class EffectBase: EventDispatcher
	{
		protected UnityEngine.Camera camera;
		protected GameObject gameObject;
		protected bool AnyActive = false;
        protected string EffectSortLayer = "Default";
        protected string TagLayer = "Default";
        /// <summary>
        /// Active flag used by BaseCloud; Destroy clears it.
        /// </summary>
        protected bool yz=false;

        public abstract Vector3 localPosition { get; }
        public abstract Vector3 position { get; }
        public abstract void SetLocalPosition(Vector3 localPosition);

        public EffectBase()
		{
            this.camera = API.Camera.CurSceneCamera;
        }
        public abstract void Update(float time);
        protected abstract void Actived();
        protected abstract void Disabled();
        protected abstract void Dead();
        /// <summary>
        /// Treats anything within half a viewport beyond each screen edge as visible, so effects
        /// appear shortly before they scroll on screen. For example, viewport (1.3, 0.5) counts as
        /// visible and (1.6, 0.5) does not. AnyActive skips the test, and a missing camera or
        /// object always gives false.
        /// </summary>
        protected bool CheckVisible()
        {
            if(camera!=null&&gameObject!=null)
            {
                if(AnyActive)
                {
                    return true;
                }
                Vector3 viewportPos = this.camera.WorldToViewportPoint(position);
                bool isVisible = (viewportPos.x > -0.5f) && (viewportPos.x < 1.5f) && (viewportPos.y > -0.5f) && (viewportPos.y < 1.5f);
                return isVisible;
            }
            return false;
        }
        public void SetParent(GameObject parent)
        {
            if (gameObject!=null&&parent!=null)
            {
                gameObject.transform.SetParent(parent.transform, false);
            }
        }
        public virtual void Stop()
        {
            Disabled();
        }
        public virtual void Start()
        {
            Actived();
        }
        public override void Destroy()
        {
            this.yz = false;
            base.Destroy();
        }
    }
}
