/*
 * Drives the alliance transport panel for one army. It opens the panel with the army and the
 * general that leads it. When the panel asks to initialise, it works out how much of each resource
 * and reserve troop type can be sent to a target tile. Two asynchronous replies feed that figure
 * and can arrive in either order: the player's own stock plus the city's reserves, reached through
 * the transport-limit callback, and the target's remaining room, from a union server message. The
 * fields lCrop through lCavalry and bFlag are shared by both paths; the first reply seeds the
 * fields, and the second lowers them to the smaller value and shows them. Closing, from the close
 * event or the confirm button, also closes the army chooser and restores the main panel.
 */
using ClientNet;
using ClientNet.VirtualObejct;
using System.Collections.Generic;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Scene;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Net;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.Event;
using Civilization.Core.Event;
using Civilization.Launch.Event;
using System.Text;
using Civilization.Lanuch;
using Civilization.Lanuch.Serializer;


namespace Civilization.GameLogic.Service
{
    public class AllianceTransportPanelService : BaseService
    {
        /// <summary>
        /// Set in Start and cleared in Stop; every panel update checks it for null, because server
        /// replies can arrive after the panel is hidden.
        /// </summary>
        private AllianceTransportPanel mPanel;
        /// <summary>
        /// Army taken from object 1 of the start store; its army record supplies the general UID,
        /// the army UID for the transport limit query and the city UID for the reserve troops.
        /// </summary>
        private ArmyItem mArmyInfo = null;
        /// <summary>
        /// Target data coordinates read from ints 3 and 4 of the start store and sent with the
        /// resource query.
        /// </summary>
        private int nDatax;
        private int nDatay;

        /// <summary>
        /// Working amount for each resource and reserve troop type; once both replies are in, each
        /// holds the smaller of what the player owns and what the target still has room for.
        /// </summary>
        private long lInfantry;
        private long lArcher;
        private long lCavalry;
        private long lCrop;
        private long lWood;
        private long lMetal;
        private long lStone;

        /// <summary>
        /// False until the first of the two replies after an init click has stored its values;
        /// while true, incoming values are clamped against the stored ones instead of replacing
        /// them.
        /// </summary>
        private bool bFlag = false;

        public AllianceTransportPanelService() : base()
        {
        }

        /// <summary>
        /// The union handler is registered for the service's whole lifetime and removed only in
        /// Destroy, so replies can still arrive while the service is stopped.
        /// </summary>
        public override bool Create()
        {
            if (base.Create())
            {
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_UNION, OnUnionHandler);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Expects a non-null store whose object 1 is an ArmyItem, with ints at 3 and 4. The
        /// general is appended to that same store before the panel is shown, so the panel receives
        /// it along with the caller's values. If GeneralInfoService is not running, the appended
        /// value is null.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                mArmyInfo = varStore.GetObject(1) as ArmyItem;
                nDatax = varStore.GetInt(3);
                nDatay = varStore.GetInt(4);

                varStore.AddObject(GetGeneral(mArmyInfo.army.generalUID));
                mPanel = Helper.GUI.ShowPanel<AllianceTransportPanel>(varStore);
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.AddEventListener(AllianceTransportPanel.CLICK_SURE, OnClickSure);
                mPanel.AddEventListener(AllianceTransportPanel.CLICK_INIT, OnClickInit);

                return true;
            }
            return false;
        }

        /// <summary>
        /// Asks the server about the target tile with a leading sub-code followed by the data
        /// coordinates; the answer comes back through OnUnionHandler to OnQueryRes.
        /// </summary>
        private void QueryResList()
        {
            VarStore param = VarStore.CreateVarStore();
            param.AddInt(5);
            param.AddInt(nDatax);
            param.AddInt(nDatay);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_UNION, param);
        }

        /// <summary>
        /// Returns null instead of looking the general up when GeneralInfoService is not running.
        /// </summary>
        private General GetGeneral(string p)
        {
            if (API.DataService.StateRunning<GeneralInfoService>())
            {
                return API.DataService.Get<GeneralInfoService>().GetGeneralByUID(p);
            }
            return null;
        }

        private string GetTarget(int nDatax, int nDatay)
        {
            int lvl = 0; int id = 0;
            Scene.World.TileInfo tileInfo = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)nDatax, (ushort)nDatay);
            Tile tile = WorldMapManager.Instance.GetTileByDataCoord(nDatax, nDatay);
            if (tileInfo != null && tile != null)
            {
                lvl = tile.resLevel;
                id = tile.resId;
                string tarName = string.Empty;
                if (tileInfo.CityType == Scene.World.CityType.CONF_CITY_TYPE_BLOCK)
                {
                    if (lvl == 0)
                    {
                        tarName = API.Text.GetUIString("block1000");
                        lvl = 1;
                    }
                    else
                    {
                        var resIcon = API.Serial.GetSerializer<ResourcesIconSerializer>();
                        if (id == 0)
                            tarName = API.Text.GetUIString("block1000");
                        else
                            tarName = API.Text.GetUIString(resIcon.GetResName(id));
                    }
                    return API.StringHelper.StringBuilder(tarName, API.Text.GetUIString("UI_Level", lvl));
                }
                else
                {
                    WorldBuildInfo buildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo(tileInfo.BuildId);
                    if (buildInfo != null)
                    {
                        tarName = GetBuildName(buildInfo);
                        return API.StringHelper.StringBuilder(tarName, API.Text.GetUIString("UI_Level", buildInfo.Level));
                    }
                }
            }
            return string.Empty;
        }

        private string GetBuildName(WorldBuildInfo build)
        {
            string buildname = string.Empty;
            if (build.CityType == CityType.CONF_CITY_TYPE_FORT)
            {
                buildname = API.Text.GetUIString("Redeploy_Fort");
            }
            else if (build.CityType == CityType.CONF_CITY_TYPE_BRIDGE)
            {
                buildname = API.Text.GetUIString("Redeploy_Bridge");
            }
            else if (build.CityType == CityType.CONF_CITY_TYPE_PORT)
            {
                buildname = API.Text.GetUIString("Redeploy_Port");
            }
            else if (build.CityType == CityType.CONF_CITY_TYPE_A || build.CityType == CityType.CONF_CITY_TYPE_B
                || build.CityType == CityType.CONF_CITY_TYPE_S)
            {
                buildname = API.Text.GetUIString("UIRedeploy16");
            }
            else if (build.CityType == CityType.CONF_CITY_TYPE_C_1 || build.CityType == CityType.CONF_CITY_TYPE_C_0
                || build.CityType == CityType.CONF_CITY_TYPE_C_2 || build.CityType == CityType.CONF_CITY_TYPE_C_3
                || build.CityType == CityType.CONF_CITY_TYPE_C_4 || build.CityType == CityType.CONF_CITY_TYPE_ISLAND)
            {
                buildname = API.Text.GetUIString("UIRedeploy17");
            }
            return buildname;
        }

        /// <summary>
        /// Reading starts at index 2 with the sub-message id. p is passed on already advanced past
        /// it, so OnQueryRes continues at the next value. Sub-messages other than the resource
        /// query are ignored here.
        /// </summary>
        private void OnUnionHandler(VarStore args)
        {
            int p = 2;
            AllianceFortMainPanelService.SC_SUB_MSG_UNION msg = (AllianceFortMainPanelService.SC_SUB_MSG_UNION)args.GetInt(p++);
            switch (msg)
            {
                case AllianceFortMainPanelService.SC_SUB_MSG_UNION.SC_SUB_MSG_QUERY_RES:
                    OnQueryRes(p, args);
                    break;
            }
        }

        /// <summary>
        /// Callback of CreateVirtualObject for the army's city. Stock comes from
        /// ResourceInfoService and reserve troops from the city object; if the object is not a
        /// city, the troop values stay 0. When ResourceInfoService is not running, nothing is
        /// stored and bFlag is left unchanged.
        /// </summary>
        private void InitResource(string strUID, VirtualObject obj)
        {
            long inf = 0;
            long arc = 0;
            long cav = 0;
            long crop = 0;
            long wood = 0;
            long metal = 0;
            long stone = 0;
            VirtualCityObject city = obj as VirtualCityObject;
            if (API.DataService.StateRunning<ResourceInfoService>())
            {
                crop = API.DataService.Get<ResourceInfoService>().Crop;
                wood = API.DataService.Get<ResourceInfoService>().Wood;
                metal = API.DataService.Get<ResourceInfoService>().Metal;
                stone = API.DataService.Get<ResourceInfoService>().Stone;
                if (city != null)
                {
                    inf = city.RedifInfantry;
                    arc = city.RedifArcher;
                    cav = city.RedifCavalry;
                }

                // Second reply: clamp to the player's own holdings and show the result. Example:
                // target room for crop already stored as 200 and the player owns 500, so SetVale
                // keeps 200 and the panel shows 200.
                if (bFlag)
                {
                    SetVale(crop, wood, metal, stone, inf, arc, cav);
                    SetResource(lCrop, lWood, lMetal, lStone, lInfantry, lArcher, lCavalry);
                }
                else
                {
                    // First reply: store the player's holdings as they are; the target's room
                    // clamps them when OnQueryRes runs.
                    lCrop = crop;
                    lWood = wood;
                    lMetal = metal;
                    lStone = stone;
                    lInfantry = inf;
                    lArcher = arc;
                    lCavalry = cav;
                }
                bFlag = true;
            }
        }

        /// <summary>
        /// Lowers each working amount to the given value when that value is smaller, so each field
        /// ends as the minimum of the two sources; it never raises a field.
        /// </summary>
        private void SetVale(long crop, long wood, long metal, long stone, long infantry, long archer, long cavalry)
        {
            lCrop = lCrop > crop ? crop : lCrop;
            lWood = lWood > wood ? wood : lWood;
            lMetal = lMetal > metal ? metal : lMetal;
            lStone = lStone > stone ? stone : lStone;
            lInfantry = lInfantry > infantry ? infantry : lInfantry;
            lArcher = lArcher > archer ? archer : lArcher;
            lCavalry = lCavalry > cavalry ? cavalry : lCavalry;
        }

        /// <summary>
        /// Each entry is read as type, current amount and maximum, in that order. Entries are keyed
        /// by type, so a repeated type keeps its first entry. Types not listed in SetVale are read
        /// but then ignored.
        /// </summary>
        private void OnQueryRes(int p, VarStore args)
        {
            Dictionary<int, ResourceInfo> arResList = new Dictionary<int, ResourceInfo>();
            int nUpdateResourceNum = args.GetInt(p++);
            for (int i = 0; i < nUpdateResourceNum; i++)
            {
                ResourceInfo resInfo = new ResourceInfo();
                int resType = args.GetInt(p++);
                resInfo.sType = (ResType)resType;
                resInfo.lNum = args.GetInt64(p++);
                resInfo.lMaxNum = args.GetInt64(p++);
                if (!arResList.ContainsKey(resType))
                {
                    arResList.Add(resType, resInfo);
                }
            }
            // SetVale seeds or clamps depending on bFlag, so it must run before bFlag is set
            // below. The panel is updated only when this reply is the second one.
            SetVale(arResList);
            if (bFlag)
            {
                SetResource(lCrop, lWood, lMetal, lStone, lInfantry, lArcher, lCavalry);
            }
            // Clicking init again clears this flag, so the next pair of replies starts from fresh
            // values.
            bFlag = true;
        }

        /// <summary>
        /// Room left at the target is the maximum minus the current amount. Example: crop at 800 of
        /// 1000 gives 200; on the first reply lCrop becomes 200, on the second it becomes the
        /// smaller of lCrop and 200. Types absent from the reply keep whatever their fields already
        /// held.
        /// </summary>
        private void SetVale(Dictionary<int, ResourceInfo> resDic)
        {
            foreach (var pair in resDic)
            {
                long lMaxMine = pair.Value.lMaxNum - pair.Value.lNum;
                switch (pair.Value.sType)
                {
                    case ResType.RESOURCE_TYPE_CROP:
                        if (bFlag)
                        {
                            lCrop = lCrop > lMaxMine ? lMaxMine : lCrop;
                        }
                        else
                        {
                            lCrop = lMaxMine;
                        }
                        break;
                    case ResType.RESOURCE_TYPE_WOOD:
                        if (bFlag)
                        {
                            lWood = lWood > lMaxMine ? lMaxMine : lWood;
                        }
                        else
                        {
                            lWood = lMaxMine;
                        }
                        break;
                    case ResType.RESOURCE_TYPE_METAL:
                        if (bFlag)
                        {
                            lMetal = lMetal > lMaxMine ? lMaxMine : lMetal;
                        }
                        else
                        {
                            lMetal = lMaxMine;
                        }
                        break;
                    case ResType.RESOURCE_TYPE_STONE:
                        if (bFlag)
                        {
                            lStone = lStone > lMaxMine ? lMaxMine : lStone;
                        }
                        else
                        {
                            lStone = lMaxMine;
                        }
                        break;
                    case ResType.CITY_RESOURCE_TYPE_REDIF_INFANTRY:
                        if (bFlag)
                        {
                            lInfantry = lInfantry > lMaxMine ? lMaxMine : lInfantry;
                        }
                        else
                        {
                            lInfantry = lMaxMine;
                        }
                        break;
                    case ResType.CITY_RESOURCE_TYPE_REDIF_CAVALRY:
                        if (bFlag)
                        {
                            lCavalry = lCavalry > lMaxMine ? lMaxMine : lCavalry;
                        }
                        else
                        {
                            lCavalry = lMaxMine;
                        }
                        break;
                    case ResType.CITY_RESOURCE_TYPE_REDIF_ARCHER:
                        if (bFlag)
                        {
                            lArcher = lArcher > lMaxMine ? lMaxMine : lArcher;
                        }
                        else
                        {
                            lArcher = lMaxMine;
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// The parameters shadow the fields of the same names, and callers pass those fields.
        /// Nothing is shown once the panel is gone.
        /// </summary>
        private void SetResource(long lCrop, long lWood, long lMetal, long lStone, long lInfantry, long lArcher, long lCavalry)
        {
            if (mPanel != null)
            {
                mPanel.ShowResource(lCrop, lWood, lMetal, lStone, lInfantry, lArcher, lCavalry);
            }
        }
        /// <summary>
        /// bFlag is cleared before both requests go out, so whichever reply lands first seeds the
        /// values. The limit query leads on to the city's stock and reserves; the resource list
        /// brings the target's room.
        /// </summary>
        private void OnClickInit(BubbleEventBase bEvent)
        {
            bFlag = false;
            QueryResUpper();
            QueryResList();
        }

        /// <summary>
        /// Requests this army's transport limit. The reply in OnGetLimit also starts the city
        /// lookup, so no stock or reserve values are gathered when MarchTransPortService is not
        /// running.
        /// </summary>
        private void QueryResUpper()
        {
            if (API.DataService.StateRunning<MarchTransPortService>())
            {
                var marchSrv = API.DataService.Get<MarchTransPortService>();
                if (marchSrv != null)
                {
                    marchSrv.QueryTransPortLimit(mArmyInfo.army.strUID, OnGetLimit);
                }
            }
        }

        /// <summary>
        /// Shows the limit first, then builds the city's virtual object, which is handed to
        /// InitResource.
        /// </summary>
        private void OnGetLimit(long lMax)
        {
            if (mPanel != null)
            {
                mPanel.ShowResourceUpper(lMax);
            }
            API.Recived.CreateVirtualObject(mArmyInfo.army.strCityUID, InitResource);
        }

        /// <summary>
        /// Closes only when the event is a UIEvent, through the same path as the close button.
        /// </summary>
        private void OnClickSure(BubbleEventBase bEvent)
        {
            UIEvent uiEvt = bEvent as UIEvent;
            if (uiEvt != null)
            {
                OnCloseHandler(null);
            }
        }

        /// <summary>
        /// Removes the listeners added in Start and hides the panel without destroying it; Destroy
        /// does that. mPanel is expected to have been set by Start.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                mPanel.RemoveEventListener(AllianceTransportPanel.CLICK_SURE, OnClickSure);
                mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.RemoveEventListener(AllianceTransportPanel.CLICK_INIT, OnClickInit);
                Helper.GUI.HidePanel<AllianceTransportPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unregisters the union handler added in Create and destroys the panel that Stop only hid.
        /// </summary>
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_UNION, OnUnionHandler);
                Helper.GUI.DestroyPanel<AllianceTransportPanel>();
                return true;
            }
            return false;
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Closes this service and the army chooser together, then restores the main panel's parts
        /// if that panel is running.
        /// </summary>
        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<AllianceTransportPanelService>();
            API.UIService.Close<ChooseArmyPanelService>();

            if (API.UIService.StateRunning<MainPanelService>())
            {
                API.UIService.Get<MainPanelService>().ShowPart();
            }
        }
    }
}
