/*
 * Spawns drifting cloud and bird effects over the inner city on a repeating timer and advances
 * them every frame. Init builds a shared root object and effect list, then takes four pools from
 * the global pool. Start then registers OnUpdate with the frame updater and a repeat timer that
 * calls RandomEffect. Each tick tries one cloud and maybe one bird at a random spot, skipping any
 * spot that a live effect of the same kind rejects through CheckMutex. Effects report their end
 * through WORLDMAP_EFFECT_DEAD, which removes them from the list and destroys them; Stop
 * unregisters both the update and the timer.
 */
using System.Collections.Generic;
using UnityEngine;
using API = Civilization.GameLogic.API;
using Civilization.Core.Helpers;
using Civilization.Launch.Event;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.Core.Pools;
using Civilization.Launch.Define;
using Civilization.GameLogic.LoadUtils;
using Civilization.GameLogic.Scene.World;

public class InnerCitySceneEffectHelper: EventDispatcher
{
    /// <summary>
    /// Parent passed to every spawned effect; Init creates it once and keeps it on later calls.
    /// </summary>
    private GameObject mEffectRoot;
    private const string INNERCITY_TIME_KEY = "InnerCity_Effect_Time_Key";
    /// <summary>
    /// Repeat interval handed to the timer under INNERCITY_TIME_KEY, so one spawn attempt runs per
    /// interval.
    /// </summary>
    private const int EFFECT_CREATE_TIME = 5;
    /// <summary>
    /// Live effects: ticked in OnUpdate, searched by Check, shrunk by OnColudDeadHandler and
    /// emptied by Destroy.
    /// </summary>
    private List<StaticEffectBase> curMapEffects;

    private CloudPools coludSinglePools;
    private CloudPools coludMulitPools;
    private BirdsPools whiteBirdPools;
    private BirdsPools blackBirdPools;
    public bool bInit { get; private set; }
    public InnerCitySceneEffectHelper()
    {
        
    }
    
    /// <summary>
    /// Init can run more than once: the root and list are kept if present, and Start guards its own
    /// registrations, but the pools are taken from the global pool again on each call.
    /// </summary>
    public void Init()
    {
        if (mEffectRoot == null)
        {
            mEffectRoot = new GameObject("Effect");
            mEffectRoot.transform.position = Vector3.zero;
            mEffectRoot.transform.rotation = Quaternion.identity;
            mEffectRoot.transform.localScale = Vector3.one;
        }
        if (curMapEffects == null)
        {
            curMapEffects = new List<StaticEffectBase>();
        }
        // The pools must be set before Start, because every spawn pulls its objects from them.
        InitPools();
        Start();
        bInit = true;
    }
    private void InitPools()
    {
        // Pools are looked up by name; a pool of another type comes back as null through the as
        // cast.
        coludSinglePools = (API.GlobalPool.PopPool("CloudSingle") as CloudPools);
        coludMulitPools = (API.GlobalPool.PopPool("CloudMutli") as CloudPools);
        whiteBirdPools = (API.GlobalPool.PopPool("WhiteBird") as BirdsPools);
        blackBirdPools = (API.GlobalPool.PopPool("BlackBird") as BirdsPools);
    }

    public void Start()
    {
        // The Has and IsHaveTimer checks stop a second Start from registering the update or the
        // timer twice.
        if (!API.UpdateFrame.Has(this))
        {
            API.UpdateFrame.Add(this, OnUpdate);
        }
        if (!Helper.Timer.IsHaveTimer(INNERCITY_TIME_KEY))
        {
            Helper.Timer.CreateRepeatTimer(INNERCITY_TIME_KEY, EFFECT_CREATE_TIME, OnWorldMapEffectHandler, null);
        }
          

    }

    public void Stop()
    {
        API.UpdateFrame.Remove(this);
        if (Helper.Timer.IsHaveTimer(INNERCITY_TIME_KEY))
        {
            Helper.Timer.DestroyTimer(INNERCITY_TIME_KEY);
        }
    }

    private void OnWorldMapEffectHandler(VarStore varStore)
    {
        RandomEffect();
    }

    /// <summary>
    /// Destroys every live effect and empties the list; the update hook and the timer are left to
    /// Stop.
    /// </summary>
    public override void Destroy()
    {
        base.Destroy();
        if (curMapEffects != null)
        {
            for (int i = 0; i < curMapEffects.Count; i++)
            {
                curMapEffects[i].Destroy();
            }
            curMapEffects.Clear();
        }
    }

    private void OnUpdate(BubbleEventBase bEvent)
    {

        if (curMapEffects != null)
        {
            // One timestamp is read per frame, so all effects advance against the same time.
            float times = Time.realtimeSinceStartup;
            for (int i = 0; i < curMapEffects.Count; i++)
            {
                curMapEffects[i].Update(times);
            }
        }
    }

    public void RandomEffect()
    {
        RandomColud();
        RandomBirds();
    }

    /// <summary>
    /// Returns a point around the origin with x in -20.48..20.48, y in -10.24..10.24 and z at 0.
    /// Without a main camera it returns the origin.
    /// </summary>
    private Vector3 GetRandomPosition()
    {
        if (Civilization.GameLogic.API.Camera.MainCamera != null)
        {
            float randomX = UnityEngine.Random.Range(-20.48f, 20.48f);
            float randomY = UnityEngine.Random.Range(-10.24f, 10.24f);
            Vector3 pos = Vector3.zero;
            pos.x += randomX;
            pos.y += randomY;
            return pos;
        }
        return Vector3.zero;
    }

    private void RandomColud()
    {
        Vector3 pos = GetRandomPosition();
        // Integer Range excludes its upper bound, so this is 1 or 2: each tick attempts either a
        // single-cloud or a multi-cloud effect.
        int radom = UnityEngine.Random.Range(1, 3);

        if (radom == 1)
        {
            // The spot is tested against every live effect of type BaseCloud.
            if (Check<BaseCloud>(pos))
            {
                // The listener is attached before the effect joins the list, so its end event
                // reaches OnColudDeadHandler, which removes it. The name is built from a prefix
                // and the current effect count.
                SingleCloudInner data = new SingleCloudInner(API.StringHelper.StringBuilder("SingleCloud", curMapEffects.Count), coludSinglePools, mEffectRoot, Vector3.one, Vector3.zero, "Highest", "MainCity", true);
                data.AddEventListener(EffectEvent.WORLDMAP_EFFECT_DEAD, OnColudDeadHandler);

                curMapEffects.Add(data);
                data.SetLocalPosition(pos);
            }
        }
        else if (radom == 2)
        {
            if (Check<BaseCloud>(pos))
            {
                // Same path as the single cloud, but drawing from the multi-cloud pool.
                SingleCloudInner data = new SingleCloudInner(API.StringHelper.StringBuilder("MultiCloud", curMapEffects.Count), coludMulitPools, mEffectRoot, Vector3.one, Vector3.zero, "Highest", "MainCity", true);
                data.AddEventListener(EffectEvent.WORLDMAP_EFFECT_DEAD, OnColudDeadHandler);

                curMapEffects.Add(data);
                data.SetLocalPosition(pos);
            }
        }
    }

    private void RandomBirds()
    {
        Vector3 pos = GetRandomPosition();
        // Birds spawn only more than 5 units from the origin; for example (3,4,0) is exactly 5
        // away and is skipped. With no main camera the position is the origin, so no bird spawns.
        if (Vector3.Distance(pos, Vector3.zero) > 5)
        {
            // Range(0,3) gives 0, 1 or 2: 0 spawns nothing, 1 a white flock and 2 a black flock,
            // so about two ticks in three add birds.
            int radom = UnityEngine.Random.Range(0, 3);
            if (radom == 1)
            {
                if (Check<WhiteBirds>(pos))
                {
                    WhiteBirds data = new WhiteBirds(API.StringHelper.StringBuilder("WhiteBird", curMapEffects.Count), whiteBirdPools, mEffectRoot, Vector3.one, Vector3.zero, "Highest", "MainCity", true);
                    // Bird effects share the cloud end handler, which accepts any
                    // StaticEffectBase.
                    data.AddEventListener(EffectEvent.WORLDMAP_EFFECT_DEAD, OnColudDeadHandler);

                    curMapEffects.Add(data);
                    data.SetLocalPosition(pos);
                }
            }
            else if (radom == 2)
            {if (Check<BlackBirds>(pos))
                {
                    BlackBirds data = new BlackBirds(API.StringHelper.StringBuilder("BlackBirds", curMapEffects.Count), blackBirdPools, mEffectRoot, Vector3.one, Vector3.zero, "Highest", "MainCity", true);
                    data.AddEventListener(EffectEvent.WORLDMAP_EFFECT_DEAD, OnColudDeadHandler);

                    curMapEffects.Add(data);

                    data.SetLocalPosition(pos);
                }
            }
        }

    }

    /// <summary>
    /// Reads the ending effect from the event's coluds field and destroys it even when it is
    /// already missing from the list.
    /// </summary>
    private void OnColudDeadHandler(BubbleEventBase bEvent)
    {
        if (bEvent is EffectEvent curEvent)
        {
            if (curEvent.coluds != null)
            {
                StaticEffectBase effectBase = curEvent.coluds as StaticEffectBase;
                if (effectBase != null)
                {
                    if (curMapEffects.Contains(effectBase))
                    {
                        curMapEffects.Remove(effectBase);
                    }
                    effectBase.Destroy();
                }
            }
        }
    }

    /// <summary>
    /// Returns false as soon as one live effect of type T reports CheckMutex for pos. An empty or
    /// null list allows the spot.
    /// </summary>
    public bool Check<T>(Vector3 pos) where T : StaticEffectBase
    {
        bool bRet = true;
        if (curMapEffects != null)
        {
            for (int i = 0; i < curMapEffects.Count; i++)
            {
                if (curMapEffects[i] is T)
                {
                    if (curMapEffects[i].CheckMutex(pos))
                    {
                        bRet = false;
                    }
                }
            }
        }
        return bRet;
    }



}
