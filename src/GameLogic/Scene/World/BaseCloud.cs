/*
 * Handles one pooled cloud sprite that drifts along its container's local x axis and expires after
 * a set lifetime. The constructor configures and parents the container and shows the cloud right
 * away. Update moves the cloud and calls Dead once it is too old. It also takes the sprite from
 * the CloudPools or returns it as the container enters or leaves the camera's extended view. The
 * inherited yz flag records whether a sprite is held, and subclasses choose the lifetime, spacing
 * radius and size.
 */
using Civilization.Core.Pools;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Utils;
using UnityEngine;

namespace Civilization.GameLogic.Scene.World
{
    public abstract class BaseCloud : StaticEffectBase
    {
        protected GameObject mEffect;
        protected float MaxTimeLine;
        protected float BornTime;
        protected float MaxRange;
        protected CloudPools mulitPools;
        /// <summary>
        /// Step along the container's local x axis on each Update; the constructor replaces this
        /// default with the value passed in.
        /// </summary>
        protected float Speed = 0.002f;
        /// <summary>
        /// True only for the constructor's Actived, so only the first pop gets the pool's fade-in
        /// handling.
        /// </summary>
        protected bool newBird = true;
        public BaseCloud(string name, GameObject parent,CloudPools prefabPools,float maxTimeLine,float maxRange,float speed,Vector3 locScale, Vector3 locQua,string sortLayer,string tagLayer,bool anyactive) :base(name)
        {
            if(parent!=null&&prefabPools!=null)
            {
                this.MaxTimeLine = maxTimeLine;
                this.MaxRange = maxRange;
                this.Speed = speed;
                this.EffectSortLayer = sortLayer;
                this.TagLayer = tagLayer;
                this.AnyActive = anyactive;
                gameObject.transform.localScale = locScale;
                gameObject.transform.localEulerAngles = locQua;
                gameObject.transform.SetParent(parent.transform, false);
                this.BornTime = Time.realtimeSinceStartup;
                this.mulitPools = prefabPools;
                this.Actived();
                this.newBird = false;
            }
        }
        /// <summary>
        /// Read once per Actived; subclasses return random values, so a cloud can change size each
        /// time it comes back into view.
        /// </summary>
        protected virtual float Scale
        {
            get { return 1; }
        }
        public override Vector3 localPosition
        {
            get
            {
                if (gameObject != null)
                {
                    return gameObject.transform.localPosition;
                }
                return Vector3.zero;
            }
        }
        public override Vector3 position
        {
            get
            {
                if (gameObject != null)
                {
                    return gameObject.transform.position;
                }
                return Vector3.zero;
            }
        }

        protected override void Dead()
        {
            this.DispatchEvent(new EffectEvent(EffectEvent.WORLDMAP_EFFECT_DEAD, this));
        }
        public override void SetLocalPosition(UnityEngine.Vector3 localPosition)
        {
            if (gameObject!=null)
            {
                gameObject.transform.localPosition = localPosition;
            }
        }
        public override bool CheckMutex(Vector3 pos)
        {
            float distance =Vector3.Distance(this.localPosition,pos);
            return distance < MaxRange;
        }

        public override void Destroy()
        {
            if(gameObject!=null)
            {
                GameObject.Destroy(gameObject);
            }
            base.Destroy();
        }
        /// <summary>
        /// Same lifetime, movement and visibility cycle as the bird flocks, but the step is only
        /// along local x.
        /// </summary>
        public override void Update(float time)
        {
            float currentTime = time - BornTime;
            if (currentTime>MaxTimeLine)
            {
                this.Dead();
                return;
            }
            if(gameObject!=null)
            {
                this.gameObject.transform.Translate(new Vector3(Speed, 0, 0));
            }
            if (CheckVisible())
            {
                Actived();
            }
            else
            {
                Disabled();
            }
        }

        /// <summary>
        /// yz serves as the active flag here. The sprite is reparented keeping world position, but
        /// its local position is then zeroed so it sits at the container's origin; a null pop still
        /// marks the cloud active.
        /// </summary>
        protected override void Actived()
        {
            if (!yz)
            {
                yz = true;
                mEffect = mulitPools.PopItem(newBird, EffectSortLayer);
                if (mEffect!=null)
                {
                    mEffect.transform.SetParent(this.gameObject.transform,true);
                    mEffect.transform.localScale = Vector3.one * Scale;
                    mEffect.transform.localPosition = Vector3.zero;
                    mEffect.name = "Prefab";
                    SpriteRenderer render = mEffect.GetComponent<SpriteRenderer>();
                    if (render!=null)
                    {
                        render.sortingLayerName = EffectSortLayer;
                    }
                    // Playback is started only when the component reports it is not already
                    // playing.
                    SpriteAnimation spriteAnimation = mEffect.GetComponent<SpriteAnimation>();
                    if(spriteAnimation!=null&&spriteAnimation.isPlaying!=true)
                    {
                        spriteAnimation.Play();
                    }
                }
                API.Tools.SetLayer(this.gameObject, TagLayer);
            }
        }

        /// <summary>
        /// Returns the held sprite to the pool and clears the reference; with yz false, the next
        /// visible Update pops a new one.
        /// </summary>
        protected override void Disabled()
        {
            if (yz)
            {
                yz = false;
                mulitPools.PushItem(mEffect);
                mEffect = null;
            }
        }
    }
}
