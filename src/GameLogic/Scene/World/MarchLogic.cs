/*
 * Keeps the client-side view of world-map marches in step with march and fight events. Create,
 * update and destroy events build, re-tween or tear down MarchObject instances, each with a
 * LineRenderer path, indexed by unique id and by packed target tile. Alongside the live objects,
 * flag effects are kept per target coordinate and per side (mine, alliance, enemy), and MarchInfo
 * is cached by destination so flags can also be driven for marches that have no object. Three
 * repeat timers started in the constructor query armies around the screen centre, re-query queued
 * march info and run delayed destruction, and refresh all target flags. While mbDelayCreateMarch
 * is set, creation is queued until OnDelayCreateMarch runs.
 */
namespace Civilization.GameLogic.Scene.World
{
    using Civilization.Core;
    using Civilization.Core.Helpers;
    using Civilization.Core.Var;
    using Civilization.GameLogic.Event;
    using Civilization.GameLogic.Manager;
    using Civilization.GameLogic.Define;
    using Civilization.GameLogic.Service;
    using Civilization.GameLogic.ServerData;
    using Civilization.Launch;
    using Civilization.Launch.Event;
    using Civilization.Launch.Helpers;
    using Civilization.Launch.Tools;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class MarchLogic
    {
        #region 战斗表现的新做法

        //=====================================================================绘制战斗模式新改动，用于记录旗帜特效状态-start
        Dictionary<uint, Dictionary<MarchFlagEffect.Side, MarchFlagEffect>> mMarchFlagEffectDic;   //玩家或联盟, 目标点坐标

        //缓存行军信息，主要用于标识是否有行军有目标点，用于驱动特效
        Dictionary<uint, Dictionary<string, MarchInfo>> mMarchInfoDstDic;   //key 目标点坐标  value(key 玩家id, info) 以确保战场过程中同一个玩家同一个目标点只有一支部队。
        //=====================================================================绘制战斗模式新改动-end


        #endregion

        #region Delay行军

        //延时创建行军列表

        //延时写入行军列表

        //延时移除行军列表

        //延时查询行军列表

        private Dictionary<String, MarchObject> mMarchObject;

        /// <summary>
        /// Holds MarchInfo while mbDelayCreateMarch is true; a later create for the same uniqueId
        /// replaces the queued entry, and OnDelayCreateMarch builds and empties the whole queue.
        /// </summary>
        private Dictionary<string, MarchInfo> mDelayCreateMarchDic;

        /// <summary>
        /// Marches waiting for delayed destruction; OnDelayDestroyMarch only acts on an id that
        /// also has a timestamp in mDelayDestroyMarchTimeDic, GetMovingMarchObjects skips these
        /// ids, and TryCreateMarch cancels an entry and destroys the existing object at once.
        /// </summary>
        private Dictionary<string, MarchInfo> mDelayDestroyMarchDic;

        /// <summary>
        /// Per-id base timestamp; destruction fires once the server timestamp reaches this value
        /// plus DelayDestroyMarchObjTimeStampGap.
        /// </summary>
        private Dictionary<string, long> mDelayDestroyMarchTimeDic;

        /// <summary>
        /// Marches to query again on each RequeryMarchInfoTimer tick; an entry leaves once its
        /// requeryCount passes 5, or when CreateMarchArmy refreshes that march with a path that has
        /// not yet ended.
        /// </summary>
        private Dictionary<string, MarchInfo> mDelayQueryMarchDic;

        /// <summary>
        /// When true, TryCreateMarch queues instead of building; OnDelayCreateMarch sets it back to
        /// false.
        /// </summary>
        public bool mbDelayCreateMarch;

        /// <summary>
        /// Example: a base timestamp of 100 gives destruction on the first timer tick where the
        /// server timestamp is 101 or more.
        /// </summary>
        public const int DelayDestroyMarchObjTimeStampGap = 1;
        #endregion

        /// <summary>
        /// Timer names are fixed, so the IsHaveTimer guards in the constructor keep a single timer
        /// per name, and Destroy looks the timers up again by the same names.
        /// </summary>
        private const string UpdateGridTimer = "XXXXUPdateGridTimer";

        private const string RequeryMarchInfoTimer = "XXXXRequeryMarchInfoTimer";

        private const string CheckDstFlagTimer = "XXXXCheckDstFlagTimer";

        /// <summary>
        /// Used to convert tile data coordinates to UI positions and world positions, and to get
        /// the custom "March" layer that march objects are parented to.
        /// </summary>
        public TileMap mTileMap;

        public UIAtlas Atlas;

        /// <summary>
        /// Parent GameObject for every path line built by CreateMovePathsByArray; without it that
        /// method returns only a placeholder object.
        /// </summary>
        private GameObject mMarchPatch;

        /// <summary>
        /// Index of march objects by packed target tile, kept alongside mMarchObject.
        /// </summary>
        private TileIdMatchMarch mTileMarchs;

        /// <summary>
        /// One shared instance handed to every MarchObject.Create call.
        /// </summary>
        private MarchAttackManager mAttackManager;

        /// <summary>
        /// Packed coordinates that have a draw-waiting effect created by TryCreateDrawState; an
        /// entry is dropped when the effect raises REMOVED or when the cool count falls to zero.
        /// </summary>
        private Dictionary<uint, bool> mDrawEffects;

        /// <summary>
        /// Overwritten in the constructor from game config with a parse fallback of 0; the cap
        /// applies only to marches that are not the player's own, and with 0 the check Count &gt;=
        /// 0 always holds, so every such march is refused.
        /// </summary>
        int WorldMap_March_Max = 100;
        /// <summary>
        /// Last non-zero tile hit at the screen centre by the area-query timer; it is only written
        /// here.
        /// </summary>
        Vector3 mPrevTilePosByRaycast = Vector3.zero;

        #region Delay行军

        //通用
        /// <summary>
        /// 重新查询行军信息
        /// </summary>
        /// <param name="marchInfo"></param>
        public void RequeryMarchInfo(MarchInfo marchInfo)
        {
            // Resetting requeryCount gives the march up to six more queries from
            // OnReQueryMarchInfo; calling again for the same uniqueId replaces the stored object
            // instead of adding a second entry.
            if (marchInfo == null)
                return;

            marchInfo.requeryCount = 0;            
            if (mDelayQueryMarchDic.ContainsKey(marchInfo.uniqueId))
            {
                mDelayQueryMarchDic[marchInfo.uniqueId] = marchInfo;
            }
            else
            {
                mDelayQueryMarchDic.Add(marchInfo.uniqueId, marchInfo);
            }
        }

        //=====================================================================绘制战斗模式新改动-start
        public void UpdateAllDstFlagEffects(VarStore var = null)
        {
            //先处理屏幕内的部队
            List<string> onScreenMarchIds = new List<string>();
            // Runs every 5 via CheckDstFlagTimer, and the VarStore argument is ignored. Live
            // objects are handled first and their ids recorded; the destination cache pass then
            // skips those ids so no march is updated twice in one refresh.
            if (this.mMarchObject != null)
            {
                foreach (KeyValuePair<String, MarchObject> kv in mMarchObject)
                {
                    if (kv.Value == null || kv.Value.data == null) continue;
                    onScreenMarchIds.Add(kv.Value.data.uniqueId);
                    UpdateFlagEffect(kv.Value.data);
                }
            }

            //在处理屏幕外的部队
            foreach (KeyValuePair<uint, Dictionary<string, MarchInfo>> kv in mMarchInfoDstDic)
            {
                // Cache entries cover marches that were created but have no live object, such as
                // marches still queued for delayed creation or whose object was already destroyed.
                if (kv.Value != null)
                {
                    foreach (KeyValuePair<string, MarchInfo> kv1 in kv.Value)
                    {
                        if (onScreenMarchIds.Contains(kv1.Value.uniqueId))
                        {
                            continue;
                        }
                        UpdateFlagEffect(kv1.Value);
                    }
                }
            }
            onScreenMarchIds.Clear();
            onScreenMarchIds = null;
        }

        private void UpdateFlagEffect(MarchInfo marchInfo)
        {
            // Null info is ignored, so callers may pass unchecked event data.
            if (marchInfo == null)
                return;
            //先处理销毁的情况
            long serverTime = API.GameTime.GetServerTimestamp;
            // Once a march has been marked destroyed, its flag goes after a short grace window.
            // Example: with destroyTimeStamp 100, a server timestamp of 104 gives 103 < 104 and
            // the flag is removed, while at 103 nothing happens yet. RemoveMarch sets the stamp
            // and TryCreateMarch resets it to 0.
            if (marchInfo.destroyTimeStamp != 0 && marchInfo.destroyTimeStamp + 3 < serverTime)
            {
                DestroyFlagEffect(marchInfo);
                return;
            }
                
            // Leaves any existing flag untouched when there is no path, or when the point and time
            // counts match and the march has already ended.
            if(this.mMarchFlagEffectDic == null || marchInfo.points == null || marchInfo.points.Length<=0 || (marchInfo.points!=null && marchInfo.times!=null && marchInfo.points.Length == marchInfo.times.Count && marchInfo.endTime < serverTime))
                return;
            //获取行军类型 
            if (marchInfo.eventType != MarchType.PURPOSE_TYPE_FIGHT
                && marchInfo.eventType != MarchType.PURPOSE_TYPE_SWEEP
                && marchInfo.eventType != MarchType.PURPOSE_TYPE_STORM
                && marchInfo.eventType != MarchType.PURPOSE_TYPE_AUTO_EXPEDITION
                && marchInfo.eventType != MarchType.PURPOSE_TYPE_AUTO_EXPEDITION)
            {
                // Only fight, sweep, storm and auto-expedition marches carry a target flag; any
                // other march type clears the flag it may have left at its target.
                DestroyFlagEffect(marchInfo);
                return;
            }
            //获得目的点
            MarchFlagEffect.Side marchType = MarchFlagEffect.Side.NULL;
            // Side rule: the own march matches the role's player name, the alliance march matches
            // a non-empty guild name, and anything else is an enemy. DestroyFlagEffect repeats the
            // same rule twice, so all three copies must change together.
            if (marchInfo.playerName ==  API.Role.Name)
            {
                marchType = MarchFlagEffect.Side.Mine;
            }
            else if (!string.IsNullOrEmpty(marchInfo.allianceName) && marchInfo.allianceName == API.Role.GuildName)
            {
                marchType = MarchFlagEffect.Side.Alliance;
            }
            else
            {
                marchType = MarchFlagEffect.Side.Enemy;
            }
            
            
            Dictionary<MarchFlagEffect.Side, MarchFlagEffect> allyEffectDic = null;
            // The flag sits on the last path point; its coordinates are truncated to UInt16 and
            // packed into one key, which is also part of the effect id.
            Vector2 target = marchInfo.points[marchInfo.points.Length - 1];
            uint coord = MathTools.SpellInt((UInt16)target.x, (UInt16)target.y);

            if(mMarchFlagEffectDic.ContainsKey(coord))
            {
                allyEffectDic = mMarchFlagEffectDic[coord];
            }
            else
            {
                allyEffectDic = new Dictionary<MarchFlagEffect.Side, MarchFlagEffect>();
                mMarchFlagEffectDic.Add(coord, allyEffectDic);
            }

            WorldBuildInfo worldBuildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo((UInt16)target.x, (UInt16)target.y);
            // The state passed to the flag depends only on whether WorldBuild holds a building
            // record at the target tile.
            int showState = (worldBuildInfo != null) ?9 : 1 ;

            // The id joins "MarchFlag", the side name and the packed tile, so WorldMapManager
            // holds at most one flag per side per tile.
            string effectID = API.StringHelper.StringBuilder("MarchFlag", marchType.ToString(), coord.ToString());
            // A known flag only changes state. Otherwise an effect already registered under the
            // same id is reused before a new one is made; it then gets ResetTime(-1) and is
            // recorded here.
            if (allyEffectDic.ContainsKey(marchType))
            {
                MarchFlagEffect flag = allyEffectDic[marchType];
                if(flag != null)
                {
                    flag.ChangeState(marchType, showState, target);
                }
            }
            else
            {
                MarchFlagEffect flag = WorldMapManager.Instance.GetEffect<MarchFlagEffect>(effectID);
                if(flag == null)
                {
                    flag = new MarchFlagEffect(effectID, marchType, showState, target);
                    WorldMapManager.Instance.AddEffect(flag);
                }
                flag.ResetTime(-1);
                allyEffectDic.Add(marchType, flag);
            }
        }

        private void DestroyFlagEffect(MarchInfo marchInfo)
        {
            // After Destroy sets mMarchObject to null, this returns at once, so flags are no
            // longer removed.
            if(marchInfo == null || mMarchFlagEffectDic == null || mMarchObject==null)
                return;
            long serverTime = API.GameTime.GetServerTimestamp;
            MarchFlagEffect.Side marchType = MarchFlagEffect.Side.NULL;
            if (marchInfo.playerName == API.Role.Name)
            {
                marchType = MarchFlagEffect.Side.Mine;
            }
            else if (!string.IsNullOrEmpty(marchInfo.allianceName) && marchInfo.allianceName == API.Role.GuildName)
            {
                marchType = MarchFlagEffect.Side.Alliance;
            }
            else
            {
                marchType = MarchFlagEffect.Side.Enemy;
            }

            // Uses the last path point as the destination, falling back to endDataPos when there
            // are no points; the start tile is also packed for the Mine clean-up below.
            Vector2 dst = (marchInfo.points != null && marchInfo.points.Length > 0) ? marchInfo.points[marchInfo.points.Length - 1] : marchInfo.endDataPos;
            Vector2 src = marchInfo.startDataPos;
            uint coord = MathTools.SpellInt((UInt16)dst.x, (UInt16)dst.y);
            uint coord1 = MathTools.SpellInt((UInt16)src.x, (UInt16)src.y);

            // The scan of live objects ends the method with nothing removed in two cases: as soon
            // as any live object is more than 3 past its destroy stamp, or when a fight, sweep,
            // storm or auto-expedition march of the same side starts from this destination.
            foreach(KeyValuePair<string, MarchObject> kv in mMarchObject)
            {
                if(kv.Value != null && kv.Value.data!=null)
                {
                    if (kv.Value.data.destroyTimeStamp != 0 && kv.Value.data.destroyTimeStamp + 3 < serverTime)
                    {
                        return;
                    }
                    else
                    {
                        //获取行军类型 
                        if (kv.Value.data.eventType == MarchType.PURPOSE_TYPE_FIGHT
                            || kv.Value.data.eventType == MarchType.PURPOSE_TYPE_SWEEP
                            || kv.Value.data.eventType == MarchType.PURPOSE_TYPE_STORM
                            || kv.Value.data.eventType == MarchType.PURPOSE_TYPE_AUTO_EXPEDITION
                            || kv.Value.data.eventType == MarchType.PURPOSE_TYPE_AUTO_EXPEDITION)
                        {
                            //获得目的点
                            MarchFlagEffect.Side type = MarchFlagEffect.Side.NULL;
                            if (kv.Value.data.playerName == API.Role.Name)
                            {
                                type = MarchFlagEffect.Side.Mine;
                            }
                            else if (!string.IsNullOrEmpty(kv.Value.data.allianceName) && kv.Value.data.allianceName == API.Role.GuildName)
                            {
                                type = MarchFlagEffect.Side.Alliance;
                            }
                            else
                            {
                                type = MarchFlagEffect.Side.Enemy;
                            }
                            //如果类型一样且是目的点还有部队，那就不移除标记
                            if (type == marchType && kv.Value.data.startDataPos == dst)
                            {
                                return;
                            }

                        }

                    }
                    
                }
            }

            // Removes the side's flag from WorldMapManager and from the table; the inner
            // dictionary stays under the coordinate even when it becomes empty.
            Dictionary<MarchFlagEffect.Side, MarchFlagEffect> allyEffectDic = null;
            if (mMarchFlagEffectDic.ContainsKey(coord))
            {
                allyEffectDic = mMarchFlagEffectDic[coord];
                if(allyEffectDic.ContainsKey(marchType))
                {
                    MarchFlagEffect flag = allyEffectDic[marchType];
                    WorldMapManager.Instance.RemoveEffect(flag);
                    allyEffectDic.Remove(marchType);
                }
            }
            //坐标位置改变会存在旗帜所属方不变的情况，这种情况下也要清除背景旗帜
            if (marchType == MarchFlagEffect.Side.Mine && mMarchFlagEffectDic.ContainsKey(coord1))
            {
                allyEffectDic = mMarchFlagEffectDic[coord1];
                if (allyEffectDic.ContainsKey(marchType))
                {
                    MarchFlagEffect flag = allyEffectDic[marchType];
                    WorldMapManager.Instance.RemoveEffect(flag);
                    allyEffectDic.Remove(marchType);
                }
            }
        }
        #endregion

        public MarchLogic(TileMap tileMap)
        {
            // IntParse falls back to 0 when the config string does not parse.
            WorldMap_March_Max = API.StringHelper.IntParse(API.Text.GetGameConfigString(GameConfigDefine.WorldMap_March_Max), 0);
            mDrawEffects = new Dictionary<uint, bool>();
            mAttackManager = new MarchAttackManager();
            // The path-line parent is created once per instance and is not destroyed by Clear or
            // Destroy.
            mMarchPatch = new GameObject("MarchPatch");
            mTileMarchs = new TileIdMatchMarch();

            mMarchObject = new Dictionary<string, MarchObject>();
            mDelayCreateMarchDic = new Dictionary<string, MarchInfo>();
            mDelayQueryMarchDic = new Dictionary<string, MarchInfo>();

            mDelayDestroyMarchDic = new Dictionary<string, MarchInfo>();
            mDelayDestroyMarchTimeDic = new Dictionary<string, long>();

            mMarchFlagEffectDic = new Dictionary<uint, Dictionary<MarchFlagEffect.Side, MarchFlagEffect>>();
            
            mMarchInfoDstDic = new Dictionary<uint, Dictionary<string, MarchInfo>>();
            mTileMap = tileMap;
            // These four subscriptions are undone in Destroy with the same handlers.
            API.Event.Add(EventDefine.March_Create, OnCreateMarchHandler);
            API.Event.Add(EventDefine.March_Destroy, OnDestroyMarchHandler);
            API.Event.Add(EventDefine.March_Update, OnUpdateMarchHandler);
            API.Event.Add(EventDefine.Fight_Result_Show_Effect, OnMarchFightResultHandler);

            // Intervals are 20 for the area query, 0.5 for re-query and delayed destroy, and 5 for
            // the flag refresh; each is created only when no timer with that name exists yet.
            if (!Helper.Timer.IsHaveTimer(UpdateGridTimer))
            {
                Helper.Timer.CreateRepeatTimer(UpdateGridTimer, 20, OnRepeatQueryRanInfo, null);
            }

            if (!Helper.Timer.IsHaveTimer(RequeryMarchInfoTimer))
            {
                Helper.Timer.CreateRepeatTimer(RequeryMarchInfoTimer, 0.5f, OnReQueryMarchInfo, null);
            }

            if (!Helper.Timer.IsHaveTimer(CheckDstFlagTimer))
            {
                Helper.Timer.CreateRepeatTimer(CheckDstFlagTimer, 5, UpdateAllDstFlagEffects, null);
            }


        }

        public void Reset()
        {
            // Reset and Clear do the same work.
            this.Clear();
        }

        public void Clear()
        {
            // Destroys every live object before the tables are emptied; events and timers stay
            // registered, so the instance keeps working after a Clear.
            foreach (MarchObject marchObj in mMarchObject.Values)
            {
                marchObj.Destroy();
            }
            if(mDelayCreateMarchDic!=null)
            mDelayCreateMarchDic.Clear();
            if (mDelayQueryMarchDic != null)
                mDelayQueryMarchDic.Clear();
            if(mDelayDestroyMarchDic!=null)
            mDelayDestroyMarchDic.Clear();
            if(mDelayDestroyMarchTimeDic!=null)
            mDelayDestroyMarchTimeDic.Clear();
            // Flag effects are torn down with their own Destroy before the nested dictionaries are
            // cleared.
            if (mMarchFlagEffectDic != null)
            {
                foreach(KeyValuePair<uint, Dictionary<MarchFlagEffect.Side, MarchFlagEffect>> kv in mMarchFlagEffectDic)
                {
                    if(kv.Value != null)
                    {
                        foreach(KeyValuePair<MarchFlagEffect.Side, MarchFlagEffect> kv1 in kv.Value)
                        {
                            if(kv1.Value != null)
                            {
                                kv1.Value.Destroy();
                            }
                        }
                    }
                    kv.Value.Clear();
                }
                mMarchFlagEffectDic.Clear();
            }
            if(mMarchInfoDstDic != null)
            {
                foreach(KeyValuePair<uint, Dictionary<string, MarchInfo>> kv in mMarchInfoDstDic)
                {
                    if(kv.Value != null)
                    {
                        kv.Value.Clear();
                    }
                }
                mMarchInfoDstDic.Clear();
            }
            //移除屏幕上的水波纹
            WorldMapManager.Instance.RemoveAll<ArmyFightDrawWaittingEffect>();
            // Draw-waiting effects are removed from the map together with this bookkeeping, so no
            // coordinate is left tracked without its effect.
            mDrawEffects.Clear();
            mMarchObject.Clear();
            mTileMarchs.Clear();
        }

        public void Destroy()
        {
            // Unregisters the same four handlers that the constructor added.
            API.Event.Remove(EventDefine.March_Create, OnCreateMarchHandler);
            API.Event.Remove(EventDefine.March_Update, OnUpdateMarchHandler);
            API.Event.Remove(EventDefine.March_Destroy, OnDestroyMarchHandler);

            API.Event.Remove(EventDefine.Fight_Result_Show_Effect, OnMarchFightResultHandler);

            // Only the reference is dropped and the live objects are not destroyed here, so Clear
            // has to run first for them to be torn down.
            mMarchObject = null;
            mDrawEffects = null;
            if (mTileMarchs != null)
            {
                mTileMarchs.Destroy();
                mTileMarchs = null;
            }
            if (Helper.Timer.IsHaveTimer(RequeryMarchInfoTimer))
            {
                Helper.Timer.DestroyTimer(RequeryMarchInfoTimer);
            }
            if (Helper.Timer.IsHaveTimer(UpdateGridTimer))
            {
                Helper.Timer.DestroyTimer(UpdateGridTimer);
            }
            if (Helper.Timer.IsHaveTimer(CheckDstFlagTimer))
            {
                Helper.Timer.DestroyTimer(CheckDstFlagTimer);
            }
        }

        public void TryCreateDrawState(int nCoolCount, uint Coord)
        {
            // Coord is a packed tile; SplitShort recovers x and y to place the effect.
            UInt16 x = 0;
            UInt16 y = 0;
            MathTools.SplitShort(Coord, out  x, out  y);
            // A positive count makes sure a waiting effect exists at the tile and restarts its
            // timer. The effect id is the coordinate's decimal string, which OnEffectDeadHandler
            // parses back into the key.
            if (nCoolCount > 0)
            {
                ArmyFightDrawWaittingEffect effect = WorldMapManager.Instance.GetEffect<ArmyFightDrawWaittingEffect>(Coord.ToString());
                if (effect == null)
                {
                    var localpos = WorldMapManager.Instance.TileMap.GetUIPosByData(x, y);
                    effect = new ArmyFightDrawWaittingEffect(Coord.ToString());
                    effect.SetLocalPosition(localpos);
                    
                    // The REMOVED listener lets mDrawEffects drop the coordinate when the effect
                    // ends on its own.
                    effect.AddEventListener((Int32)EffectEventType.REMOVED, OnEffectDeadHandler);
                    WorldMapManager.Instance.AddEffect(effect);
                  
                    if (mDrawEffects.ContainsKey(Coord))
                        mDrawEffects[Coord] = true;

                    else
                        mDrawEffects.Add(Coord, true);
                }
                effect.ResetTime();
            }
            else if (mDrawEffects.ContainsKey(Coord))
            {
                // A zero or negative count removes the effect only when the coordinate is tracked
                // and the effect is still registered.
                ArmyFightDrawWaittingEffect effect = WorldMapManager.Instance.GetEffect<ArmyFightDrawWaittingEffect>(Coord.ToString());
                if (effect != null)
                {
                    WorldMapManager.Instance.RemoveEffect(effect);
                    mDrawEffects.Remove(Coord);
                }
            }
        }

        private void OnEffectDeadHandler(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            // Reverses the id scheme of TryCreateDrawState: effectId is parsed back to the packed
            // coordinate, with a fallback of 0 when it does not parse.
            EffectEvent Event = (bEvent as EffectEvent);
            if (Event != null && mDrawEffects != null)
            {
                ArmyFightDrawWaittingEffect effect = Event.coluds as ArmyFightDrawWaittingEffect;
                if (effect != null)
                {
                    UInt32 Coord = (UInt32)API.Tools.IntParse(effect.effectId, 0);
                    if (mDrawEffects.ContainsKey(Coord))
                        mDrawEffects.Remove(Coord);
                }
            }
        }

        private void OnMarchFightResultHandler(ObjectEvent oEvent)
        {
            // The first object in the event data must be a WorldFightState; anything else is
            // ignored.
            if (oEvent == null || oEvent.data == null || oEvent.data.GetCount() == 0)
                return;
            VarStore varStore = oEvent.data;

            Service.WorldFightState worldFightState = varStore.GetObject(0) as Service.WorldFightState;
            if (worldFightState != null)
            {
                uint coord = MathTools.SpellInt((UInt16)worldFightState.x, (UInt16)worldFightState.y);
                // Win or Failure shows a result effect at the tile; an existing one restarts its
                // timer and either switches to the new result or replays the current one.
                if (worldFightState.effectType == Service.WorldFightState.ShowEffectType.Win
                    || worldFightState.effectType == Service.WorldFightState.ShowEffectType.Failure)
                {
                    ArmyFightResultEffect drawEffect = WorldMapManager.Instance.GetEffect<ArmyFightResultEffect>(coord.ToString());
                    if (drawEffect == null)
                    {
                        var localpos = WorldMapManager.Instance.TileMap.GetUIPosByData(worldFightState.x, worldFightState.y);
                        drawEffect = new ArmyFightResultEffect(coord.ToString(), worldFightState.fightResult);
                        drawEffect.SetLocalPosition(localpos);
                        WorldMapManager.Instance.AddEffect(drawEffect);
                    }
                    else
                    {
                        drawEffect.ResetTime();
                        if (drawEffect.fightResult != worldFightState.fightResult)
                            drawEffect.ChangeResult(worldFightState.fightResult);
                        else
                            drawEffect.ResetEffect();
                    }
                }
                else if (worldFightState.effectType == Service.WorldFightState.ShowEffectType.Draw)
                {
                    // Unlike TryCreateDrawState, an effect created here gets no REMOVED listener
                    // and no mDrawEffects entry. When the effect already exists, a result effect
                    // is played too; in both cases the army from this state is added.
                    ArmyFightDrawWaittingEffect drawEffect = WorldMapManager.Instance.GetEffect<ArmyFightDrawWaittingEffect>(coord.ToString());
                    if (drawEffect == null)
                    {
                        var localpos = WorldMapManager.Instance.TileMap.GetUIPosByData(worldFightState.x, worldFightState.y);
                        drawEffect = new ArmyFightDrawWaittingEffect(coord.ToString());
                        drawEffect.SetLocalPosition(localpos);
                        WorldMapManager.Instance.AddEffect(drawEffect);
                    }
                    else
                    {
                        PlayFightDrawResultEffect(coord, worldFightState);
                    }
                    drawEffect.ResetTime();
                    drawEffect.CreateArmy(worldFightState);

                }
                else if (worldFightState.effectType == Service.WorldFightState.ShowEffectType.EndDraw)
                {
                    // EndDraw only removes this state's army from an existing waiting effect and
                    // never creates one.
                    ArmyFightDrawWaittingEffect drawEffect = WorldMapManager.Instance.GetEffect<ArmyFightDrawWaittingEffect>(coord.ToString());
                    if (drawEffect != null)
                    {
                        drawEffect.RemoveArmy(worldFightState);
                      
                    }
                }
            }
        }

        private void FightQueryGrids(int x, int y)
        {
            // The timer name is unique per tile, and a pending timer is destroyed first. Example:
            // two calls for (5,7) within one interval give a single refresh, one interval after
            // the second call.
            string timerName = API.StringHelper.StringBuilder("FightQueryGridsHandler, ", x, "-", y);
            if (Helper.Timer.IsHaveTimer(timerName))
            {
                Helper.Timer.DestroyTimer(timerName);
            }
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(x);
            varStore.AddInt(y);
            Helper.Timer.CreateNormalTimer(timerName, 1f, FightQueryGridsHandler, varStore);
        }

        private void FightQueryGridsHandler(VarStore var)
        {
            if (var == null)
                return;
            // Reads back the x and y that FightQueryGrids stored, in the same order, and refreshes
            // the grid area around them.
            int x = var.GetInt(0);
            int y = var.GetInt(1);
            WorldMapManager.Instance.RefreshGridsInfo(x, y, 3, 3, true);
        }

        private void OnReQueryMarchInfo(VarStore v)
        {
            // Queries run only in the main scene. The count is raised before each query, so an
            // entry is dropped after its sixth query (counts 1 to 6, removed when it reaches 6);
            // removal waits until after the loop because the dictionary is being enumerated.
            if (API.Scene.CurSceneType == SceneManager.SceneType.MainScene)
            {
                MarchingRecordService service = API.DataService.Get<MarchingRecordService>();
                if (mDelayQueryMarchDic != null)
                {
                    if (service != null)
                    {
                        List<string> al = new List<string>();
                        foreach(KeyValuePair<string, MarchInfo> kv in mDelayQueryMarchDic)
                        {
                            if (kv.Value == null) continue;
                            kv.Value.requeryCount += 1;
                            service.QueryMarchInfo(kv.Value);
                            if (kv.Value.requeryCount > 5)
                                al.Add(kv.Key);
                        }
                        for(int i=0; i<al.Count; i++)
                        {
                            if (mDelayQueryMarchDic.ContainsKey(al[i]))
                            {
                                mDelayQueryMarchDic.Remove(al[i]);
                            }
                        }
                    }
                }
            }
            // Delayed destruction runs on every tick, whatever the scene.
            OnDelayDestroyMarch();
        }

        private void OnDelayDestroyMarch()
        {
            if(mDelayDestroyMarchDic != null && mDelayDestroyMarchTimeDic != null)
            {
                MarchInfo info = null;
                List<string> al = new List<string>();
                // Ids are collected during the loop and removed afterwards, since
                // DestroyMarchImediately and removal cannot change the dictionaries while they are
                // enumerated.
                foreach(KeyValuePair<string, MarchInfo> kv in mDelayDestroyMarchDic)
                {
                    info = kv.Value;
                    if (info == null) continue;
                    if (mDelayDestroyMarchTimeDic.ContainsKey(kv.Key))
                    {
                        var timestamp = mDelayDestroyMarchTimeDic[kv.Key] + DelayDestroyMarchObjTimeStampGap;
                        if (API.GameTime.GetServerTimestamp >= timestamp)
                        {
                            this.DestroyMarchImediately(kv.Key);
                            al.Add(kv.Key);
                        }
                    }
                }
                for(int i=0; i<al.Count; i++)
                {
                    if (mDelayDestroyMarchTimeDic != null && mDelayDestroyMarchTimeDic.ContainsKey(al[i]))
                    {
                        mDelayDestroyMarchDic.Remove(al[i]);
                    }
                    if (mDelayDestroyMarchTimeDic != null && mDelayDestroyMarchTimeDic.ContainsKey(al[i]))
                    {
                        mDelayDestroyMarchTimeDic.Remove(al[i]);
                    }
                }
                al.Clear();
                al = null;
            }
        }

        private void OnRepeatQueryRanInfo(VarStore v)
        {
            if (API.Scene.CurSceneType == SceneManager.SceneType.MainScene)
            {
                Vector3 centerTile = Vector3.zero;
                // Casts a ray from the screen centre; a miss, or a hit that maps to the zero tile,
                // skips the area query for this tick.
                Ray ray = API.Camera.MainCamera.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2, 0));
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    Vector3 realPos = hit.point;
                    Vector3 tilePos = WorldMapManager.Instance.TileMap.WorldPos2TilePos(realPos);
                    if (tilePos != Vector3.zero)
                    {
                        centerTile = tilePos;
                        mPrevTilePosByRaycast = centerTile;
                        // Queries armies in a 6500 by 6500 range around the centre tile.
                        WorldMapManager.Instance.QueryRangArmiesInfo((int)centerTile.x, (int)centerTile.y, 6500, 6500);
                    }
                }
            }
        }

        private void PlayFightDrawResultEffect(uint coord, Service.WorldFightState worldFightState)
        {
            // Like the Win/Failure path, but an existing result effect keeps its result and is
            // always replayed.
            ArmyFightResultEffect drawEffect = WorldMapManager.Instance.GetEffect<ArmyFightResultEffect>(coord.ToString());
            if (drawEffect == null)
            {
                var localpos = WorldMapManager.Instance.TileMap.GetUIPosByData(worldFightState.x, worldFightState.y);
                drawEffect = new ArmyFightResultEffect(coord.ToString(), worldFightState.fightResult);
                drawEffect.SetLocalPosition(localpos);
                WorldMapManager.Instance.AddEffect(drawEffect);
            }
            else
            {
                drawEffect.ResetTime();
                drawEffect.ResetEffect();

            }

        }

        private void OnUpdateMarchHandler(ObjectEvent oEvent)
        {
            // Assumes the event carries data; a non-MarchInfo object becomes null, which
            // UpdateMarch ignores.
            MarchInfo info = oEvent.data.GetObject(0) as MarchInfo;
            this.UpdateMarch(info);
        }

        private void OnDestroyMarchHandler(ObjectEvent oEvent)
        {
            // A null info makes RemoveMarch return false with no effect.
            MarchInfo info = oEvent.data.GetObject(0) as MarchInfo;
            this.RemoveMarch(info);
        }

        private void OnCreateMarchHandler(ObjectEvent oEvent)
        {
            MarchInfo info = oEvent.data.GetObject(0) as MarchInfo;
            if (info != null)
            {
                this.TryCreateMarch(info);
            }
        }

        public List<MarchObject> GetMovingMarchObjects()
        {
            // Builds a new list on each call, skipping stationary marches and marches waiting for
            // delayed destruction.
            List<MarchObject> SetList = new List<MarchObject>();
            foreach (MarchObject obj in this.mMarchObject.Values)
            {
                if (obj != null && obj.data != null)
                {
                    if(obj.data.subMarchState != SubMarchState.PURPOSE_SUB_TYPE_STAY)
                    {
                        if(mDelayDestroyMarchDic != null && mDelayDestroyMarchDic.ContainsKey(obj.data.uniqueId))
                        {
                            continue;
                        }
                        SetList.Add(obj);
                    }
                }
            }
            return SetList;
        }
        
        private bool InvisibleMarchInIsLand(int x, int y)
        {
            // Returns true only when the ruins service marks the position invisible and none of
            // the player's cities or extra cities stands there; when either service is missing it
            // returns false.
            CityInfoService cis = API.DataService.Get<CityInfoService>();
            RuinsBattleDataService rbds = API.DataService.Get<RuinsBattleDataService>();
            if (rbds != null && cis != null && rbds.InvisiblePosInfo(x, y))
            {
                List<City> citys = cis.CityList;
                if (citys != null && citys.Count > 0)
                {
                    foreach (City iterator in citys)
                    {
                        if (iterator.nPosX == x && iterator.nPosY == y)
                            return false;
                    }
                }
                List<ExtraCity> extcitys = cis.ExtraCityList;
                if (extcitys != null && extcitys.Count > 0)
                {
                    foreach (ExtraCity iterator in extcitys)
                    {
                        if (iterator.PosX == x && iterator.PosY == y)
                            return false;
                    }
                }
                return true;
            }
            else return false;
        }

        private bool RemoveMarch(MarchInfo info)
        {
            if (info != null)
            {
                // The destroy stamp is set on the passed info before the object goes, so the flag
                // refresh removes the flag once the grace window has passed.
                info.destroyTimeStamp = API.GameTime.GetServerTimestamp;
                this.DestroyMarchImediately(info.uniqueId);
                return true;
            }
            return false;
        }

        private void DestroyMarchImediately(string uniqueID)
        {
            MarchObject obj = null;
            // Does nothing when the id has no object. Otherwise the object is removed from both
            // indexes before Destroy, and March_UpdateUI is sent with its data.
            if (this.mMarchObject != null && this.mMarchObject.TryGetValue(uniqueID, out obj) && obj != null)
            {
                this.mMarchObject.Remove(uniqueID);
                if (mTileMarchs != null)
                {
                    mTileMarchs.Remove(obj);
                }
                obj.Destroy();
                var vs = VarStore.CreateVarStore();
                vs.AddObject(obj.data);
                API.Event.Send(EventDefine.March_UpdateUI, vs);
            }
        }

        private bool TryCreateMarch(MarchInfo info)
        {
            if (info == null)
                return false;
            
            // Clearing the stamp stops UpdateFlagEffect from treating a re-created march as
            // destroyed.
            info.destroyTimeStamp = 0;
            // A pending delayed destroy is cancelled, and the current object is destroyed at once
            // so the march is rebuilt from the new info.
            if (this.mDelayDestroyMarchDic != null && this.mDelayDestroyMarchDic.ContainsKey(info.uniqueId))
            {
                this.mDelayDestroyMarchDic.Remove(info.uniqueId);
                this.DestroyMarchImediately(info.uniqueId);
            }
            if (this.mDelayDestroyMarchTimeDic != null && this.mDelayDestroyMarchTimeDic.ContainsKey(info.uniqueId))
            {
                this.mDelayDestroyMarchTimeDic.Remove(info.uniqueId);
            }
            // Any queued creation is dropped here and added back below only if creation is still
            // deferred; the rejections that follow happen after this clean-up.
            if (mDelayCreateMarchDic.ContainsKey(info.uniqueId))
            {
                mDelayCreateMarchDic.Remove(info.uniqueId);
            }
            // Return marches of other players are refused with an error log.
            if (info.relation != MarchInfo.Relation.REL_TYPE_SELF && info.eventType == MarchType.PURPOSE_TYPE_RETURN)
            {
                LogHelper.LogError("Other armies cant show when return!   playerID: " + info.playerId + "  armyID: " + info.uniqueId);
                return false;
            }
            if (mMarchObject.Count >= WorldMap_March_Max && info.relation != MarchInfo.Relation.REL_TYPE_SELF)
            {
                LogHelper.LogWarning("MarchLogic::TryCreateMarch More March than the maximum number . ", info.uniqueId);
                return false;
            }
            // Marches of other players heading to an invisible island position are refused
            // silently.
            if (info.relation != MarchInfo.Relation.REL_TYPE_SELF && InvisibleMarchInIsLand((int)info.endDataPos.x, (int)info.endDataPos.y))
            {
                return false;
            }
            long serverTime = API.GameTime.GetServerTimestamp;
            if (info.endTime <= serverTime)
            {
                LogHelper.LogWarning("MarchLogic::CreateArmy March time has been settled");
                return false;
            }
            // Builds now, or queues and replaces any earlier queued info for the same id.
            if (!this.mbDelayCreateMarch)
            {
                this.CreateMarchArmy(info);
            }
            else if (mDelayCreateMarchDic.ContainsKey(info.uniqueId))
            {
                this.mDelayCreateMarchDic[info.uniqueId] = info;
            }
            else
            {
                this.mDelayCreateMarchDic.Add(info.uniqueId, info);
            }
            // The destination cache is keyed by endDataPos, while flags are keyed by the last path
            // point.
            UInt32 coord = MathTools.SpellInt((UInt16)info.endDataPos.x, (UInt16)info.endDataPos.y);

            //=====================================================================绘制战斗模式新改动-start
            //正常情况下Create下来的部队是不会被马上销毁的
            this.UpdateFlagEffect(info);
            Dictionary<string, MarchInfo> MarchInfoDic = null;


            if (mMarchInfoDstDic.ContainsKey(coord))
            {
                MarchInfoDic = mMarchInfoDstDic[coord];
            }
            else
            {
                MarchInfoDic = new Dictionary<string, MarchInfo>();
                mMarchInfoDstDic.Add(coord, MarchInfoDic);
            }
            if(MarchInfoDic.ContainsKey(info.uniqueId))
            {
                MarchInfoDic[info.uniqueId] = info;
            }
            else
            {
                MarchInfoDic.Add(info.uniqueId, info);
            }
            //=====================================================================绘制战斗模式新改动-end
            return true;
        }

        private void CreateMarchArmy(MarchInfo info)
        {
            if (info == null)
                return;
            long serverTime = API.GameTime.GetServerTimestamp;
            // An ended march with matching point and time counts is only logged and never built.
            if (info.points != null && info.times != null && info.points.Length == info.times.Count && info.endTime <= serverTime)
            {
                LogHelper.LogWarning("MarchLogic::CreateArmy March time has been settled");
            }
            else
            {
                if (!this.mMarchObject.ContainsKey(info.uniqueId))
                {
                    // All march objects are parented to the tile map's "March" custom layer.
                    var layer = this.mTileMap.GetCustomLayer("March", 50);

                    TileInfo tileInfo = WorldMapManager.Instance.WorldTile.GetTileInfo((UInt16)(info.endDataPos.x), (UInt16)(info.endDataPos.y));
                    MarchObject obj = new MarchObject();
                    TileBase tileBase = tileInfo;
                    if (tileInfo != null && tileInfo.BuildId > 0)
                    {
                        tileBase = WorldMapManager.Instance.WorldBuild.GetBuildInfo((UInt16)(info.endDataPos.x), (UInt16)(info.endDataPos.y));
                    }
                    UInt32 coord = MathTools.SpellInt((UInt16)(info.endDataPos.x), (UInt16)(info.endDataPos.y));
                    if (tileBase != null)
                    {
                        obj.Create(info, mAttackManager, layer.transform, coord);
                    }
                    else
                    {
                        obj.Create(info, mAttackManager, layer.transform, coord);
                    }

                    // Registered in both indexes before CreateArmy starts it moving.
                    this.mMarchObject.Add(info.uniqueId, obj);
                    this.mTileMarchs.Add(coord, obj);
                    this.CreateArmy(obj);
                }
                else if(info.points!= null && info.times!=null && info.times.Count>0 && info.times[info.times.Count - 1] >= serverTime)
                {
                    //缓存的里面包含，那么不用查询了
                    if (mDelayQueryMarchDic.ContainsKey(info.uniqueId))
                    {
                        mDelayQueryMarchDic.Remove(info.uniqueId);
                    }

                    // Reached only when the last path time has not passed; otherwise an existing
                    // object keeps its old path.
                    Vector3[] paths = ConverTileCoordinate(info.points);

                    this.mMarchObject[info.uniqueId].paths = paths;
                    this.mMarchObject[info.uniqueId].Rebegin(info);
                }
            }
        }

        public void OnDelayCreateMarch(VarStore var)
        {
            if(mDelayCreateMarchDic != null)
            {
                // The parameter is unused. Each queued info goes through CreateMarchArmy, so an id
                // that already has an object is refreshed instead of duplicated.
                foreach (KeyValuePair<string, MarchInfo> index in this.mDelayCreateMarchDic)
                {
                    this.CreateMarchArmy(index.Value);
                }
                mDelayCreateMarchDic.Clear();
            }
            // Resets the flag even when the queue is null, so later creates build at once.
            this.mbDelayCreateMarch = false;
        }

        private void StopAttack(List<MarchObject> marchList)
        {
            // Null entries are skipped.
            if (marchList != null)
            {
                MarchObject marchObj;
                for (int i = 0; i < marchList.Count; i++)
                {
                    marchObj = marchList[i];
                    if (marchObj != null)
                    {
                        marchObj.StopAttack();
                    }
                }
            }
        }
        /*
         *创建军队 
         * */
        private void CreateArmy(MarchObject armyObject)
        {
            // Path points become UI positions; the arrow texture follows relation, green for self,
            // blue for guild and red otherwise.
            Vector3[] offsetArray = this.ConverTileCoordinate(armyObject.data.points);

            string Path = string.Empty;
            if (armyObject.data.relation == MarchInfo.Relation.REL_TYPE_SELF)
            {
                Path = API.StringHelper.StringBuilder(ResourceDefine.TexturesPaths, "GreenArrow");
            }
            else if (armyObject.data.relation == MarchInfo.Relation.REL_TYPE_GUILD)
            {
                Path = API.StringHelper.StringBuilder(ResourceDefine.TexturesPaths,"BlueArrow");
            }
            else
            {
                Path = API.StringHelper.StringBuilder(ResourceDefine.TexturesPaths, "RedArrow");
            }
            armyObject.gameObject.name = armyObject.data.key.ToString();

            // The line is drawn in world positions converted from the UI positions, while paths
            // keeps the UI positions; Begin runs after both are set.
            armyObject.path = this.CreateMovePathsByArray(ConverLinePath(offsetArray), Path);
            armyObject.paths = offsetArray;
            armyObject.Begin();

        }

        private void UpdateMarch(MarchInfo info)
        {
            if (info == null)
                return;
            // The same island visibility rule as creation applies to updates.
            if (info.relation != MarchInfo.Relation.REL_TYPE_SELF && this.InvisibleMarchInIsLand((int)info.endDataPos.x, (int)info.endDataPos.y))
            {
                return;
            }
            if (this.mMarchObject.ContainsKey(info.uniqueId))
            {
                Vector3[] offsetArray = this.ConverTileCoordinate(info.points);
                long serverTime = API.GameTime.GetServerTimestamp;
                MarchObject obj = this.mMarchObject[info.uniqueId];
                // An existing march is tweened only while its end time is still ahead; an update
                // for an unknown march goes through TryCreateMarch with all of its checks.
                if (serverTime < info.endTime)
                {
                    obj.UpdateMarchTween(info);
                }
            }
            else
            {
                this.TryCreateMarch(info);
            }
        }

        private Vector3[] ConverTileCoordinate(Vector2[] vec2)
        {
            // vec2 must not be null; coordinates are truncated to int before conversion.
            Vector3[] offsetArray = new Vector3[vec2.Length];
            for (int i = 0; i < vec2.Length; i++)
            {
                offsetArray[i] = this.mTileMap.GetUIPosByData((int)vec2[i].x, (int)vec2[i].y);
            }

            return offsetArray;
        }

        private Vector3[] ConverLinePath(Vector3[] vec2)
        {
            // Each UI position is mapped to a world position with the tile map, and the order is
            // kept.
            Vector3[] offsetArray = new Vector3[vec2.Length];
            for (int i = 0; i < vec2.Length; i++)
            {
                offsetArray[i] = mTileMap.UIPosToWorldPos(vec2[i]);
            }
            return offsetArray;
        }

        private Gradient CreatGradient()
        {
            // Alpha rises from 0 to 1 and colour goes from black to white along the line, so the
            // start of the path is transparent.
            List<GradientAlphaKey> gak = new List<GradientAlphaKey>();//渐变【透明度颜色】
            gak.Add(new GradientAlphaKey(0f, 0.0f));
            gak.Add(new GradientAlphaKey(1f, 1f));

            List<GradientColorKey> gck = new List<GradientColorKey>(); //渐变【图素颜色】
            gck.Add(new GradientColorKey(Color.black, 0.0f));
            gck.Add(new GradientColorKey(Color.white, 1f));

            Gradient gradient = new Gradient();//渐变
            gradient.SetKeys(gck.ToArray(), gak.ToArray());
            return gradient;
        }


        public GameObject CreateMovePathsByArray(Vector3[] paths, string spriteName)
        {
            // Needs the patch parent created in the constructor; every line becomes its child.
            if (this.mMarchPatch != null && this.mMarchPatch.transform != null)
            {
                GameObject go = new GameObject();
                go.transform.SetParent(this.mMarchPatch.transform);
                LineRenderer lineRender = go.AddComponent<LineRenderer>();
                // The material is loaded by the arrow texture name, and a red tint is applied only
                // if loading succeeded.
                lineRender.material = Helper.Asset.LoadAsset(spriteName, null) as Material;
                if (lineRender.material != null)
                {
                    lineRender.material.color = Color.red;
                }
                lineRender.textureMode = LineTextureMode.Tile;
                lineRender.sortingOrder = 1000;
                lineRender.widthMultiplier = 0.15f;
                lineRender.alignment = LineAlignment.View;
                // Tiled texture, view alignment, width 0.15 and rounded corners, with one line
                // position per path point.
                lineRender.positionCount = paths.Length;
                lineRender.numCornerVertices = 10;
                lineRender.SetPositions(paths);
                go.gameObject.layer = LayerMask.NameToLayer("UI");
                lineRender.colorGradient = CreatGradient();

                // PathLine gets a reference to the renderer it sits beside.
                PathLine pathLine = go.AddComponent<PathLine>();
                pathLine.lineRender = lineRender;
                return go;
            }
            // On failure an empty named object is returned rather than null, so callers always get
            // a GameObject.
            GameObject errorObj = new GameObject("Line Error");
            LogHelper.LogWarning("MarchLogic::CreateMovePathsByArray failed !");
            return errorObj;
        }
    }
}
