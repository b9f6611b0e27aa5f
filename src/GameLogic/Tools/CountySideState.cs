/*
 * Keeps a 256x256 county overlay texture. Areas listed as cleared by the fog service are written
 * transparent, and areas whose parent is one of the fog service's city regions are written in a
 * semi-transparent brown. Start subscribes to fog, region-state and main-city-position changes:
 * the local-load event rebuilds at once, the other region changes and city moves queue the full
 * rebuild in SetState through API.NextFrame, and a fog init event patches only the newly unlocked
 * counties. The show flag gates all drawing; Hide wipes the texture and Show repaints it.
 */
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.Launch.Event;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Civilization.Core.Var;
using Civilization.Launch.Helpers;

namespace Civilization.GameLogic.Tools
{
    public class CountySideState : BaseAutoCreateState
    {
        /// <summary>
        /// Set to the most recently constructed instance and never reset here.
        /// </summary>
        public static CountySideState ins = null;

        /// <summary>
        /// 地图数据
        /// </summary>
        private TileMapData mapData;

        /// <summary>
        /// While false, SetState and fog-init patches skip drawing entirely.
        /// </summary>
        private bool show = true;

        /// <summary>
        /// Alpha 0.3, used by SetFogState for areas that belong to a city region.
        /// </summary>
        private readonly Color color = new Color(0.49411765f, 0.42352942f, 0.3254902f, 0.3f);

        /// <summary>
        /// Scratch set filled from one fog-init event and emptied right after that batch is
        /// written.
        /// </summary>
        private HashSet<ushort> waitCountyIds = new HashSet<ushort>();

        public CountySideState() : base(256, 256)
        {
            ins = this;
        }

        public override void Start()
        {
            // Every subscription here has a matching removal in Stop, which Destroy calls.
            API.Event.Add(EventDefine.FogWarStateChange, OnFogWarStateChange);
            API.Event.Add(EventDefine.Region_State_Local_Load_Complete, OnLoadLocalCompleteRegionState);
            API.Event.Add(EventDefine.Region_State_All_Change, OnRegionStateChange);
            API.Event.Add(EventDefine.Region_State_Change, OnRegionStateChange);
            API.Event.Add(EventDefine.Region_Relation_State_Change, OnRegionStateChange);
            API.Role.BindProp("MainCityPos", OnMainCityPosChange, false);
        }

        public override void Stop()
        {
            API.Event.Remove(EventDefine.FogWarStateChange, OnFogWarStateChange);
            API.Event.Remove(EventDefine.Region_State_Local_Load_Complete, OnLoadLocalCompleteRegionState);
            API.Event.Remove(EventDefine.Region_State_All_Change, OnRegionStateChange);
            API.Event.Remove(EventDefine.Region_State_Change, OnRegionStateChange);
            API.Event.Remove(EventDefine.Region_Relation_State_Change, OnRegionStateChange);
            API.Role.UnBindProp("MainCityPos", OnMainCityPosChange);
        }

        /// <summary>
        /// Queues the full rebuild through API.NextFrame instead of running it inside the property
        /// callback.
        /// </summary>
        private void OnMainCityPosChange()
        {
            API.NextFrame.Add(1, OnNextUpdateState);
        }

        /// <summary>
        /// The local load completing rebuilds immediately rather than waiting a frame.
        /// </summary>
        private void OnLoadLocalCompleteRegionState(ObjectEvent oEvent)
        {
            SetState();
        }

        private void OnRegionStateChange(ObjectEvent oEvent)
        {
            API.NextFrame.Add(1, OnNextUpdateState);
        }

        private void OnNextUpdateState(VarStore varStore)
        {
            SetState();
        }

        /// <summary>
        /// Payload layout: a bool isInit at index 0, then a HashSet&lt;UnlockFogAreaInfo&gt; at
        /// index 1. Only init events are handled here, and only while shown.
        /// </summary>
        private void OnFogWarStateChange(ObjectEvent oEvent)
        {
            if (oEvent.data != null)
            {
                int index = 0;
                bool isInit = oEvent.data.GetBool(index++);
                if (isInit && show)
                {
                    FogWarService fw = API.DataService.Get<FogWarService>();
                    HashSet<UnlockFogAreaInfo> list = oEvent.data.GetObject(index++) as HashSet<UnlockFogAreaInfo>;
                    if (list != null && list.Count > 0)
                    {
                        foreach (var item in list)
                        {
                            int type = item.nType;
                            ushort uAreaId = item.sAreaID;
                            // Only entries with nType 1 are used; a county is skipped when its
                            // province is in the fog service's mFogCityRegion, otherwise it is
                            // collected for clearing.
                            if (type == 1)
                            {
                                // The province id comes back as an int and is cast to ushort for
                                // the set lookup.
                                int provinceid = WorldMapManager.Instance.GetRegionProvinceId(item.sAreaID);
                                if (fw != null && fw.mFogCityRegion != null && fw.mFogCityRegion.Contains((ushort)provinceid))
                                {
                                    continue;
                                }
                                else
                                {
                                    waitCountyIds.Add(uAreaId);
                                }
                            }
                        }
                        // SetFogState adds the collected counties as clear and re-adds the
                        // city-region color for every qualifying region state, then the whole
                        // batch is written with a single Apply.
                        MapTools.UnitMap unitMap = MapTools.UnitMap.CreateMap();
                        SetFogState(ref unitMap, waitCountyIds);
                        SetTextureState(unitMap.datas);
                        // Emptied after use so the next init event starts with no leftover ids.
                        waitCountyIds.Clear();
                        unitMap.Destroy();
                    }
                }
            }
        }

        public override void Destroy()
        {
            Stop();
            base.Destroy();
        }

        public void UpdateState()
        {
            SetState();
        }

        /// <summary>
        /// Takes mapData lazily from the first TileMap the first time it is needed; logs and
        /// returns null while no map is loaded.
        /// </summary>
        private List<Area> GetAreaListByRegionId(ushort fRegionId)
        {
            if (mapData == null && TileMap.list != null && TileMap.list.Count > 0)
            {
                mapData = TileMap.list[0].mapData;
            }
            if (mapData == null)
            {
                LogHelper.LogError("GetAreaListByRegionId map data is null!!!!!!!");
                return null;
            }
            return mapData.GetSubRegionAreas(fRegionId);
        }

        /// <summary>
        /// Shares the lazy mapData caching with GetAreaListByRegionId and looks the area up by its
        /// index.
        /// </summary>
        private Area GetArea(ushort Area)
        {
            if (mapData == null && TileMap.list != null && TileMap.list.Count > 0)
            {
                mapData = TileMap.list[0].mapData;
            }
            if (mapData == null)
            {
                LogHelper.LogError("GetAreaListByRegionId map data is null!!!!!!!");
                return null;
            }
            return mapData.GetAreaByIndex(Area);
        }

        /// <summary>
        /// Wipes all 256x256 pixels to DefaultColorClear, then, if the fog service is running,
        /// writes the cleared regions and city-region colors plus ids 63000 and 0 as clear. The
        /// wipe is uploaded only by the Apply on the last entry of that batch.
        /// </summary>
        private void SetState()
        {
            if (texture != null && show)
            {
                texture.SetPixels32(0, 0, 256, 256, API.MapTools.DefaultColorClear);
                if (API.DataService.StateRunning<FogWarService>())
                {
                    HashSet<ushort> list = API.DataService.Get<FogWarService>().GetClearRegionWithoutProvince();
                    MapTools.UnitMap unitMap = MapTools.UnitMap.CreateMap();
                    SetFogState(ref unitMap, list);
                    unitMap.AddUnit(63000, Color.clear);
                    unitMap.AddUnit(0, Color.clear);
                    SetTextureState(unitMap.datas);
                    LogHelper.Log("CountySideState::SetState unitMap.datas count = " + unitMap.datas.Count);
                    unitMap.Destroy();
                }
            }
        }

        /// <summary>
        /// Every id except 0 is added as clear; then each region state with a nonzero AreaID whose
        /// area's parent is among GetAllCityRegion gets the brown overlay color. This needs both
        /// WorldRegionService and FogWarService to be available.
        /// </summary>
        private void SetFogState(ref MapTools.UnitMap unitMap, HashSet<ushort> clearareaIds)
        {
            foreach (var item in clearareaIds)
            {
                if (item == 0)
                {
                    continue;
                }
                unitMap.AddUnit(item, Color.clear);
            }
            Dictionary<int, RegionState> regionStates = API.DataService.Get<WorldRegionService>().mRegionStates;
            FogWarService fog = API.DataService.Get<FogWarService>();
            HashSet<ushort> list = fog.GetAllCityRegion();
            if (regionStates != null)
            {
                foreach (var item in regionStates.Values)
                {
                    if (item.AreaID == 0)
                    {
                        continue;
                    }
                    Area area = GetArea((ushort)item.AreaID);
                    // The test is on the area's parent, so all areas under one city region share
                    // the overlay.
                    if (area != null && list.Contains(area.parent))
                    {
                        unitMap.AddUnit(item.AreaID, color);
                    }
                }
            }
        }

        /// <summary>
        /// Repaints only when the overlay was hidden; a second Show does nothing.
        /// </summary>
        public void Show()
        {
            if (!show)
            {
                show = true;
                SetState();
            }
        }

        /// <summary>
        /// Wipes and uploads immediately and expects the texture to exist, since it is used without
        /// a null check.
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
