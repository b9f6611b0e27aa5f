/*
 * Adds an occupation-effect button, and for unowned cities an auto-expedition button, on top of
 * the buttons created by TileNoneStyle. New-player regions can block this. The region's land types
 * come from AncientCountrySerializer through the tile's area and province ids. When the player is
 * not among the region's ancient ids, the base Battle and GroupAttack buttons are removed instead.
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
    public class NpcCitySAStyle : TileNoneStyle
    {
        protected Button mBtnResult;
        protected Button mBtnAutoExpedition;

        public NpcCitySAStyle(RedeployPanel parent, GameObject template, RedeployButtonSerializer Ser) : base(parent, template, Ser)
        {
            base.showType = RedeployPanel.ShowButtonType.NPC_CitySA;
        }

        public override void Create(VarStore varStore)
        {
            base.Create(varStore);
            AncientCountrySerializer xmlSerializer = API.Serial.GetXmlSerializer<AncientCountrySerializer>(string.Empty);
            List<LandType> list = new List<LandType>();
            AncientCountryInfo ancientCountryInfo = null;
            // The tile's server coordinates give the area id, which gives the province id, which
            // is the key for the land-type lookup.
            int areaId = WorldMapManager.Instance.GetAreaId(this.mTileInfo.ServerX, this.mTileInfo.ServerY);
            int regionProvinceId = WorldMapManager.Instance.GetRegionProvinceId(areaId);
            if (xmlSerializer != null)
            {
                ancientCountryInfo = xmlSerializer.GetLandType(regionProvinceId, ref list);
            }
            // flag starts true and is only cleared by the new-player rule. With no build info,
            // neither branch runs and only layout happens.
            bool flag = true;
            if (this.mBuildInfo != null)
            {
                if (!this.mBuildInfo.bSpecialSCity)
                {
                    // If the serializer is missing, the list stays empty and Contains(NewPlayer)
                    // is false, so ancientCountryInfo is not read in that case.
                    if (API.GameFunc.GetUpdateModuleGameFuncSate(GameFuncSwitch.SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_NEWPLAYERPROTECT) && list.Contains(LandType.NewPlayer))
                    {
                        // In a new-player region, with the protect switch on, a non-special city
                        // is blocked when the region lists no ancient ids or does not list the
                        // player's ancient id.
                        if (ancientCountryInfo.AncientID == null || ancientCountryInfo.AncientID.Count <= 0 || !ancientCountryInfo.AncientID.Contains(API.Role.AncientID))
                        {
                            flag = false;
                        }
                    }
                }
                if (flag)
                {
                    this.mBtnResult = CreateButton(RedeployStyle.RedeployButtonStyle.OccupationEffect, new UnityEngine.Events.UnityAction(this.mParent.OnClickCitySOccupationEffect));
                    // Auto-expedition appears only when the city's alliance name is null or empty.
                    if (string.IsNullOrEmpty(this.mBuildInfo.AllianceName))
                    {
                        this.mBtnAutoExpedition = CreateButton(RedeployStyle.RedeployButtonStyle.AutoExpedition, new UnityEngine.Events.UnityAction(this.mParent.OnClickAutoExpedition));
                    }
                }
                else
                {
                    // A blocked city loses the attack buttons the base style created.
                    DestroyButton(RedeployStyle.RedeployButtonStyle.Battle);
                    DestroyButton(RedeployStyle.RedeployButtonStyle.GroupAttack);
                }
            }
            base.SetPostion();
        }

        public override void Hide()
        {
            base.Hide();
        }
    }
}
