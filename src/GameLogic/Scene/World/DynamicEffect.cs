/*
 * Timed world-map effects and their manager. DynamicEffectManager parents each added effect under
 * the tile map's DynamicEffects layer and, while started, updates every effect once a frame with
 * the current realtimeSinceStartup. It destroys and drops any effect that dispatches
 * WORLDMAP_EFFECT_DEAD. DynamicEffect records when it was born and how long it may live, raises
 * that event once its lifetime has passed, and otherwise calls Actived or Disabled only when its
 * visibility changes. DynamicEffectBase gives every effect an id and its own GameObject named
 * after it.
 */
using System.Collections.Generic;
using UnityEngine;
using Civilization.Launch.Event;
using Civilization.Launch;
using Civilization.Launch.Define;
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.Scene.World
{
    public class DynamicEffect : DynamicEffectBase
    {
        /// <summary>
        /// Lifetime in seconds measured from BornTime; -1 means the effect never expires.
        /// </summary>
        protected float MaxTimeLine;
        protected float BornTime;
        /// <summary>
        /// Whether the effect was visible at the last update.
        /// </summary>
        private bool _isShow;

        public DynamicEffect(string id, float timeline) : base(id)
        {
            ResetTime(timeline);
        }

        /// <summary>
        /// Restarts the clock from now and keeps the lifetime.
        /// </summary>
        public void ResetTime()
        {
            BornTime = Time.realtimeSinceStartup;
        }

        public void ResetTime(float maxTimeLine)
        {
            MaxTimeLine = maxTimeLine;
            ResetTime();
        }

        /// <summary>
        /// The full configured lifetime, not the time remaining.
        /// </summary>
        public float GetLifeSec()
        {
            return MaxTimeLine;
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

        public override void Update(float time)
        {
            // Born at 10 with a lifetime of 5, the effect is still alive at time 15 and dies at
            // 15.1, since only ss > 5 expires it.
            float ss = time - BornTime;
            if (MaxTimeLine != -1f && ss > MaxTimeLine)
            {
                Dead();
                // Returning skips the visibility check for an expired effect.
                return;
            }

            // _isShow starts false, so the first visible update activates the effect; after that
            // only changes between visible and hidden call Actived or Disabled.
            if (CheckVisible())
            {
                if (!_isShow)
                {
                    _isShow = true;
                    Actived();
                }
            }
            else
            {
                if (_isShow)
                {
                    Disabled();
                    _isShow = false;
                }
            }
        }

        protected override void Actived()
        {
        }

        protected override void Disabled()
        {
        }

        protected override void Dead()
        {
            // The event carries this effect, which lets the manager's handler find, remove and
            // destroy it.
            DispatchEvent(new EffectEvent(EffectEvent.WORLDMAP_EFFECT_DEAD, this));
        }
    }

    public abstract class DynamicEffectBase : EffectBase
    {
        public string effectId { get; protected set; }
        public DynamicEffectBase(string id)
        {
            // GetIdRule returns the id unchanged, so EqualsId is plain string equality.
            effectId = GetIdRule(id);
            gameObject = new GameObject(effectId);
        }

        public override void SetLocalPosition(Vector3 localPosition)
        {
            if (gameObject != null)
            {
                gameObject.transform.localPosition = localPosition;
            }
        }

        public bool EqualsId(string otherId)
        {
            return effectId == GetIdRule(otherId);
        }

        private string GetIdRule(string effectId)
        {
            return effectId;
        }
    }

    public class DynamicEffectManager : EventDispatcher
    {
        private TileMap mTileMapPointer;
        private List<DynamicEffectBase> curMapEffects;
        private GameObject effectRoot;

        public DynamicEffectManager(TileMap mTileMapPointer)
        {
            // With a null tile map every field stays null; OnUpdate guards the list against that.
            if (mTileMapPointer != null)
            {
                this.mTileMapPointer = mTileMapPointer;
                this.curMapEffects = new List<DynamicEffectBase>();
                effectRoot = mTileMapPointer.GetCustomLayer("DynamicEffects");
            }
        }

        public void Start()
        {
            // Has keeps a second Start from registering the update twice.
            if (!API.UpdateFrame.Has(this))
                API.UpdateFrame.Add(this, OnUpdate);
            for (int i = 0; i < curMapEffects.Count; i++)
            {
                curMapEffects[i].Start();
            }
        }

        void OnUpdate(BubbleEventBase bEvent)
        {
            if (curMapEffects != null)
            {
                // One timestamp per frame is shared by every effect.
                float time = Time.realtimeSinceStartup;
                for (int i = 0; i < curMapEffects.Count; i++)
                {
                    curMapEffects[i].Update(time);
                }
            }
        }

        public void Stop()
        {
            API.UpdateFrame.Remove(this);
            for (int i = 0; i < curMapEffects.Count; i++)
            {
                curMapEffects[i].Stop();
            }
        }

        /// <summary>
        /// Destroys every effect and empties the list, leaving the manager usable for new ones.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < curMapEffects.Count; i++)
            {
                curMapEffects[i].Destroy();
            }
            curMapEffects.Clear();
        }

        public override void Destroy()
        {
            base.Destroy();
            for (int i = 0; i < curMapEffects.Count; i++)
            {
                curMapEffects[i].Destroy();
            }
        }

        public void AddEffect(DynamicEffectBase dynamicEffect)
        {
            // Adding the same effect twice does nothing; without a root layer SetParent is not
            // called.
            if (!curMapEffects.Contains(dynamicEffect))
            {
                if (effectRoot != null)
                {
                    dynamicEffect.SetParent(effectRoot);
                }
                // This listener is what lets an expired effect remove itself from the list.
                dynamicEffect.AddEventListener(EffectEvent.WORLDMAP_EFFECT_DEAD, OnEffectDeadHandler);
                curMapEffects.Add(dynamicEffect);
            }
        }

        public void RemoveEffect<T>(string effectId) where T : DynamicEffectBase
        {
            for (int i = 0; i < curMapEffects.Count; i++)
            {
                // Matches on both type and id; the return after RemoveAt ends the loop at the
                // first match.
                if (curMapEffects[i] is T && curMapEffects[i].EqualsId(effectId))
                {
                    // The listener is removed before the effect is destroyed and dropped from the
                    // list.
                    curMapEffects[i].RemoveEventListener(EffectEvent.WORLDMAP_EFFECT_DEAD, OnEffectDeadHandler);
                    curMapEffects[i].Destroy();
                    curMapEffects.RemoveAt(i);
                    return;
                }
            }
        }

        public void RemoveEffect(DynamicEffectBase dynamicEffect)
        {
            if (curMapEffects.Contains(dynamicEffect))
            {
                dynamicEffect.RemoveEventListener(EffectEvent.WORLDMAP_EFFECT_DEAD, OnEffectDeadHandler);
                curMapEffects.Remove(dynamicEffect);
                dynamicEffect.Destroy();
            }
        }

        /// <summary>
        /// Returns the first effect of type T with that id, or null.
        /// </summary>
        public T GetEffect<T>(string effectId) where T : DynamicEffectBase
        {
            for (int i = 0; i < curMapEffects.Count; i++)
            {
                if (curMapEffects[i] is T && curMapEffects[i].EqualsId(effectId))
                {
                    return curMapEffects[i] as T;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a new list each call, so callers can change it without affecting the manager.
        /// </summary>
        public List<T> GetEffects<T>() where T : DynamicEffectBase
        {
            List<T> effects = new List<T>();
            for (int i = 0; i < curMapEffects.Count; i++)
            {
                if (curMapEffects[i] is T)
                {
                    effects.Add(curMapEffects[i] as T);
                }
            }
            return effects;
        }

        void OnEffectDeadHandler(BubbleEventBase bEvent)
        {
            EffectEvent e = bEvent as EffectEvent;
            if (e != null && e.coluds != null)
            {
                // coluds carries the effect that died; it is destroyed even when it is no longer
                // listed.
                DynamicEffectBase args = e.coluds as DynamicEffectBase;
                if (args != null)
                {
                    if (curMapEffects.Contains(args))
                    {
                        curMapEffects.Remove(args);
                    }
                    args.Destroy();
                }
            }
        }
    }
}
