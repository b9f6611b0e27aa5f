/*
 * Shows the player's resource panel and keeps it in step with the player's grid, city and
 * personal-building records. Start shows the panel, hooks its click events and the map server
 * message, and subscribes to the grid and personal-building record callbacks. Stop undoes each of
 * those registrations and hides the panel, and Destroy tears the panel down. Panel clicks become
 * map or personal-building custom messages, and server map replies for the same sub-command values
 * refresh abandon times or rebuild the panel's lists. The list properties at the end re-read the
 * data services on each access instead of caching lists.
 */
using System.Collections.Generic;
using Civilization.GameLogic.ServerData;
using Civilization.Core.Net;
using Civilization.Core.Helpers;
using Civilization.GameLogic.UI;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Scene.World;

namespace Civilization.GameLogic.Service
{
    public class PlayerResInfoPanelService : BaseService
    {
        /// <summary>
        /// Panel instance set by Start. Every handler and Stop dereference it, so they depend on
        /// Start having run.
        /// </summary>
        PlayerResInfoPanel mPlayerResPanel;
        /// <summary>
        /// Target coordinates from the last coordinate click. They are held in fields because the
        /// jump may wait for the scene-switch effect and then run in OnEffectPlayCompleteReverse.
        /// </summary>
        private int nJumpPosX;
        private int nJumpPosY;
        public PlayerResInfoPanelService() : base()
        {
        }


        public override bool Create()
        {
            if (base.Create()) 
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Proceeds only when base.Start succeeds and the store holds exactly one value, the
        /// panel's initial show type. Any other store returns false after base.Start has already
        /// run. The type is copied into a fresh store for ShowPanel.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore)) 
            {
                if (null != varStore && varStore.GetCount() == 1)
                {
                    PlayerResInfoPanel.InitShowType eInitType = (PlayerResInfoPanel.InitShowType)varStore.GetInt(0);
                    VarStore data = VarStore.CreateVarStore();
                    data.AddInt((int)eInitType);

                    // The grid callback is registered and the record queried before the panel is
                    // shown. The panel's lists are not filled here but later, when it raises
                    // PANELEVENT_SHOW and OnShowPanel runs.
                    PlayerGridInfoService playerGridInfoService = API.DataService.Get<PlayerGridInfoService>();
                    if(null != playerGridInfoService)
                    {
                        if(playerGridInfoService.mPlayerGridRecord != null)
                        {
                            playerGridInfoService.mPlayerGridRecord.RegistCallback(OnPlayerGridRecordChange);
                            playerGridInfoService.mPlayerGridRecord.QueryData();
                        }
                    }

                    mPlayerResPanel = Helper.GUI.ShowPanel<PlayerResInfoPanel>(data);

                    // The numeric ids are the panel's own event codes. Each AddEventListener here
                    // has a matching RemoveEventListener in Stop, so keep the two lists paired
                    // when editing either.
                    mPlayerResPanel.AddEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnShowPanel);
                    mPlayerResPanel.AddEventListener(2, ClickCoordEvent);
                    mPlayerResPanel.AddEventListener(4, ClickAbandonEvent);
                    mPlayerResPanel.AddEventListener(6, ClickGobackEvent);
                    mPlayerResPanel.AddEventListener(7, ClickCancelDropPersonalBuildEvent);
                    API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_MAP, OnSceneHandler);
                    // The personal-building callback is attached only when that service and its
                    // record exist. Stop applies the same null checks before detaching it.
                    PersonalBuildDataService pService = API.DataService.Get<PersonalBuildDataService>();
                    if(pService != null)
                    {
                        if(pService.perBuildRecord != null)
                        {
                            pService.perBuildRecord.RegistCallback(OnSelfPersonalRecordChange);
                        }
                    }

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reverses Start: detaches both record callbacks, the panel listeners and the map message
        /// callback, then hides the panel. The panel reference is not cleared, so Destroy can still
        /// act after Stop.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop()) 
            {
                PersonalBuildDataService pService = API.DataService.Get<PersonalBuildDataService>();
                if (pService != null)
                {
                    if (pService.perBuildRecord != null)
                    {
                        pService.perBuildRecord.UnRegistCallback(OnSelfPersonalRecordChange);
                    }
                }

                PlayerGridInfoService playerGridInfoService = API.DataService.Get<PlayerGridInfoService>();
                if (null != playerGridInfoService)
                {
                    if (playerGridInfoService.mPlayerGridRecord != null)
                    {
                        playerGridInfoService.mPlayerGridRecord.UnRegistCallback(OnPlayerGridRecordChange);
                    }
                }

                mPlayerResPanel.RemoveEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnShowPanel);
                mPlayerResPanel.RemoveEventListener(2, ClickCoordEvent);
                mPlayerResPanel.RemoveEventListener(4, ClickAbandonEvent);
                mPlayerResPanel.RemoveEventListener(6, ClickGobackEvent);
                mPlayerResPanel.RemoveEventListener(7, ClickCancelDropPersonalBuildEvent);
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_MAP, OnSceneHandler);

                Helper.GUI.HidePanel<PlayerResInfoPanel>();
                
                return true;
            }
            return false;
        }

        /// <summary>
        /// Destroy removes the panel through the GUI helper by type rather than through
        /// mPlayerResPanel.
        /// </summary>
        public override bool Destroy()
        {
            if (base.Destroy()) 
            {
                Helper.GUI.DestroyPanel<PlayerResInfoPanel>();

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
        /// Runs when the panel reports it has been shown. It loads harvest, sub-city,
        /// attached-city, linked-object and land lists into the panel, then calls
        /// ShowResGridByLocal last, after all the data is in place.
        /// </summary>
        private void OnShowPanel(BubbleEventBase bEvent)
        {
            CityInfoService service = API.DataService.Get<CityInfoService>();
            mPlayerResPanel.InitHarvestData(ResHarverstList);
            mPlayerResPanel.InitSubCityData(service.CityList);
            mPlayerResPanel.InitAttachCityData(service.ExtraCityList);
            mPlayerResPanel.InitOtnerData(service.LinkObjList);
            mPlayerResPanel.InitLandData(PlayerGridList);
            mPlayerResPanel.ShowResGridByLocal();
        }

        /// <summary>
        /// Event data carries the target X at index 0 and Y at index 1. This service and the lord
        /// panel service are closed first. Outside the main scene, the client is sent to the world
        /// scene at the main city and the jump is deferred to OnEffectPlayCompleteReverse. Inside
        /// it, the world map jumps straight to the stored coordinates.
        /// </summary>
        private void ClickCoordEvent(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                BubbleEvent uiEvent = bEvent as BubbleEvent;
                if (uiEvent != null && uiEvent.data != null)
                {
                    nJumpPosX = uiEvent.data.GetInt(0);
                    nJumpPosY = uiEvent.data.GetInt(1);
                    API.UIService.Close<PlayerResInfoPanelService>();
                    API.UIService.Close<LordPanelService>();
                    if (API.Scene.CurSceneType != SceneManager.SceneType.MainScene)
                    {
                        API.CommonUI.GotoWorldScene(API.Role.MainCityPos.x, API.Role.MainCityPos.y);
                        API.Event.Add(Launch.Event.EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayCompleteReverse);
                    }
                    else
                    {
                        WorldMapManager.Instance.OnWorldMapGotoPos(nJumpPosX, nJumpPosY, true, false, 0, 0);
                    }
                }
            }
        }

        /// <summary>
        /// One-shot listener: it removes itself before jumping, so later plays of the same effect
        /// do not repeat the jump to the stored coordinates.
        /// </summary>
        void OnEffectPlayCompleteReverse(ObjectEvent oEvent)
        {
            API.Event.Remove(Launch.Event.EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayCompleteReverse);
            WorldMapManager.Instance.OnWorldMapGotoPos(nJumpPosX, nJumpPosY, true, false, 0, 0);
        }
        /// <summary>
        /// Sends a map custom message of three ints: a sub-command, then X and Y from event data
        /// indices 0 and 1. The bool at index 2 picks the sub-command, 8 when true and 10 when
        /// false. For example, true with X 120 and Y 45 sends [8, 120, 45].
        /// </summary>
        private void ClickAbandonEvent(BubbleEventBase bEvent)
        {

            if (bEvent != null)
            {
                BubbleEvent uiEvent = bEvent as BubbleEvent;
                if (uiEvent != null && uiEvent.data != null)
                {
                    VarStore store = VarStore.CreateVarStore();
                    bool isCityElse = uiEvent.data.GetBool(2);
                    if (isCityElse)
                        store.AddInt(8);
                    else
                        store.AddInt(10);
                    store.AddInt(uiEvent.data.GetInt(0));
                    store.AddInt(uiEvent.data.GetInt(1));
                    Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_MAP, store);
                }
            }
        }
        /// <summary>
        /// Same layout as ClickAbandonEvent, but the bool at index 2 picks 9 when true and 11 when
        /// false.
        /// </summary>
        private void ClickGobackEvent(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                BubbleEvent uiEvent = bEvent as BubbleEvent;
                if (uiEvent != null && uiEvent.data != null)
                {
                    VarStore store = VarStore.CreateVarStore();
                    bool isCityElse = uiEvent.data.GetBool(2);
                    if (isCityElse)
                        store.AddInt(9);
                    else
                        store.AddInt(11);
                    store.AddInt(uiEvent.data.GetInt(0));
                    store.AddInt(uiEvent.data.GetInt(1));
                    Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_MAP, store);
                }
            }
        }
        /// <summary>
        /// Sends [6, X, Y] on the personal-building message rather than the map message, with no
        /// flag to choose a sub-command.
        /// </summary>
        private void ClickCancelDropPersonalBuildEvent(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                BubbleEvent uiEvent = bEvent as BubbleEvent;
                if (uiEvent != null && uiEvent.data != null)
                {
                    VarStore store = VarStore.CreateVarStore();
                    store.AddInt(6);
                    store.AddInt(uiEvent.data.GetInt(0));
                    store.AddInt(uiEvent.data.GetInt(1));
                    Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_PERSONAL_BUILDING, store);
                }
            }
        }
        /// <summary>
        /// Handles server map replies. The sub-command is read from index 2, and X and Y from the
        /// next two indices; slots 0 and 1 are not read. Case values match the ints the abandon and
        /// go-back handlers send, and any other value is ignored.
        /// </summary>
        private void OnSceneHandler(VarStore args)
        {
            int nPos = 2;
            int campaignType = args.GetInt(nPos++);

            switch (campaignType)
            {
                case 8:
                    {
                        int PosX = args.GetInt(nPos++);
                        int PosY = args.GetInt(nPos++);

                        PlayerGridInfo sinfo = null;
                        // The loop has no break, so if several grids share the coordinates the
                        // last one found is used. In this case a miss leaves the panel unchanged.
                        for (int i = 0; i < PlayerGridList.Count; i++)
                        {
                            if (PosX == PlayerGridList[i].mX && PosY == PlayerGridList[i].mY)
                            {
                                sinfo = PlayerGridList[i];
                            }
                        }
                        if (null != sinfo)
                        {
                            mPlayerResPanel.RefreshAbandonTimeData(sinfo);
                            mPlayerResPanel.RefreshAbandonTime(PosX, PosY);
                        }
                    }
                    break;
                // Same grid search as case 8; only the handling of a miss differs.
                case 9:
                    {
                        int PosX = args.GetInt(nPos++);
                        int PosY = args.GetInt(nPos++);
                        PlayerGridInfo sinfo = null;
                        for (int i = 0; i < PlayerGridList.Count; i++)
                        {
                            if (PosX == PlayerGridList[i].mX && PosY == PlayerGridList[i].mY)
                            {
                                sinfo = PlayerGridList[i];
                            }
                        }
                        if (null != sinfo)
                        {
                            mPlayerResPanel.RefreshAbandonTimeData(sinfo);
                            mPlayerResPanel.RefreshAbandonTime(PosX, PosY);
                        }
                        else // 放弃和取消的时候，加入新的数据
                        {
                            mPlayerResPanel.InitLandData(PlayerGridList);
                        }
                    }
                    break;
                case 10:
                    {
                        int PosX = args.GetInt(nPos++);
                        int PosY = args.GetInt(nPos++);
                        PlayerInfoHelper.LandresInfo lInfo = null;
                        // 放弃
                        for (int i = 0; i < ExtraCityList.Count; i++)
                        {
                            if (PosX == ExtraCityList[i].PosX && PosY == ExtraCityList[i].PosY)
                            { 
                                string strCity = WorldMapManager.Instance.GetRegionCityName(ExtraCityList[i].PosX, ExtraCityList[i].PosY);
                                lInfo = new PlayerInfoHelper.LandresInfo();
                                lInfo.Init(strCity, 0, PlayerInfoHelper.LandInfoType.AttachCity,
                                    ExtraCityList[i].PosX, ExtraCityList[i].PosY,
                                    strCity, ExtraCityList[i].Abandon);
                            }
                        }

                        // 放弃
                        if (lInfo == null)
                        {
                            for (int i = 0; i < CityList.Count; i++)
                            {
                                if (PosX == CityList[i].nPosX && PosY == CityList[i].nPosY)
                                {
                                    string strCity = WorldMapManager.Instance.GetRegionCityName(CityList[i].nPosX, CityList[i].nPosY);
                                    lInfo = new PlayerInfoHelper.LandresInfo();
                                    lInfo.Init(strCity, 0, PlayerInfoHelper.LandInfoType.SubCity,
                                        CityList[i].nPosX, CityList[i].nPosY,
                                        strCity, CityList[i].Abandon);
                                }
                            }
                        }
                        if (null != lInfo)
                        {
                            mPlayerResPanel.RefreshAbandonTimeData(lInfo);
                            mPlayerResPanel.RefreshAbandonTime(PosX, PosY);
                        }
                    }
                    break;
                // Searches attached cities only. On a miss, both the attached-city and land lists
                // are reloaded into the panel.
                case 11:
                    {
                        int PosX = args.GetInt(nPos++);
                        int PosY = args.GetInt(nPos++);
                        PlayerInfoHelper.LandresInfo lInfo = null;
                        for (int i = 0; i < ExtraCityList.Count; i++)
                        {
                            if (PosX == ExtraCityList[i].PosX && PosY == ExtraCityList[i].PosY)
                            {
                                string strCity = WorldMapManager.Instance.GetRegionCityName(ExtraCityList[i].PosX, ExtraCityList[i].PosY);
                                lInfo = new PlayerInfoHelper.LandresInfo();
                                lInfo.Init(strCity, 0, PlayerInfoHelper.LandInfoType.AttachCity,
                                    ExtraCityList[i].PosX, ExtraCityList[i].PosY,
                                    strCity, ExtraCityList[i].Abandon);
                            }
                        }

                        if (null != lInfo)
                        {
                            mPlayerResPanel.RefreshAbandonTimeData(lInfo);
                            mPlayerResPanel.RefreshAbandonTime(PosX, PosY);
                        }
                        else // 放弃和取消的时候，加入新的数据
                        {
                            mPlayerResPanel.InitAttachCityData(ExtraCityList);
                            mPlayerResPanel.InitLandData(PlayerGridList);
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// On UPDATE, the first entry with the item's coordinates is replaced in the list returned
        /// by PlayerGridList, without refreshing the panel. On REMOVE, the panel's land list is
        /// rebuilt. Other modes are ignored here.
        /// </summary>
        private void OnPlayerGridRecordChange(RecordMode mode, Record<PlayerGridInfo> record, PlayerGridInfo item, int row)
        {
            if (mode == RecordMode.UPDATE)
            {
                for (int i = 0; i < PlayerGridList.Count; i++)
                {
                    if (PlayerGridList[i].EqualCoord(item.mX, item.mY))
                    {
                        PlayerGridList[i] = item;
                        break;
                    }
                }
            }
            else if(mode == RecordMode.REMOVE)
            {
                mPlayerResPanel.InitLandData(PlayerGridList);
            }
        }

        private void OnPlayerResRescordChange(RecordMode mode, Record<ResourceInfo> record, ResourceInfo item, int row)
        {
            if (mode == RecordMode.UPDATE)
            {
               
            }     
        }

        /// <summary>
        /// Every change to the personal-building record, whatever its mode, rebuilds the panel's
        /// land list from the current grid list.
        /// </summary>
        private void OnSelfPersonalRecordChange(RecordMode mode, Record<PersonalBuildRecordData> record, PersonalBuildRecordData item, int row)
        {
            mPlayerResPanel.InitLandData(PlayerGridList);
        }

        /// <summary>
        /// Returns the grid record's Data list, or null when the grid service or its record is
        /// missing. The handlers that loop over it expect it to be present.
        /// </summary>
        List<PlayerGridInfo> PlayerGridList
        {
            get 
            {
                PlayerGridInfoService playerGridInfoService = API.DataService.Get<PlayerGridInfoService>();
                if (null != playerGridInfoService)
                {
                    if (playerGridInfoService.mPlayerGridRecord != null)
                    {
                        return playerGridInfoService.mPlayerGridRecord.Data;
                    }
                }
                return null;
            }
        }
        /// <summary>
        /// Same lookup for the harvested-resource record; it is read only by OnShowPanel.
        /// </summary>
        List<ResourceInfo> ResHarverstList
        {
            get 
            {
                PlayerResDataService playerResDataService = API.DataService.Get<PlayerResDataService>();
                if (null != playerResDataService)
                {
                    if (playerResDataService.mResRecord != null)
                    {
                        return playerResDataService.mResRecord.Data;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Both city lists are fetched from CityInfoService on every access, with no null check on
        /// the service.
        /// </summary>
        List<ExtraCity> ExtraCityList
        {
            get
            {
                CityInfoService service = API.DataService.Get<CityInfoService>();
                return service.ExtraCityList;
            }
        }

        List<City> CityList
        {
            get
            {
                CityInfoService service = API.DataService.Get<CityInfoService>();
                return service.CityList;
            }
        }
    }

}
