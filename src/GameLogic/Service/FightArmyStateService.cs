/*
 * Shows fight and march effects on the world map by building WorldFightState objects and sending
 * each one in a Fight_Result_Show_Effect event. Create builds the army position record and the
 * march cache. Start subscribes to fight and march events, registers the record callback, queries
 * the record and then builds states for armies whose end time is still in the future. Collect and
 * sweep marches are cached by unique id, so a later state for that army can take its soldier
 * types, previous tile and styles, and a return march removes its entry. Stop undoes every
 * subscription and clears both stores, and Destroy releases them.
 */
using System.Collections.Generic;
using UnityEngine;
using Civilization;
using Civilization.GameLogic.Net;
using Civilization.Core.Net;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Core.Var;
using Civilization.GameLogic.Xml;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    public class FightArmyStateService : BaseService
    {
        private MyMarchingRecord mMyMarchRecord;
        private OtherMarchingRecord mOtherRecord;
        /// <summary>
        /// Server record of army positions on the grid. It feeds InitArmyState at start and
        /// OnOutSideRecordChanged for added rows.
        /// </summary>
        private ArmyPosRecord mArmyPosRecord;
        /// <summary>
        /// Collect and sweep marches keyed by uniqueId, holding at most one entry per id. It is
        /// searched linearly by TryGetMarchInfo.
        /// </summary>
        private List<MarchInfo> worldMarchInfo;
        
        public FightArmyStateService()
        { }


        public override bool Create()
        {
            if (base.Create())
            {
                mArmyPosRecord = new ArmyPosRecord();
                worldMarchInfo = new List<MarchInfo>();
                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                API.Event.Add(EventDefine.Fight_Result, OnMarchFightResultHandler);
                API.Event.Add(EventDefine.March_Create, OnCreateMarchHandler);
                API.Event.Add(EventDefine.March_Update, OnCreateMarchHandler);
                // The callback is registered before QueryData, so rows added by the query arrive
                // through OnOutSideRecordChanged. InitArmyState then covers rows already present
                // in Data.
                mArmyPosRecord.RegistCallback(OnOutSideRecordChanged);
                mArmyPosRecord.QueryData();
                InitArmyState();
                return true;
            }

            return false;
        }

        public override bool Stop()
        {
            if(base.Stop())
            {
                API.Event.Remove(EventDefine.Fight_Result, OnMarchFightResultHandler);
                API.Event.Remove(EventDefine.March_Create, OnCreateMarchHandler);
                API.Event.Remove(EventDefine.March_Update, OnCreateMarchHandler);
                mArmyPosRecord.UnRegistCallback(OnOutSideRecordChanged);
                mArmyPosRecord.Clear();
                worldMarchInfo.Clear();
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if(base.Destroy())
            {
                mArmyPosRecord.Destory();
                mArmyPosRecord = null;
                worldMarchInfo = null;
                return true;
            }

            return false;
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                Stop();
                Start();
                return true;
            }

            return false;
        }

        
        /// <summary>
        /// Does nothing unless ArmyInfoService is running. Each unexpired row starts as a Draw,
        /// which CreateWorldFightState may turn into NoFight based on the grid state.
        /// </summary>
        void InitArmyState()
        {
            if(mArmyPosRecord != null && mArmyPosRecord.Data != null && API.DataService.StateRunning<ArmyInfoService>())
            {
                for(int i = 0; i < mArmyPosRecord.Data.Count; i++)
                {
                    ArmyPos curArmyPos = mArmyPosRecord.Data[i];
                    if(curArmyPos != null)
                    {
                        long curTime = API.GameTime.GetServerTimestamp;
                        if(curArmyPos.lEndTime > curTime)
                        {
                            // The style flag is true when the army UID is not among the player's
                            // own armies.
                            bool bEuroStyle = API.DataService.Get<ArmyInfoService>().GetArmyInfoByUID(curArmyPos.strArmyUID) == null;
                            CreateWorldFightState(curArmyPos.strArmyUID, curArmyPos.nPosX, curArmyPos.nPosY, FightResultType.Draw, WorldFightState.ShowEffectType.Draw, curArmyPos.State, bEuroStyle);
                        }
                    }
                }
            }
        }

        void CreateWorldFightState(string armyId, int x, int y, FightResultType result, WorldFightState.ShowEffectType effectType, ArmyStateOnGrid armyStateOnGrid, bool bEuroStyle)
        {
            // Gathering, search, defend and training states, and every state from marsh gas
            // collect upward, ignore the passed result. They always show NoFight with the EndDraw
            // effect.
            if(armyStateOnGrid == ArmyStateOnGrid.GRID_STATUS_COLLECT || armyStateOnGrid == ArmyStateOnGrid.GRID_STATUS_SALVAGE ||
                armyStateOnGrid == ArmyStateOnGrid.GRID_STATUS_SEARCH || armyStateOnGrid == ArmyStateOnGrid.GRID_STATUS_SEC_DEFEND ||
                armyStateOnGrid == ArmyStateOnGrid.GRID_STATUS_TRAIN || armyStateOnGrid >= ArmyStateOnGrid.GRID_STATUS_MARSH_GAS_COLLECT)
            {
                result = FightResultType.NoFight;
                effectType = WorldFightState.ShowEffectType.EndDraw;
            }
            WorldFightState state = new WorldFightState();
            state.armyId = armyId;
            state.x = x;
            state.y = y;
            long security = API.GameTime.GetServerTimestamp;
            state.fightResult = result;
            state.effectType = effectType;
            state.bEuroStyle = bEuroStyle;

            MarchInfo foundMarchInfo = null;
            // A cached march for the same army enriches the state before it is sent. Without one,
            // the state keeps only the basic fields set above.
            if (TryGetMarchInfo(armyId, ref foundMarchInfo))
            {
                UpdateState(state, foundMarchInfo);
            }

            VarStore vParams = VarStore.CreateVarStore();
            vParams.AddObject(state);
            API.Event.Send(EventDefine.Fight_Result_Show_Effect, vParams);
        }

        /// <summary>
        /// Returns the first entry whose uniqueId equals armyId. On a miss, marchInfo is left as
        /// passed in.
        /// </summary>
        bool TryGetMarchInfo(string armyId, ref MarchInfo marchInfo)
        {
            if(worldMarchInfo != null)
            {
                for(int i = 0; i < worldMarchInfo.Count; i++)
                {
                    if(worldMarchInfo[i].uniqueId == armyId)
                    {
                        marchInfo = worldMarchInfo[i];
                        return true;
                    }
                }
            }
            return false;
        }

        void UpdateState(WorldFightState state, MarchInfo info)
        {
            if (state != null && info != null)
            {
                state.soldierTypes = info.soldierTypes;
                // Soldier types are copied whenever a march exists. The rest needs at least two
                // path points and a loaded tile map.
                if (info.points != null && info.points.Length >= 2)
                {
                    if(WorldMapManager.Instance != null && WorldMapManager.Instance.TileMap != null)
                    {
                        // Uses the second-to-last path point as the previous position. With 5
                        // points, index 3 is converted to a UI position.
                        int idx = info.points.Length - 2;
                        Vector2 tilePos = info.points[idx];
                        state.prevPos = WorldMapManager.Instance.TileMap.GetUIPosByData((int)tilePos.x, (int)tilePos.y);
                        state.boatStyle = info.boatStyle;
                        state.boatLv = info.boatLv;
                        state.marchStyle = info.marchStyleID;
                        state.marchLv = info.marchStyleLv;                    
                        // Replaces the flag passed by the caller: it is true when the march
                        // belongs to a player other than the current role.
                        state.bEuroStyle = (info.playerName != API.Role.Name);
                    }
                }
            }
        }

        void OnMarchFightResultHandler(ObjectEvent oEvent)
        {
            VarStore vStore = oEvent.data;
            // Values are read in the order the event wrote them. The type, base and config fields
            // are read so that the UID and style flag come from the right positions.
            FightResultType nFightResult = (FightResultType)vStore.GetInt();
            int nPosTileX = vStore.GetInt();
            int nPosTileY = vStore.GetInt(); 
            int dataType = vStore.GetInt();            
            int baseId = vStore.GetInt();
            string configId = vStore.GetString();
            string strUID = vStore.GetString();
            bool bEuroStyle = vStore.GetBool();
            // Only Draw, Win and Failure produce a state. Any other result is ignored.
            if (nFightResult == FightResultType.Draw)
            {
                CreateWorldFightState(strUID, nPosTileX, nPosTileY, nFightResult, WorldFightState.ShowEffectType.Draw, ArmyStateOnGrid.GRID_STATUS_NULL, bEuroStyle);
            }
            else if (nFightResult == FightResultType.Win)
            {
                CreateWorldFightState(strUID, nPosTileX, nPosTileY, nFightResult, WorldFightState.ShowEffectType.Win, ArmyStateOnGrid.GRID_STATUS_NULL, bEuroStyle);
            }
            else if(nFightResult == FightResultType.Failure)
            {
                CreateWorldFightState(strUID, nPosTileX, nPosTileY, nFightResult, WorldFightState.ShowEffectType.Failure, ArmyStateOnGrid.GRID_STATUS_NULL, bEuroStyle);
            }            
        }

        /// <summary>
        /// Subscribed to both March_Create and March_Update, so an update for a cached collect or
        /// sweep march does not replace the stored object.
        /// </summary>
        void OnCreateMarchHandler(ObjectEvent oEvent)
        {
            MarchInfo info = oEvent.data.GetObject(0) as MarchInfo;
            if(info != null)
            {
                if(info.eventType == MarchType.PURPOSE_TYPE_RETURN)
                {
                    // The return state is built before the cache entry is removed, so UpdateState
                    // can still use the outgoing march's data.
                    CreateWorldFightState(info.uniqueId, (int)info.startDataPos.x, (int)info.startDataPos.y, FightResultType.NULL, WorldFightState.ShowEffectType.EndDraw, ArmyStateOnGrid.GRID_STATUS_NULL, info.playerName != API.Role.Name);
                    MarchInfo foundInfo = null;
                    if(TryGetMarchInfo(info.uniqueId, ref foundInfo))
                    {
                        worldMarchInfo.Remove(foundInfo);
                    }
                }
                else if(info.eventType == Civilization.GameLogic.ServerData.MarchType.PURPOSE_TYPE_COLLECT || info.eventType == Civilization.GameLogic.ServerData.MarchType.PURPOSE_TYPE_SWEEP)
                {
                    MarchInfo foundInfo = null;
                    if (!TryGetMarchInfo(info.uniqueId, ref foundInfo))
                    {
                        worldMarchInfo.Add(info);
                    }
                }
            }            
        }

        /// <summary>
        /// Reacts only to added rows that have not yet ended and are in the battle state. Other
        /// record modes and states are ignored.
        /// </summary>
        void OnOutSideRecordChanged(RecordMode mode, Record<ArmyPos> record, ArmyPos item, int row)
        {
            if(mode == RecordMode.ADD && item != null)
            {
                long curTime = API.GameTime.GetServerTimestamp;
                if (item.lEndTime > curTime)
                {
                    if(API.DataService.StateRunning<ArmyInfoService>() && item.State == ArmyStateOnGrid.GRID_STATUS_BATTLE)
                    {
                        bool bEuroStyle = API.DataService.Get<ArmyInfoService>().GetArmyInfoByUID(item.strArmyUID) == null;
                        CreateWorldFightState(item.strArmyUID, item.nPosX, item.nPosY, FightResultType.Draw, WorldFightState.ShowEffectType.Draw, item.State, bEuroStyle);
                    }                                        
                }
            }
        }
        
    }
}
