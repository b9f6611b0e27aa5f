/*
 * Defines two state textures. WorldFogState keeps a 256x256 fog texture: a full rebuild fills it
 * with DefaultProvinceSideFog and clears the parent super-region of every cleared area of type S,
 * while fog events patch it, with an init batch clearing the area ids of type-0 entries and a
 * single unlock writing white. WorldState loads a big-province texture asynchronously and, once it
 * arrives, paints each alliance city color onto it by id.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.Launch.Event;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Civilization.GameLogic.Tools
{
    public class WorldFogState : BaseAutoCreateState
    {
        private List<ushort> provinceIds = new List<ushort>();

        public WorldFogState() : base(256, 256)
        {

        }

        public override void Start()
        {
            API.Event.Add(EventDefine.FogWarStateChange, OnFogWarStateChange);
        }

        public override void Stop()
        {
            API.Event.Remove(EventDefine.FogWarStateChange, OnFogWarStateChange);
        }

        public override void Destroy()
        {
            Stop();
            base.Destroy();
        }

        /// <summary>
        /// Payload: a bool at index 0. When it is true, index 1 holds a HashSet of unlock infos;
        /// when false, index 1 holds a single UnlockFogAreaInfo.
        /// </summary>
        private void OnFogWarStateChange(ObjectEvent oEvent)
        {
            if (oEvent.data != null)
            {
                int index = 0;
                bool isInit = oEvent.data.GetBool(index++);
                if (isInit)
                {
                    HashSet<UnlockFogAreaInfo> list = oEvent.data.GetObject(index++) as HashSet<UnlockFogAreaInfo>;
                    if (list != null && list.Count > 0)
                    {
                        MapTools.UnitMap unitMap = MapTools.UnitMap.CreateMap();
                        foreach (var item in list)
                        {
                            // Only nType 0 entries are cleared here; CountySideState handles nType
                            // 1 from the same event.
                            if (item != null && item.nType == 0)
                            {
                                unitMap.AddUnit(item.sAreaID, Color.clear);
                            }
                        }
                        SetTextureState(unitMap.datas);
                        unitMap.Destroy();
                    }
                }
                else
                {
                    UnlockFogAreaInfo areaInfo = oEvent.data.GetObject(index++) as UnlockFogAreaInfo;
                    if (areaInfo != null)
                    {
                        MapTools.UnitMap unitMap = MapTools.UnitMap.CreateMap();
                        // A single unlock writes white rather than clear, unlike the init batch.
                        unitMap.AddUnit(areaInfo.sAreaID, Color.white);
                        SetTextureState(unitMap.datas);
                        unitMap.Destroy();
                    }
                }
            }
        }

        public void UpdateState()
        {
            SetState();
        }

        /// <summary>
        /// Needs at least one TileMap in TileMap.list, because index 0 is read without a check. It
        /// writes id 0 as clear and id 63005 with ProvinceFogSuperRegionSide. When the fog service
        /// is not running, the fill is set but not uploaded here.
        /// </summary>
        private void SetState()
        {
            if (texture != null)
            {
                texture.SetPixels32(0, 0, 256, 256, API.MapTools.DefaultProvinceSideFog);
                if (API.DataService.StateRunning<FogWarService>())
                {
                    MapTools.UnitMap unitMap = MapTools.UnitMap.CreateMap();
                    HashSet<ushort> list = API.DataService.Get<FogWarService>().GetAllClearRegion();
                    RegionClass regionClass = TileMap.list[0].GetRegionClass();
                    foreach (var areaId in list)
                    {
                        Area area = TileMap.list[0].mapData.GetAreaByIndex(areaId);
                        if (area != null && area.type == AreaType.S)
                        {
                            // The pixel is addressed by the parent super-region id, not the area
                            // id, so every cleared S area under one super-region clears the same
                            // pixel.
                            int superRegion = regionClass.GetAreaParent(areaId);
                            unitMap.AddUnit(superRegion, Color.clear);
                        }
                    }
                    unitMap.AddUnit(0, Color.clear);
                    unitMap.AddUnit(63005, MapTools.ProvinceFogSuperRegionSide);
                    SetTextureState(unitMap.datas);
                    unitMap.Destroy();
                }
            }
        }
    }

    /// <summary>
    /// Wraps a loaded big-province texture that is recolored with alliance city colors; it
    /// subscribes to no events.
    /// </summary>
    public class WorldState : BaseState
    {
        public WorldState() : base()
        {

        }

        public override void Start()
        {

        }

        public override void Stop()
        {

        }

        public override void Destroy()
        {
            base.Destroy();
            Helper.Asset.UnLoadAsset(m_texture);
        }

        public void UpdateState()
        {
            // The asset name is the state-texture path joined with "BigProvinceInfo".
            Helper.Asset.LoadAssetAsync(API.StringHelper.StringBuilder(ResourceDefine.WorldMap_StateTexture, "BigProvinceInfo"), LoadBigProvinceComplete, null);
        }

        /// <summary>
        /// If the asset is not a Texture2D and no texture was set earlier, SetTextureState(id)
        /// finds no texture and skips every write.
        /// </summary>
        private void LoadBigProvinceComplete(UnityEngine.Object oAsset, string strFileName, VarStore varStore)
        {
            Texture2D tex = oAsset as Texture2D;
            SetTexture2d(tex);
            AllianceService alService = API.DataService.Get<AllianceService>();
            if (alService != null)
            {
                Dictionary<ushort, Color> cityColors = alService.AllianceCityColors;
                if (cityColors != null)
                {
                    MapTools.UnitMap unitMap = MapTools.UnitMap.CreateMap();
                    foreach (var item in cityColors)
                    {
                        unitMap.AddUnit(item.Key, item.Value);
                    }
                    SetTextureState(unitMap.datas);
                    unitMap.Destroy();
                }
            }
        }
    }
}
