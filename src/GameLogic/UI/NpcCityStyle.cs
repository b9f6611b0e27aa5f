/*
 * Decides whether an NPC city tile gets a move-city button on top of TileNoneStyle's buttons. The
 * decision uses the tile's city type, its ownership, region land types loaded through
 * AncientCountrySerializer, and the player's ancient id. Either of two rules is enough to show the
 * button, and with no tile info only layout runs.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.Serializer;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Assertions;
using UnityEngine.Audio;
using UnityEngine.Playables;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Civilization.GameLogic.UI
{
    public class NpcCityStyle : TileNoneStyle
    {
        protected Button mMoveCity;

        public NpcCityStyle(RedeployPanel parent, GameObject template, RedeployButtonSerializer Ser) : base(parent, template, Ser)
        {
            base.showType = RedeployPanel.ShowButtonType.NPC_City;
        }

        public override void Create(VarStore varStore)
        {
            base.Create(varStore);
            AncientCountrySerializer xmlSerializer = API.Serial.GetXmlSerializer<AncientCountrySerializer>(string.Empty);
            if (this.mTileInfo != null)
            {
                AncientCountrySerializer xmlSerializer2 = API.Serial.GetXmlSerializer<AncientCountrySerializer>(string.Empty);
                List<LandType> list = new List<LandType>();
                AncientCountryInfo ancientCountryInfo = null;
                int areaId = WorldMapManager.Instance.GetAreaId(this.mTileInfo.ServerX, this.mTileInfo.ServerY);
                int regionProvinceId = WorldMapManager.Instance.GetRegionProvinceId(areaId);
                if (xmlSerializer2 != null)
                {
                    ancientCountryInfo = xmlSerializer2.GetLandType(regionProvinceId, ref list);
                }
                // flag becomes true if either rule below holds. Neither rule sets it back to
                // false.
                bool flag = false;
                // New-player rule: the protect switch is on, the region lists NewPlayer, the city
                // type falls between C_0 and C_1 in enum order, and the region's ancient ids
                // include the player's.
                if (API.GameFunc.GetUpdateModuleGameFuncSate(GameFuncSwitch.SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_NEWPLAYERPROTECT) && xmlSerializer != null && list.Contains(LandType.NewPlayer) && this.mTileInfo.CityType >= CityType.CONF_CITY_TYPE_C_0 && this.mTileInfo.CityType <= CityType.CONF_CITY_TYPE_C_1 && ancientCountryInfo != null && ancientCountryInfo.AncientID.Contains(API.Role.AncientID))
                {
                    flag = true;
                }
                // Open-land rule: the city is exactly C_0 or C_1, WorldRegionService is running,
                // the tile is unowned, bGoTchrough passes for the tile, and the region is not
                // NewLand.
                if (this.mTileInfo.CityType == CityType.CONF_CITY_TYPE_C_0 || this.mTileInfo.CityType == CityType.CONF_CITY_TYPE_C_1)
                {
                    if (API.DataService.StateRunning<WorldRegionService>() && this.mTileInfo.Adscription == TileAds.GRID_BELONG_NULL && API.DataService.Get<WorldRegionService>().bGoTchrough(this.mTileInfo.ServerX, this.mTileInfo.ServerY) && !list.Contains(LandType.NewLand))
                    {
                        flag = true;
                    }
                }
                // Either rule is enough. For example, an unowned C_0 tile outside a NewLand region
                // that passes bGoTchrough gets the button even when the new-player switch is off.
                if (flag)
                {
                    this.mMoveCity = CreateButton(RedeployStyle.RedeployButtonStyle.MoveCity, new UnityEngine.Events.UnityAction(this.mParent.OnClickMoveCity));
                }
            }
            base.SetPostion();
        }

        public bool InNewbie()
        {
            return true;
        }

        public override void Hide()
        {
            base.Hide();
        }
    }
}
