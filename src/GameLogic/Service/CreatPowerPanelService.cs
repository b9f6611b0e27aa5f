/*
 * Runs the create-role screen, where the player picks a province to start in. Start shows
 * CreatPowerPanel, listens for the panel's show event and registers the migrate server callback.
 * When the panel shows, OnShowPanel adds the province request listeners and the create-role server
 * callback. Panel requests go out as custom network messages, and the server's reply code at index
 * 2 chooses how OnReciveProvinceInfo reacts. mIsNextProvince lets the first region-info reply
 * build the map while later replies only refresh it. Stop removes the handlers from both stages
 * and hides the panel, and Destroy destroys it.
 */
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Manager;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Core.Helpers;
using Civilization.Launch;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Scene.World;
using Civilization.Launch.Helpers;
using Civilization.Launch.Utils;
using Civilization.Lanuch.SystemText;
using Civilization.GameLogic.UI;
using UnityEngine;
using Config = Civilization.Launch.Utils.Config;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Net;
namespace Civilization.GameLogic.Service
{
    public class CreatPowerPanelService : BaseService
    {
        /// <summary>
        /// Assigned in Start and used by every handler below. It is null until the first successful
        /// Start.
        /// </summary>
        CreatPowerPanel mCreatePowerPanel;
        
        /// <summary>
        /// Reset to false on each Start. The first REQUEST_REGIION_INFO reply after that
        /// initialises the world map and the full province state, then sets it to true. Later
        /// replies only refresh the state.
        /// </summary>
        private bool mIsNextProvince = false;
        /// <summary>
        /// Sub-message codes written as the first int of CLIENT_CUSTOMMSG_CREATE_ROLE payloads.
        /// This class only sends REQUEST_REGIION_INFO (0) and SET_BORN_AREA (1).
        /// </summary>
        public enum CS_CreateRole
        {
             CS_SUB_MSG_REQUEST_REGIION_INFO = 0,   //请求大省信息
             CS_SUB_MSG_SET_BORN_AREA		 = 1,   //开始游戏
             CS_SUB_MSG_SET_ANCIENT_BORN     = 2,   //选择王朝前都自建
             CS_SUB_MSG_SET_RANDOM_BORN      = 3,   //随机开始
        }
        /// <summary>
        /// Sub-message codes read from index 2 of SERVER_CUSTOMMSG_CREATE_ROLE replies.
        /// OnReciveProvinceInfo ignores any value not listed here.
        /// </summary>
        public enum SC_CreateRole
        {
            SC_SUB_MSG_REQUEST_REGIION_INFO = 0,
            SC_SUB_MSG_SET_BORN_AREA        = 1,   //设置成功，查看opResult，有错误就有相关提示
            SC_SUB_MSG_CREATE_ROLE_SUCCESS  = 2,   //直接跳到加入国家界面
        }
        /// <summary>
        /// Result codes read from index 3 of a SET_BORN_AREA reply. Only SUCCESS moves the game on.
        /// Every failure code listed here shows its own UI text.
        /// </summary>
        private enum ChooseProvinceResult
        {
            CREATE_ROLE_FAILED_NONE = 0,
            CREATE_ROLE_SUCCESS = 1,
            CREATE_ROLE_FAILED_PROVINCE  = 2, //选择的大省不存在
            CREATE_ROLE_FAILED_CROWDED   = 3,  //选择的大省人口已经满了
            CREATE_ROLE_FAILED_LOGIN     = 4,//已经登陆过一次，有了城池，不能优先选国家和大省
            CREATE_ROLE_NO_BORN_POS      = 5,//没有出生点(没有空格分配)
            CREATE_ROLE_CUR_PRIV_NO_POS  = 6,//当爵位没有出生点
            CREATE_ROLE_CUR_PRIV_UNLOCK  = 7,//此等级为锁定状态
            CREATE_ROLE_CUR_NO_CONF	     = 8,//没有此等级的策划配置
            CREATE_ROLE_FAILED_RANDOM    = 9, //随机创角失败
            CREATE_ROLE_FAILED_GRID      = 10,//随机创角获取id改变
            CREATE_ROLE_FAILED_CITY      = 11,//随机创角无空余分配的空格子
            CREATE_ROLE_FAILED_UID       = 12,// 不是同个区域增长点
            CREATE_ROLE_MORE_CITY        = 13,// 创建的城市数量大于允许
            CREATE_ROLE_EXIST_MAIN_CITY  = 14,//已经存在主城市
            CREATE_ROLE_FAILED_MAIN_CITY = 15,// 该格子类型不是主城
            CREATE_ROLE_FAILED_SACITY_OCCUPY  = 16,// 大省 城市已占领
            CREATE_ROLE_FAILED_SACITY  = 17,// 大省 城市不允许独立创角
            CREATE_ROLE_FAILED_ANCIENT  = 18,// 大省 古都不允许创角
            CREATE_ROLE_FAILED_PROTECT  = 19,// 选择的大省目前没有保护罩state == 5

        }
        
        public CreatPowerPanelService()
        {
        }

        public override bool Create()
        {
            if (base.Create() == true)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false without calling base.Start when varStore is null. Otherwise the panel
        /// receives varStore.Clone() instead of the caller's store.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (varStore != null)
            {
                if(base.Start(varStore) == true)
                {
                    VarStore tempVarStore = varStore.Clone();

                    mIsNextProvince = false;

                    mCreatePowerPanel = Helper.GUI.ShowPanel<CreatPowerPanel>(tempVarStore);

                    // The province request listeners and the create-role callback are wired in
                    // OnShowPanel, not here. Panel requests and server province replies are
                    // therefore only handled once the panel has shown.
                    mCreatePowerPanel.AddEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnShowPanel);

                    mCreatePowerPanel.AddEventListener(CreatPowerPanel.SelectArenaEvent, SelectArea);

                    // Unlike the create-role callback, the migrate callback is active from Start
                    // onward, even before the panel shows.
                    API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_MIGRATE, OnMigrateHandler);

                    API.Event.Add(EventDefine.Reserved_Message_Define_9, RefreshCurrentUI);

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Undoes the registrations from Start and from OnShowPanel, then hides the panel. The
        /// panel object itself is only destroyed in Destroy.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop() == true)
            {
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_MIGRATE, OnMigrateHandler);

                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_CREATE_ROLE, OnReciveProvinceInfo);

                mCreatePowerPanel.RemoveEventListener(CreatPowerPanel.SEND_PROVINCE_STATE_REQUEST, OnRequestProvinceState);
                mCreatePowerPanel.RemoveEventListener(CreatPowerPanel.SEND_PROVINCE_CHOOSE_REQUEST, OnRequestChooseID);
                mCreatePowerPanel.RemoveEventListener(CreatPowerPanel.SEND_VARGANT_REQUEST, OnVargantRequest);
                mCreatePowerPanel.RemoveEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnShowPanel);
                mCreatePowerPanel.RemoveEventListener(CreatPowerPanel.SelectArenaEvent, SelectArea);
                API.Event.Remove(EventDefine.Reserved_Message_Define_9, RefreshCurrentUI);
                
                Helper.GUI.HidePanel<CreatPowerPanel>();

                return true;
            }
            return false;
        }

        
        public override bool Destroy()
        {
            if (base.Destroy() == true)
            {
                Helper.GUI.DestroyPanel<CreatPowerPanel>();

                return true;
            }
            return false;
        }
        
        public override bool Reset()
        {
            if (base.Reset() == true)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Called on Reserved_Message_Define_9. The null check covers events that arrive before any
        /// Start has created the panel.
        /// </summary>
        public void RefreshCurrentUI(ObjectEvent oEvent)
        {
            if (mCreatePowerPanel != null)
            {
                mCreatePowerPanel.OnRefreshHeroPanel();
            }
        }

        void SelectArea(BubbleEventBase bEvent)
        {
            
        }
        void OnShowPanel(BubbleEventBase bEvent)
        {
            mCreatePowerPanel.AddEventListener(CreatPowerPanel.SEND_PROVINCE_STATE_REQUEST, OnRequestProvinceState);
            mCreatePowerPanel.AddEventListener(CreatPowerPanel.SEND_PROVINCE_CHOOSE_REQUEST, OnRequestChooseID);
            mCreatePowerPanel.AddEventListener(CreatPowerPanel.SEND_VARGANT_REQUEST, OnVargantRequest);

            API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_CREATE_ROLE, OnReciveProvinceInfo);
        }
        /// <summary>
        /// Reads a server id and a region id, closes this service and CityPanleService if they are
        /// running, then moves to that location. Outside the main scene it loads the world scene;
        /// inside it, it moves the world map.
        /// </summary>
        void OnMigrateHandler(VarStore args)
        {
            // c starts at 2 and is post-incremented, so serverId comes from index 2 and regionId
            // from index 3. For args [.., .., 5, 12], this gives serverId 5 and regionId 12.
            int c = 2;
            int serverId = args.GetInt(c++);
            int regionId = args.GetInt(c++); //dwRegionId
            if (API.UIService.StateRunning<CreatPowerPanelService>())
            {
                API.UIService.Close<CreatPowerPanelService>();
            }
            if (API.UIService.StateRunning<CityPanleService>())
            {
                API.UIService.Close<CityPanleService>();
            }
            if (API.Scene.CurSceneType != SceneManager.SceneType.MainScene)
            {
                API.CommonUI.GotoWorldScene(serverId,regionId);
            }
            else
            {
                WorldMapManager.Instance.OnWorldMapGotoPos(serverId,regionId,true,false,0,0);
            }
        }

        /// <summary>
        /// Sends only the sub-code 0 with no province. The reply returns through
        /// OnReciveProvinceInfo under SC_SUB_MSG_REQUEST_REGIION_INFO.
        /// </summary>
        void OnRequestProvinceState(BubbleEventBase bEvent)
        {
            VarStore sendVarStore = VarStore.CreateVarStore();
            sendVarStore.AddInt((int)CS_CreateRole.CS_SUB_MSG_REQUEST_REGIION_INFO);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_CREATE_ROLE, sendVarStore);
        }

        /// <summary>
        /// The event data holds the province index at 0 and a CreateSceneType at 1. Reborn and
        /// CityMove both send CITY_MIGRATION with a leading int 3 and the province. Any other type
        /// sends CREATE_ROLE with SET_BORN_AREA and the province. For example, data [7, CityMove]
        /// sends CITY_MIGRATION [3, 7], and data [7, another type] sends CREATE_ROLE [1, 7].
        /// </summary>
        void OnRequestChooseID(BubbleEventBase bEvent)
        {

            // An event that is not a BubbleEvent is dropped without sending anything.
            BubbleEvent evt = bEvent as BubbleEvent;
            if (evt != null)
            {
                VarStore varStore = evt.data;

                //选择的出生地
                int provinceIndex = varStore.GetInt(0);
                SceneManager.CreateSceneType createSceneType = (SceneManager.CreateSceneType)varStore.GetInt(1);
                if (createSceneType == SceneManager.CreateSceneType.Reborn)
                {
                    VarStore sendVarStore = VarStore.CreateVarStore();
                    sendVarStore.AddInt(3);
                    sendVarStore.AddInt(provinceIndex);
                    Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_CITY_MIGRATION, sendVarStore);
                }
                else if (createSceneType == SceneManager.CreateSceneType.CityMove)
                {
                    VarStore sendVarStore = VarStore.CreateVarStore();
                    sendVarStore.AddInt(3);
                    sendVarStore.AddInt(provinceIndex);
                    Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_CITY_MIGRATION, sendVarStore);
                }
                else
                {
                    VarStore sendVarStore = VarStore.CreateVarStore();
                    sendVarStore.AddInt((int)CS_CreateRole.CS_SUB_MSG_SET_BORN_AREA);
                    sendVarStore.AddInt(provinceIndex);
                    Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_CREATE_ROLE, sendVarStore);
                }
            }

        }

        /// <summary>
        /// Forwards the panel's event data unchanged as the CITY_MIGRATION payload, so the panel
        /// decides its whole layout.
        /// </summary>
        void OnVargantRequest(BubbleEventBase bEvent)
        {
            BubbleEvent evt = bEvent as BubbleEvent;
            if (evt != null)
            {
                VarStore varStore = evt.data;
                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_CITY_MIGRATION, varStore);
            }
        }

        /// <summary>
        /// Dispatches on the sub-type at index 2 of a create-role reply. Values outside
        /// SC_CreateRole match no case and are ignored.
        /// </summary>
        void OnReciveProvinceInfo(VarStore args)
        {
            int responseType = args.GetInt(2);
            switch ((SC_CreateRole) responseType)
            {
                case SC_CreateRole.SC_SUB_MSG_REQUEST_REGIION_INFO:
                    if (mIsNextProvince)
                    {
                        mCreatePowerPanel.RefreshStateInfo(args);
                    }
                    else
                    {
                        WorldMapManager.Instance.CreateRoleInitMap();
                        mCreatePowerPanel.GetProvinceState(args);
                        mIsNextProvince = true;
                    }
                    break;
                case SC_CreateRole.SC_SUB_MSG_SET_BORN_AREA:
                    // The born-area result code sits at index 3, right after the sub-type.
                    int chooseState = args.GetInt(3);
                    switch ((ChooseProvinceResult)chooseState)
                    {
                        // On success, this opens the time and region data services and closes the
                        // create_role data collection as successful. It then sends a Scene_Switch
                        // event, tells the server the client is ready to continue, and reports the
                        // new role to channel tracking.
                        case ChooseProvinceResult.CREATE_ROLE_SUCCESS:
                        API.DataService.Open<GameTimeService>(null);
                        API.DataService.Open<WorldRegionService>(null);
                        Singleton<GameDataCollection>.Instance.EndCollect(DataCollectionEvent.create_role, true);
                        VarStore varStore = VarStore.CreateVarStore();
                        varStore.AddInt(2);
                        API.Event.Send(EventDefine.Scene_Switch, varStore);
                        Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_CONTINUE_ON_READY, null);
                        Helper.Sdk.TrackChannel.ChannelTrackCreateRole(API.Role.Name, API.Role.UniqueId, Config.serverId, Config.serverName, API.Role.RoleCreateTime.ToString());
                        break;
                        case ChooseProvinceResult.CREATE_ROLE_FAILED_CROWDED:
                        API.CommonUI.ShowSystemText(API.Text.GetUIString("CreateRole_ProvinceIsFull"));
                        break;
                        case ChooseProvinceResult.CREATE_ROLE_FAILED_PROVINCE:
                        API.CommonUI.ShowSystemText(API.Text.GetUIString("CreateRole_ProvinceNotExist"));
                        break;
                        // The only failure that also closes the create_role data collection,
                        // marking it unsuccessful. The other failures only show a message.
                        case ChooseProvinceResult.CREATE_ROLE_FAILED_NONE:
                        Singleton<GameDataCollection>.Instance.EndCollect(DataCollectionEvent.create_role, false);
                        API.CommonUI.ShowSystemText(API.Text.GetUIString("CreateRole_ProvinceFail"));
                        break;
                    
                        case ChooseProvinceResult.CREATE_ROLE_FAILED_LOGIN:
                        API.CommonUI.ShowSystemText(API.Text.GetUIString("CreateRole_AlreadyHas"));
                        break;
                        case ChooseProvinceResult.CREATE_ROLE_NO_BORN_POS:
                        API.CommonUI.ShowSystemText(API.Text.GetUIString("CreateRole_provinceNoPos"));
                        break;
                        case ChooseProvinceResult.CREATE_ROLE_CUR_PRIV_NO_POS:
                        API.CommonUI.ShowSystemText(API.Text.GetUIString("CreateRole_provinceLevelNoPos"));
                        break;
                        case ChooseProvinceResult.CREATE_ROLE_CUR_PRIV_UNLOCK:
                        API.CommonUI.ShowSystemText(API.Text.GetUIString("CreateRole_province_unlock"));
                        break;
                        case ChooseProvinceResult.CREATE_ROLE_CUR_NO_CONF:
                        API.CommonUI.ShowSystemText(API.Text.GetUIString("CreateRole_province_NO_CONF"));
                        break;
                        case ChooseProvinceResult.CREATE_ROLE_FAILED_RANDOM:
                        API.CommonUI.ShowSystemText(API.Text.GetUIString("CreateRole_province_NO_random"));
                        break;
                        case ChooseProvinceResult.CREATE_ROLE_FAILED_GRID:
                        API.CommonUI.ShowSystemText(API.Text.GetUIString("CreateRole_province_NO_grid"));
                        break;
                        case ChooseProvinceResult.CREATE_ROLE_FAILED_CITY:
                        API.CommonUI.ShowSystemText(API.Text.GetUIString("CreateRole_province_NO_city"));
                        break;
                        case ChooseProvinceResult.CREATE_ROLE_FAILED_UID:
                        API.CommonUI.ShowSystemText(API.Text.GetUIString("CreateRole_province_NO_uid"));
                        break;
                        case ChooseProvinceResult.CREATE_ROLE_MORE_CITY:
                        API.CommonUI.ShowSystemText(API.Text.GetUIString("CreateRole_province_MORE_CITY"));
                        break;
                        case ChooseProvinceResult.CREATE_ROLE_EXIST_MAIN_CITY:
                        API.CommonUI.ShowSystemText(API.Text.GetUIString("CreateRole_province_EXIST_MAIN_CITY"));
                        break;
                        case ChooseProvinceResult.CREATE_ROLE_FAILED_MAIN_CITY:
                        API.CommonUI.ShowSystemText(API.Text.GetUIString("CreateRole_province_FAILED_MAIN_CITY"));
                        break;
                        case ChooseProvinceResult.CREATE_ROLE_FAILED_SACITY_OCCUPY:
                        API.CommonUI.ShowSystemText(API.Text.GetUIString("CreateRole_province_FAILED_SACITY_OCCUPY"));
                        break;
                        case ChooseProvinceResult.CREATE_ROLE_FAILED_SACITY:
                        API.CommonUI.ShowSystemText(API.Text.GetUIString("CreateRole_province_FAILED_SACITY"));
                        break;
                        case ChooseProvinceResult.CREATE_ROLE_FAILED_ANCIENT:
                        API.CommonUI.ShowSystemText(API.Text.GetUIString("CreateRole_province_FAILED_ANCIENT"));
                        break;
                        case ChooseProvinceResult.CREATE_ROLE_FAILED_PROTECT:
                        API.CommonUI.ShowSystemText(API.Text.GetUIString("CreateRole_province_FAILED_PROTECT"));
                        break;
                        // Codes outside ChooseProvinceResult only log a warning. The player sees
                        // no message.
                        default:
                        LogHelper.LogWarning("server give resultType is error!");
                        break;

                    }
                    break;
                // An already-created role skips province choice. The update-module switch decides
                // whether the panel goes to the join-country view or the already-created view.
                case SC_CreateRole.SC_SUB_MSG_CREATE_ROLE_SUCCESS:
                    if(API.GameFunc.GetUpdateModuleGameFuncSate(GameFuncSwitch.SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_MODULE))
                    {
                        mCreatePowerPanel.ShowMapOrName(SceneManager.CreateSceneType.JoinCountry);
                    }
                    else
                    {
                        mCreatePowerPanel.ShowMapOrName(SceneManager.CreateSceneType.AlreadyCreateRole);
                    }
                    //已经创建过角色就进入国家选择界面
                    break;
            }
        }

    }
}
