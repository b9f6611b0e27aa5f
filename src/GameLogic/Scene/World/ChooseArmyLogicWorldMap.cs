/*
 * Turns the army and march type chosen on the world map into a march request. OnSendChooseArmy
 * reads its inputs from the VarStore in a fixed order and lays out the request according to the
 * march type. It refuses the march when the path is blocked, or when a build of another alliance
 * stands in the army's return area outside new-player protection; otherwise it appends the path
 * tiles. Alliance transports go to MarchTransPortService, every other type is sent as a custom map
 * message, and each refusal shows a system text instead.
 */
using System.Collections.Generic;

using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch;
using Civilization.Launch.Define;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.Scene.World
{
    /// <summary>
    /// 世界地图选择军队
    /// </summary>
    public class ChooseArmyLogicWorldMap : ChooseArmyLogicBase
    {
        public ChooseArmyLogicWorldMap(VarStore varStore)
            : base(varStore)
        {
        }

        public override void OnSendChooseArmy(VarStore varStore)
        {
            if (varStore == null || data == null)
            {
                return;
            }
            int index = 0;
            // Read order is army item, march type, army count, then any type-specific values; the
            // caller must pack them the same way.
            ArmyItem armyItem = varStore.GetObject(index++) as ArmyItem;
            MarchT = (MarchType)varStore.GetInt(index++);
            int armyCount = varStore.GetInt(index++);

            if (armyItem != null && armyItem.army != null && armyItem.areaList != null)
            {
                int fromX = armyItem.army.nReturnX;
                int fromY = armyItem.army.nReturnY;

                VarStore request = VarStore.CreateVarStore();

                switch (MarchT)
                {
                    case MarchType.PURPOSE_TYPE_ALLIANCETRANSPORT:
                        // Alliance transport requests carry the army UID, the number of ids and
                        // each 64-bit id, with no march type or army count.
                        List<long> list = varStore.GetObject(index++) as List<long>;
                        request.AddString(armyItem.army.strUID);
                        request.AddInt(list.Count);
                        for (int s = 0; s < list.Count; s++)
                        {
                            request.AddInt64(list[s]);
                        }
                        break;
                    case MarchType.PURPOSE_TYPE_TRAIN:
                        // Training reads two more values after the army count and appends them
                        // after the common fields.
                        int trainType = varStore.GetInt(index++);
                        int trainTime = varStore.GetInt(index++);
                        request.AddInt(3);
                        request.AddString(armyItem.army.strUID);
                        request.AddInt((int)MarchT);
                        request.AddInt(armyCount);
                        request.AddInt(trainType);
                        request.AddInt(trainTime);
                        break;
                    default:
                        // Training and the default case write the same leading fields in the same
                        // order.
                        request.AddInt(3);
                        request.AddString(armyItem.army.strUID);
                        request.AddInt((int)MarchT);
                        request.AddInt(armyCount);
                        break;
                }

                IntVector2 endTile = new IntVector2(TargetX, TargetY);

                // Only CanReach == 1 lets the request go out; any other value shows the
                // path-blocked text.
                if (armyItem.CanReach == 1)
                {
                    // The check uses the build at the centre of the area holding nReturnX,
                    // nReturnY, not the target.
                    Area area = WorldMapManager.Instance.GetArea(fromX, fromY);
                    if (area != null)
                    {
                        WorldBuildInfo info =
                            WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)area.center.x, (ushort)area.center.y);
                        if (info != null)
                        {
                            // Builds of the player's own alliance are never blocked.
                            if (!info.AllianceName.Equals(API.Role.GuildName))
                            {
                                List<LandType> list = null;
                                AncientCountrySerializer serializer =
                                    API.Serial.GetXmlSerializer<AncientCountrySerializer>(string.Empty);

                                int areaId = WorldMapManager.Instance.GetAreaId(info.ServerX, info.ServerY);
                                int proId = WorldMapManager.Instance.GetRegionProvinceId(areaId);
                                if (serializer != null)
                                {
                                    serializer.GetLandType(proId, ref list);
                                }

                                // Blocked unless the new-player protection switch is on and the
                                // province's land types include NewPlayer; a missing serializer
                                // leaves list null, which also blocks.
                                if (!API.GameFunc
                            .GetUpdateModuleGameFuncSate(GameFuncSwitch.SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_NEWPLAYERPROTECT)
                                    || list == null || !list.Contains(LandType.NewPlayer))
                                {
                                    API.CommonUI.ShowSystemText(
                                        API.Text.GetUIString("UI_CantAttack_Fort"),
                                        Lanuch.SystemText.SystemType.Text);
                                    return;
                                }
                            }
                        }
                    }
                    // The count is twice the tile count because each tile adds x and y; three
                    // tiles give 6, then x1, y1, x2, y2, x3, y3.
                    request.AddInt(armyItem.areaList.Count * 2);
                    for (int i = 0; i < armyItem.areaList.Count; i++)
                    {
                        IntVector2 itemTile = armyItem.areaList[i];
                        request.AddInt(itemTile.x);
                        request.AddInt(itemTile.y);
                    }

                    if (MarchT == MarchType.PURPOSE_TYPE_ALLIANCETRANSPORT)
                    {
                        //允许跨格子 发送请求
                        if (API.DataService.StateRunning<Service.MarchTransPortService>())
                        {
                            // Only reached while the transport service is running; otherwise
                            // nothing is sent and no text is shown.
                            Service.MarchTransPortService MarchTransPortDataService =
                                API.DataService.Get<Service.MarchTransPortService>();
                            if (MarchTransPortDataService != null)
                            {
                                MarchTransPortDataService.TransPort(request);
                            }
                        }
                    }
                    else
                    {
                        //参数，部队列表个数 ，具体行军路线
                        Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_MAP, request);
                    }
                }
                else
                {
                    API.CommonUI.ShowSystemText(
                        API.Text.GetUIString("ChooseArmyPanel_PathBlock"), Lanuch.SystemText.SystemType.Text);
                }
            }
            else
            {
                // Shown when the army item, its army or its area list is missing.
                API.CommonUI.ShowSystemText(
                        API.Text.GetSysString("logic_error", 102), Lanuch.SystemText.SystemType.Text);
            }
        }

        public override void Destroy()
        {
            data.Destroy();
        }
    }
}
