/*
 * Loads a prebuilt province index texture asynchronously in UpdateState instead of creating one,
 * then binds it to any materials queued before it arrived. Show walks every sub-region from
 * WorldMapManager, paints each area of the sub-regions that have an alliance city color, and
 * records those sub-regions. Hide repaints only the recorded sub-regions back to lake, unknown or
 * clear and then forgets them. Both need the loaded texture, an AllianceService and a non-null
 * color table; otherwise they change nothing, including the show flag.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.Launch.Delegate;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Civilization.GameLogic.Tools
{
    public class ProvinceState : BaseState
    {
        /// <summary>
        /// Starts hidden, so the first Show paints the alliance colors.
        /// </summary>
        private bool show = false;
        /// <summary>
        /// Sub-regions painted by the last Show, so Hide restores exactly those even if the
        /// alliance colors have changed since.
        /// </summary>
        private HashSet<ushort> shownSubRegions = new HashSet<ushort>();

        public ProvinceState() : base()
        {

        }

        public override void Start()
        {

        }

        public override void Stop()
        {

        }

        public void UpdateState()
        {
            // The asset name is the state-texture path joined with "ProvinceIndexInfo";
            // LoadProvinceComplete receives the result.
            Helper.Asset.LoadAssetAsync(API.StringHelper.StringBuilder(ResourceDefine.WorldMap_StateTexture, "ProvinceIndexInfo"), LoadProvinceComplete, null);
        }

        /// <summary>
        /// The texture comes from the asset loader, so it is released with UnLoadAsset rather than
        /// destroyed.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
            Helper.Asset.UnLoadAsset(m_texture);
        }

        public void Show()
        {
            if (!show && texture != null)
            {
                AllianceService alService = API.DataService.Get<AllianceService>();
                if (alService != null)
                {
                    Dictionary<ushort, Color> cityColors = alService.AllianceCityColors;
                    if (cityColors != null)
                    {
                        MapTools.UnitMap unitMap = MapTools.UnitMap.CreateMap();
                        RegionClass regionClass = WorldMapManager.Instance.GetRegionClass();
                        for (int i = 0; i < regionClass.regions.Count; i++)
                        {
                            RegionType region = regionClass.regions[i];
                            for (int j = 0; j < region.subRegions.Count; j++)
                            {
                                SubRegionType sub = region.subRegions[j];
                                Color color = Color.clear;
                                // Sub-regions without an alliance color are left as they are.
                                if (cityColors.TryGetValue((ushort)sub.id, out color))
                                {
                                    shownSubRegions.Add((ushort)sub.id);
                                    // The area list is used without a null check, so every colored
                                    // sub-region must resolve to a list.
                                    List<Area> areaList = API.MapTools.GetAreaListByRegionId((ushort)sub.id);
                                    for (int k = 0; k < areaList.Count; k++)
                                    {
                                        int id = areaList[k].index;
                                        // Area index 0 is skipped here, as in the other state
                                        // textures.
                                        if (id == 0)
                                        {
                                            continue;
                                        }
                                        unitMap.AddUnit(id, color);
                                    }
                                }
                            }
                        }
                        // Written with one Apply on the last entry; when no sub-region matched,
                        // nothing is written, yet show still becomes true.
                        SetTextureState(unitMap.datas);
                        unitMap.Destroy();
                        show = true;
                    }
                }
            }
        }

        public void Hide()
        {
            if (show && texture != null)
            {
                AllianceService alService = API.DataService.Get<AllianceService>();
                if (alService != null)
                {
                    Dictionary<ushort, Color> cityColors = alService.AllianceCityColors;
                    if (cityColors != null)
                    {
                        MapTools.UnitMap unitMap = MapTools.UnitMap.CreateMap();
                        RegionClass regionClass = WorldMapManager.Instance.GetRegionClass();
                        for (int i = 0; i < regionClass.regions.Count; i++)
                        {
                            RegionType region = regionClass.regions[i];
                            for (int j = 0; j < region.subRegions.Count; j++)
                            {
                                SubRegionType sub = region.subRegions[j];
                                if (shownSubRegions.Contains((ushort)sub.id))
                                {
                                    List<Area> areaList = API.MapTools.GetAreaListByRegionId((ushort)sub.id);
                                    for (int k = 0; k < areaList.Count; k++)
                                    {
                                        Color color = Color.clear;
                                        int id = areaList[k].index;
                                        if (id == 0)
                                        {
                                            continue;
                                        }
                                        // Lake maps to LAKECOLOR and Unknown to UNKNOWCOLOR; every
                                        // other region type goes back to clear.
                                        switch ((TypeOfRegion)sub.type)
                                        {
                                            case TypeOfRegion.Lake:
                                                color = MapTools.LAKECOLOR;
                                                break;
                                            case TypeOfRegion.Unknown:
                                                color = MapTools.UNKNOWCOLOR;
                                                break;
                                        }
                                        unitMap.AddUnit(id, color);
                                    }
                                }
                            }
                        }
                        SetTextureState(unitMap.datas);
                        unitMap.Destroy();
                        // Forgotten once restored, so the next Hide touches nothing until Show
                        // records again.
                        shownSubRegions.Clear();
                        show = false;
                    }
                }
            }
        }

        /// <summary>
        /// A null or non-Texture2D asset becomes null, which SetTexture2d ignores;
        /// SetMaterialLoaded then finds no texture and the queued materials stay queued.
        /// </summary>
        private void LoadProvinceComplete(UnityEngine.Object oAsset, string strFileName, VarStore varStore)
        {
            Texture2D tex = oAsset as Texture2D;
            SetTexture2d(tex);
            SetMaterialLoaded();
        }
    }
}
