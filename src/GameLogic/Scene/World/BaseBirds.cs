/*
 * Moves a small flock of pooled bird sprites across the world map and retires it after a fixed
 * lifetime. The constructor sets up the container object and spawns the birds at once. Each Update
 * then shifts the container and switches the birds between Actived and Disabled. Actived pops
 * sprites from the BirdsPools and starts an animation controller for each; Disabled destroys the
 * controllers and returns the sprites. The actived flag makes repeated calls of either step do
 * nothing. Once the age measured from BornTime passes MaxTimeLine, Dead raises
 * WORLDMAP_EFFECT_DEAD so the owner can remove and destroy the flock.
 */
using Civilization.Core.Pools;
using Civilization.GameLogic.Define;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Utils.Character;
using Civilization.Launch.Utils.Character.Data;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.GameLogic.Scene.World
{
    public abstract class BaseBirds : StaticEffectBase
    {
        protected  PrefabPools prefabPools;
        protected GameObject mEffect;
        /// <summary>
        /// True while birds are held from the pool; guards Actived and Disabled so the calls Update
        /// makes every frame only act on a change of visibility.
        /// </summary>
        protected  bool actived = false;
        /// <summary>
        /// Lifetime compared against the time elapsed since BornTime; the manager passes the same
        /// realtimeSinceStartup clock, so both are in seconds.
        /// </summary>
        protected  float MaxTimeLine;
        protected  float BornTime;
        /// <summary>
        /// Radius CheckMutex uses to refuse another flock of the same kind placed too close to this
        /// one.
        /// </summary>
        protected  float MaxRange;
        /// <summary>
        /// prefabs holds the popped sprites and controllers holds their animation controllers; both
        /// are filled together in Actived and emptied together in Disabled.
        /// </summary>
        protected  List<GameObject> prefabs;
        protected  List<NoDirController> controllers;
        /// <summary>
        /// Amount added to the position on every Update call, as a fixed step that is not scaled by
        /// frame time.
        /// </summary>
        protected  abstract Vector2 Speed{get;}
        protected int BirdMax;
        /// <summary>
        /// Five local offsets that form the flock layout; Actived draws from a copy, so this list
        /// stays complete for later activations.
        /// </summary>
        protected List<Vector3> vector3s = new List<Vector3>();
        protected float Scale = 1f;
        protected BirdsPools birdsPools;
        /// <summary>
        /// True only during the constructor's first Actived, so only the first spawn asks the pool
        /// for the fade-in treatment; later re-activations pop birds without it.
        /// </summary>
        private bool newBird = true;
        public BaseBirds(string name,PrefabPools prefabPools,GameObject parent,float maxTimeLine,float maxRange,int birdMax, float scale, Vector3 LocScale, Vector3 LocQua,string SortLayer,string tagLayer,bool anyactive):base(name)
        {
            // Setup runs only with both a parent and a pool; otherwise the fields keep their
            // defaults and no birds are spawned.
            if (parent!=null&&prefabPools!=null)
            {
                this.MaxTimeLine = maxTimeLine;
                this.MaxRange = maxRange;
                this.Scale = scale;
                this.EffectSortLayer = SortLayer;
                this.TagLayer = tagLayer;
                this.AnyActive = anyactive;
                gameObject.transform.localScale = LocScale;
                gameObject.transform.localEulerAngles = LocQua;
                gameObject.transform.SetParent(parent.transform,false);
                // Birth time on the clock the manager passes to Update, so the subtraction in
                // Update gives the flock's age in seconds.
                this.BornTime = Time.realtimeSinceStartup;
                this.birdsPools = prefabPools as BirdsPools;
                this.vector3s = new List<Vector3>(5);
                this.vector3s.Add(new Vector3(0,0,0));
                this.vector3s.Add(new Vector3(0.32f, 0));
                this.vector3s.Add(new Vector3(-0.37f, 0.25f));
                this.vector3s.Add(new Vector3(-0.16f, -0.223f));
                this.vector3s.Add(new Vector3(-0.3f, -0.54f));
                this.BirdMax = birdMax;
                this.prefabs = new List<GameObject>(birdMax);
                this.controllers = new List<NoDirController>(birdMax);
                // Spawning happens inside the constructor, so the flock shows before its first
                // Update.
                this.Actived();
                this.newBird = false;
            }
        }
        protected override void Dead()
        {
            this.DispatchEvent(new EffectEvent(EffectEvent.WORLDMAP_EFFECT_DEAD, this));
        }
        public override Vector3 localPosition
        {
            get
            {
                if(gameObject!=null)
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
        public override void SetLocalPosition(UnityEngine.Vector3 localPosition)
        {
            if (gameObject!=null)
            {
                gameObject.transform.localPosition = localPosition;
            }
        }
        /// <summary>
        /// Pops one bird, places it at the given local offset with the flock scale, parents it
        /// under the container without keeping world position, and starts its animation controller,
        /// which is recorded so Disabled can destroy it.
        /// </summary>
        GameObject CreateBird(Vector3 pos)
        {
            // With newBird true, BirdsPools resets the sprite to transparent and replays its alpha
            // tween.
            GameObject game =this.birdsPools.PopItem(newBird,this.EffectSortLayer);
            game.transform.localPosition = pos;
            game.transform.localScale = Vector3.one * Scale;
            game.transform.SetParent(gameObject.transform,false);
            game.name = "Prefab";
            NonoDirData baseData = game.GetComponent<NonoDirData>();
            NoDirController controller = new NoDirController(baseData);
            controller.Init();
            controller.AutoPlay();
            controllers.Add(controller);
            API.Tools.SetLayer(game, TagLayer);
            return game;
        }
        protected override void Actived()
        {
            if (!actived)
            {
                int i;
                // Working copy of the offsets; removing each picked entry gives every bird a
                // different slot, e.g. BirdMax 3 takes three distinct slots out of the five.
                List<Vector3> vec =new List<Vector3>(this.vector3s);
                for(i = 0;i<BirdMax;i++)
                {
                    int index = UnityEngine.Random.Range(0, vec.Count);
                    Vector3 temp = vec[index];
                    vec.Remove(temp);
                    prefabs.Add(CreateBird(temp));
                }
                // After all birds exist, each controller is told to play Idle.
                if(controllers!=null&&controllers.Count>0)
                {
                    NoDirController current = null;
                    for(i=0;i<controllers.Count;i++)
                    {
                        current = controllers[i];
                        if(current!=null)
                        {
                            current.Play("Idle");
                        }
                    }
                }
                // The sorting layer is applied to every sprite here because BirdsPools sets it
                // only on the fade-in path.
                if(prefabs!=null&&prefabs.Count>0)
                {
                    GameObject go = null;
                    for(i = 0;i<prefabs.Count;i++)
                    {
                        go = prefabs[i];
                        if (go != null)
                        {
                            var spr = go.GetComponent<SpriteRenderer>();
                            if (spr != null)
                            {
                                spr.sortingLayerName = this.EffectSortLayer;
                            }
                        }
                    }
                }
                // The layer is applied to the container as well as to each bird in CreateBird.
                API.Tools.SetLayer(this.gameObject, TagLayer);
                actived = true;
            }
        }

        /// <summary>
        /// Acts only when active: destroys every controller before returning the sprites to the
        /// pool, then empties both lists so a later Actived starts fresh.
        /// </summary>
        protected override void Disabled()
        {
            if (actived)
            {
                actived = false;
                int i;
                for(i = 0;i<controllers.Count;i++)
                {
                    this.controllers[i].Destroy();
                }
                controllers.Clear();
                for (i = 0; i < prefabs.Count; i++)
                {
                    birdsPools.PushItem(prefabs[i]);
                }
                prefabs.Clear();
            }
        }
        /// <summary>
        /// True when pos lies within MaxRange of this flock's local position. For BlackBirds at
        /// (0,0) with range 4500, a candidate at (3000,3000) is about 4243 away and is refused.
        /// </summary>
        public override bool CheckMutex(Vector3 pos)
        {
            float distance = Vector3.Distance(this.localPosition,pos);
            return distance < MaxRange;
        }

        /// <summary>
        /// Returns the birds to the pool before the base teardown.
        /// </summary>
        public override void Destroy()
        {
            Disabled();
            vector3s.Clear();
            base.Destroy();
        }
        /// <summary>
        /// Called once per frame by the manager with the current time. Past the lifetime it only
        /// calls Dead and returns, skipping movement and visibility. Otherwise Translate moves the
        /// container along its own axes, which the manager rotates 45 degrees about z, and the
        /// birds are then shown or hidden by camera visibility.
        /// </summary>
        public override void Update(float time)
        {
            float currentTime = time - BornTime;
            if (currentTime > MaxTimeLine)
            {
                this.Dead();
                return;
            }
            if (gameObject != null)
            {
                this.gameObject.transform.Translate(new Vector3(Speed.x, Speed.y, 0));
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
    }
}
