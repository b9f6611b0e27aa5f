/*
 * Spawns and drives the ambient clouds and bird flocks on the world map. The constructor takes the
 * StaticEffects layer from the tile map, fetches four pools from the global pool and registers
 * OnUpdate with the frame updater. Each frame every live effect is updated with the realtime
 * clock. Every 70 and 300 frames it tries to place a cloud or a flock at a random point near the
 * camera centre, skipping spots too close to an effect of the same kind. Effects report expiry
 * through WORLDMAP_EFFECT_DEAD, and the handler removes and destroys them.
 */
using Civilization.Core.Pools;
using Civilization.Core.Timer;
using Civilization.GameLogic.Define;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
namespace Civilization.GameLogic.Scene.World
{
    public class StaticEffectManager : EventDispatcher
    {
        private TileMap tileMap;
        private GameObject effectRoot;
        /// <summary>
        /// Live effects; an entry is added when it is spawned and removed by the dead handler, or
        /// the whole list is emptied by Reset.
        /// </summary>
        private List<StaticEffectBase> curMapEffects;
        private CloudPools coludSinglePools;
        private CloudPools coludMulitPools;
        private BirdsPools whiteBirdPools;
        private BirdsPools blackBirdPools;
        /// <summary>
        /// Frame counter shared by both spawn timers; it starts at 0, so the first frame tries both
        /// a cloud and a flock.
        /// </summary>
        int UpdateCount =0;
        /// <summary>
        /// Frames between cloud attempts and, on the next line, between flock attempts.
        /// </summary>
        int RefreshColudCount = 70;
        int RefreshBirdCount = 300;
        public StaticEffectManager(TileMap tileMap)
        {
            curMapEffects = new List<StaticEffectBase>();
            this.effectRoot = tileMap.GetCustomLayer("StaticEffects", -1);
            this.tileMap = tileMap;
            this.InitPools();
        }
        /// <summary>
        /// The pools are looked up by name and cast with as, so a pool of another type comes back
        /// null. Registration for updates is the last step.
        /// </summary>
        void InitPools()
        {
            this.coludSinglePools = API.GlobalPool.PopPool("CloudSingle") as CloudPools;
            this.coludMulitPools = API.GlobalPool.PopPool("CloudMutli") as CloudPools;
            this.whiteBirdPools = API.GlobalPool.PopPool("WhiteBird") as BirdsPools;
            this.blackBirdPools = API.GlobalPool.PopPool("BlackBird") as BirdsPools;
			this.Start();
		}

        public void Start()
        {
            // The Has check keeps a second Start from registering the handler twice.
            if(!API.UpdateFrame.Has(this))
            {
                API.UpdateFrame.Add(this, OnUpdate);
            }
        }
        /// <summary>
        /// Destroys every live effect and empties the list, leaving the update registration in
        /// place.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < curMapEffects.Count; i++)
            {
                curMapEffects[i].Destroy();
            }
            curMapEffects.Clear();
        }

        public void Stop()
        {
            API.UpdateFrame.Remove(this);
        }
        public override void Destroy()
        {
            base.Destroy();
            for (int i = 0; i < curMapEffects.Count; i++)
            {
                curMapEffects[i].Destroy();
            }
        }
        /// <summary>
        /// Every effect receives the same timestamp, from the clock the effect constructors read
        /// BornTime from.
        /// </summary>
        private void OnUpdate(BubbleEventBase bEvent)
        {
            float time ;
            if(curMapEffects!=null)
            {
                time = Time.realtimeSinceStartup;
                for (int i=0;i<curMapEffects.Count;i++)
                {
                    curMapEffects[i].Update(time);
                }
            }
            RandomEffect();
        }
        /// <summary>
        /// The modulo tests pick the frames: frames 0, 70 and 140 try clouds, frames 0 and 300 try
        /// birds, and frame 2100 tries both.
        /// </summary>
        public void RandomEffect()
        {
            if (UpdateCount % RefreshColudCount == 0)
            {
                RandomColud();
            }
            if (UpdateCount % RefreshBirdCount == 0)
            {
                RandomBirds();
			}
            UpdateCount++;
        }
        /// <summary>
        /// About 79 draws in 99, where Random.Range(1,100) is below 80, land at an offset of -2000
        /// to 1000 on each axis from the camera centre; the rest spread over -3000 to 3000. Without
        /// a main camera or tile map the result is the origin.
        /// </summary>
        private Vector3 GetRandomCloudPosition()
        {
            if (API.Camera.MainCamera!=null&&tileMap!=null)
            {
                float offsetx=0f;
                float offsety=0f;
                if (UnityEngine.Random.Range(1, 100) < 80)
                {
                    offsetx = UnityEngine.Random.Range(-2000f, 1000f);
                    offsety = UnityEngine.Random.Range(-2000f, 1000f);
                }
                else
                {
                    offsetx = UnityEngine.Random.Range(-3000f, 3000f);
                    offsety = UnityEngine.Random.Range(-3000f, 3000f);
                }
                Vector3 vec = tileMap.camCenterUIPos;
                vec.x += offsetx;
                vec.y += offsety;
                return vec;
            }
            return Vector3.zero;
        }

        /// <summary>
        /// Uses only the narrower window of -2000 to 1000 per axis, so flocks start more often
        /// toward negative x and y of the camera centre.
        /// </summary>
        private Vector3 GetRandomPosition()
        {
            if (API.Camera.MainCamera != null && tileMap != null)
            {
                float offsetx = 0f;
                float offsety = 0f;
                offsetx = UnityEngine.Random.Range(-2000f, 1000f);
                offsety = UnityEngine.Random.Range(-2000f, 1000f);
                Vector3 vec = tileMap.camCenterUIPos;
                vec.x += offsetx;
                vec.y += offsety;
                return vec;
                
            }
            return Vector3.zero;
        }
        void RandomColud()
        {
            Vector3 pos = GetRandomCloudPosition();
            // Random.Range(1,3) returns 1 or 2, so single and multi clouds are equally likely.
            int index = UnityEngine.Random.Range(1, 3);
            if (index==1)
            {
                // Check<BaseCloud> compares against both cloud kinds, each with its own radius; a
                // SingleCloud at (0,0) with radius 2200 blocks a new cloud at (1500,1500), about
                // 2121 away.
                if(Check<BaseCloud>(pos))
                {
                    // The name uses the current list count. The container gets scale
                    // (360,720,360), a 45 degree z rotation, sorting layer Lower and tag layer UI.
                    // The constructor already shows the cloud, and its position is set right
                    // after.
                    var coluds = new SingleCloud(API.StringHelper.StringBuilder("SingleCloud", curMapEffects.Count), coludSinglePools, effectRoot, new Vector3(360, 720, 360), new Vector3(0, 0, 45), "Lower", "UI",false);
                    coluds.AddEventListener(EffectEvent.WORLDMAP_EFFECT_DEAD, OnColudDeadHandler);
                    curMapEffects.Add(coluds);
                    coluds.SetLocalPosition(pos);
                }
            }
            else if(index ==2)
            {
                if (Check<BaseCloud>(pos))
                {
                    var coluds = new MultiCloud(API.StringHelper.StringBuilder("MultiCloud", curMapEffects.Count), coludMulitPools, effectRoot, new Vector3(360, 720, 360), new Vector3(0, 0, 45), "Lower", "UI",false);
                    coluds.AddEventListener(EffectEvent.WORLDMAP_EFFECT_DEAD, OnColudDeadHandler);
                    curMapEffects.Add(coluds);
                    coluds.SetLocalPosition(pos);
                }
            }
        }

        void RandomBirds()
        {
            Vector3 pos = GetRandomPosition();
            // Skips the origin that GetRandomPosition returns when the camera or tile map is
            // missing, along with any real point within 5 units of it.
            if (Vector3.Distance(pos,Vector3.zero)>5)
            {
                // Random.Range(0,3) gives 0, 1 or 2, and 0 spawns nothing, so each attempt has a
                // one in three chance for white birds and the same for black birds.
                int index = UnityEngine.Random.Range(0,3);
                if (index == 1)
                {
                    // Flocks are spaced only against their own kind, so a white flock can start
                    // next to a black one.
                    if (Check<WhiteBirds>(pos))
                    {
                        var coluds = new WhiteBirds(API.StringHelper.StringBuilder("WhiteBird", curMapEffects.Count), whiteBirdPools, effectRoot, new Vector3(360, 720, 360), new Vector3(0, 0, 45), "Low", "UI",false);
                        coluds.AddEventListener(EffectEvent.WORLDMAP_EFFECT_DEAD, OnColudDeadHandler);
                        curMapEffects.Add(coluds);
                        coluds.SetLocalPosition(pos);
                    }
                }
                else if (index ==2)
                {
                    if (Check<BlackBirds>(pos))
                    {
                        var coluds = new BlackBirds(API.StringHelper.StringBuilder("BlackBirds", curMapEffects.Count), blackBirdPools, effectRoot, new Vector3(360, 720, 360), new Vector3(0, 0, 45), "Low", "UI",false);
                        coluds.AddEventListener(EffectEvent.WORLDMAP_EFFECT_DEAD, OnColudDeadHandler);
                        curMapEffects.Add(coluds);
                        coluds.SetLocalPosition(pos);
                    }
                }
            }
        }
        /// <summary>
        /// Handles expiry for every effect kind: removes the sender from the list and destroys it,
        /// which for flocks first returns their birds to the pool.
        /// </summary>
        private void OnColudDeadHandler(BubbleEventBase bEvent)
        {
            EffectEvent eEvent = bEvent as EffectEvent;
            if(eEvent!=null&&eEvent.coluds!=null)
            {
                var coluds = eEvent.coluds as StaticEffectBase;
                if (coluds!=null)
                {
                    if (curMapEffects.Contains(coluds))
                    {
                        curMapEffects.Remove(coluds);
                    }
                    coluds.Destroy();
                }
            }
        }

        /// <summary>
        /// True only when no live effect of type T, or of a subclass, claims pos through its
        /// CheckMutex; the loop keeps going after a hit, but the answer stays false.
        /// </summary>
        public bool Check<T>(Vector3 pos) where T : StaticEffectBase
        {
            bool flag = true;
            for(int i = 0;i<curMapEffects.Count;i++)
            {
                if((curMapEffects[i] is T)&&curMapEffects[i].CheckMutex(pos))
                {
                    flag = false;
                }
            }
            return flag;
        }
    }
}
