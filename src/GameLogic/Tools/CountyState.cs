/*
 * Paints a 256x256 texture with one minimap color per area, taken from each RegionState through
 * MapRelationTools. Full rebuilds in SetState read WorldRegionService's whole table and run on
 * all-region and relation changes, main-city moves and UpdateState. A single Region_State_Change
 * is instead buffered in the regionStates field and flushed as a partial patch one frame later.
 * Rebuilds are gated by show, and Hide wipes the texture.
 */
using Civilization.Core.Event;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.Launch.Event;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Civilization.Launch.Helpers;

namespace Civilization.GameLogic.Tools
{
    public class CountyState : BaseAutoCreateState
    {
        /// <summary>
        /// Pending single-area updates keyed by AreaID, with the newest state winning; emptied
        /// after each flush.
        /// </summary>
        private Dictionary<int, RegionState> regionStates;

        private bool show = true;

        public CountyState() : base(256, 256)
        {
            regionStates = new Dictionary<int, RegionState>();
        }

        public override void Start()
        {
            API.Event.Add(EventDefine.Region_State_Change, OnRegionStateChange);
            API.Event.Add(EventDefine.Region_State_All_Change, OnAllRegionStateChange);
            API.Event.Add(EventDefine.Region_Relation_State_Change, OnAllRegionStateChange);
            API.Role.BindProp("MainCityPos", OnMainCityPosChange, false);
        }

        public override void Stop()
        {
            API.Event.Remove(EventDefine.Region_State_Change, OnRegionStateChange);
            API.Event.Remove(EventDefine.Region_State_All_Change, OnAllRegionStateChange);
            API.Event.Remove(EventDefine.Region_Relation_State_Change, OnAllRegionStateChange);
            API.Role.UnBindProp("MainCityPos", OnMainCityPosChange);
        }

        /// <summary>
        /// Stop runs first so no handler can add to regionStates after it has been set to null.
        /// </summary>
        public override void Destroy()
        {
            Stop();
            base.Destroy();
            if (regionStates != null)
            {
                regionStates.Clear();
                regionStates = null;
            }
        }

        /// <summary>
        /// The payload is read as a RegionState; anything else becomes null and is ignored by
        /// AddRegionState, but a flush is still queued. When the role is not initialised an error
        /// is logged, and the buffered state waits for a flush after Inited.
        /// </summary>
        private void OnRegionStateChange(ObjectEvent oEvent)
        {
            Core.Var.VarStore varStore = oEvent.data;
            if (varStore != null)
            {
                RegionState state = varStore.GetObject() as RegionState;
                AddRegionState(state);
                API.NextFrame.Add(1, OnNextFrameSetState);
                if (API.Role.Inited == false)
                {
                    LogHelper.LogError("CountyState::OnRegionStateChange is null.. mRoleObj is null.", UnityEngine.StackTraceUtility.ExtractStackTrace());
                }
            }
        }

        /// <summary>
        /// Inserts or replaces by AreaID, so several changes to one area within a frame end up as
        /// one pixel write carrying the last state.
        /// </summary>
        private void AddRegionState(RegionState regionState)
        {
            if (regionState != null)
            {

                if (regionStates.ContainsKey(regionState.AreaID) == false)
                {
                    regionStates.Add(regionState.AreaID, regionState);
                }
                else
                {
                    regionStates[regionState.AreaID] = regionState;
                }
            }
        }

        /// <summary>
        /// Flushes only once the role is initialised; otherwise the buffer is kept for a later
        /// flush. A second queued flush finds the buffer already cleared and writes nothing.
        /// </summary>
        private void OnNextFrameSetState(Core.Var.VarStore varStore)
        {
            if (regionStates != null && API.Role.Inited)
            {
                MapTools.UnitMap unitMap = MapTools.UnitMap.CreateMap();
                foreach (var item in regionStates)
                {
                    if (item.Value.AreaID == 0)
                    {
                        continue;
                    }
                    Color color = API.MapRelationTools.GetMinimapColorByRegionState(item.Value);
                    unitMap.AddUnit(item.Value.AreaID, color);
                }

                SetTextureState(unitMap.datas);
                regionStates.Clear();
                unitMap.Destroy();
            }
        }

        private void OnAllRegionStateChange(ObjectEvent oEvent)
        {
            SetState();
        }

        public void UpdateState()
        {
            SetState();
        }

        private void OnMainCityPosChange()
        {
            SetState();
        }

        /// <summary>
        /// Wipes every pixel, colors each area in the service table except AreaID 0, adds id 63000
        /// with RIVERCOLOR, and uploads once through the last entry.
        /// </summary>
        private void SetState()
        {
            if (texture != null && show)
            {
                texture.SetPixels32(0, 0, 256, 256, API.MapTools.DefaultColorClear);
                // This local shadows the regionStates field, so a full rebuild leaves the pending
                // single-area buffer untouched.
                Dictionary<int, RegionState> regionStates = API.DataService.Get<WorldRegionService>().mRegionStates;
                if (regionStates != null)
                {
                    MapTools.UnitMap unitMap = MapTools.UnitMap.CreateMap();
                    foreach (var item in regionStates.Values)
                    {
                        if (item.AreaID == 0)
                        {
                            continue;
                        }
                        Color color = API.MapRelationTools.GetMinimapColorByRegionState(item);
                        unitMap.AddUnit(item.AreaID, color);
                    }
                    unitMap.AddUnit(63000, MapTools.RIVERCOLOR);
                    SetTextureState(unitMap.datas);
                    LogHelper.Log("CountyState::SetState unitMap.datas count = " + unitMap.datas.Count);
                    unitMap.Destroy();
                }
                else
                    LogHelper.LogError("CountyState::SetState regionsStateList is null.");
            }
        }

        public void Show()
        {
            if (!show)
            {
                show = true;
                SetState();
            }
        }

        /// <summary>
        /// Expects the texture to exist, since it is used without a null check.
        /// </summary>
        public void Hide()
        {
            if (show)
            {
                texture.SetPixels32(0, 0, 256, 256, API.MapTools.DefaultColorClear);
                texture.Apply();
                show = false;
            }
        }

    }
}
