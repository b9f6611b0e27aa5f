/*
 * Opens the CityPanle panel with a city list built from CityInfoService plus optional
 * lost-resource values, and keeps it updated while the service runs. Start subscribes to the
 * panel's events, the SM_CHANGE_CITY server reply, the LostCityReason role property and two
 * city-record events, and starts a 1.0 delay timer to request city data again. Stop removes those
 * same subscriptions and hides the panel, so any subscription added to Start needs a matching
 * removal there. Panel buttons either route to CityConvertService for main-city changes or move to
 * a map position, switching to the world scene first when outside it.
 */
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Scene.World;
using System;
using System.Collections.Generic;
using Civilization.Core.Net;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.ServerData;
using Civilization.Core.Timer;

namespace Civilization.GameLogic.Service
{
    public class CityPanleService : BaseService
    {
        /// <summary>
        /// Non-null only between Start and Stop.
        /// </summary>
        private CityPanle mPanel;
        

        public CityPanleService()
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

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // A caller's store is appended to, not copied. The panel receives the caller's
                // entries first, then the city list object, then, when present, four floats.
                if (varStore == null)
                    varStore = VarStore.CreateVarStore();

                varStore.AddObject(GetCityData());
                
                string strData = API.Role.LostResInfo;
                if (!string.IsNullOrEmpty(strData))
                {
                    // LostResInfo must split into exactly four non-empty parts, read in order as
                    // x, y, cost_c and cost_o. For example, "12,34,5.5,6" adds 12, 34, 5.5 and 6.
                    // Any part that fails to parse becomes 0, and any other count adds no floats.
                    string[] arr_split_string = API.StringHelper.Split(strData, ',', StringSplitOptions.RemoveEmptyEntries);
                    if (arr_split_string.Length == 4)
                    {
                        float x = API.StringHelper.FloatParse(arr_split_string[0], 0);
                        float y = API.StringHelper.FloatParse(arr_split_string[1], 0);

                        float cost_c = API.StringHelper.FloatParse(arr_split_string[2], 0);
                        float cost_o = API.StringHelper.FloatParse(arr_split_string[3], 0);

                        varStore.AddFloat(x);
                        varStore.AddFloat(y);
                        varStore.AddFloat(cost_c);
                        varStore.AddFloat(cost_o);
                    }
                }

                mPanel = Helper.GUI.ShowPanelHigher<CityPanle>(varStore);
                // COVERT_MAIN_CITY is handled by OnCloseHandler, which only closes this service.
                mPanel.AddEventListener((int)CityPanle.CustomEventID.COVERT_MAIN_CITY, OnCloseHandler);
                mPanel.AddEventListener((int)CityPanle.CustomEventID.JUMP_TO, OnJumpToHanlder);
                mPanel.AddEventListener((int)CityPanle.CustomEventID.COVERT_MAIN_CITY_SET_MAIN, OnSetMainCityHanlder);


                API.Recived.RegistCustomCallback(NetMsgDefine.SM_CHANGE_CITY, OnMigrateHandler);
                API.Role.BindProp("LostCityReason", OnPropChange);
                API.Event.Add(EventDefine.CityRecord_Change, OnCityRecordChange);
                API.Event.Add(EventDefine.ExtraCityRecord_Change, OnCityRecordChange);
                // The requery runs only if CityInfoService is running when the timer fires.
                Helper.Timer.CreateNormalTimer("DelayRequeryCityData", 1.0f, OnDelayRequeryCityData, null);               

                return true;
            }

            return false;
        }

        private void OnDelayRequeryCityData(VarStore var)
        {
            if (API.DataService.StateRunning<CityInfoService>())
            {
                API.DataService.Get<CityInfoService>().RequeryCityData();
            }
        }


        /// <summary>
        /// Acts only when LostCityReason becomes LOST_REASON_SELECT_BORN. It then sends
        /// Scene_Switch with a fixed two-int payload.
        /// </summary>
        void OnPropChange()
        {
            if(API.Role.LostCityReason == RolePropertyManager.LostCityReasonType.LOST_REASON_SELECT_BORN)
            {
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt(4);
                varStore.AddInt(5);
                API.Event.Send(EventDefine.Scene_Switch, varStore);
            }
        }  

        /// <summary>
        /// Event data is [0] city type, matching CityConvertService's 0 = sub and 1 = extra, and
        /// [1] UID. EnableMoveToMainCityWhenChange is set before the dialog opens, so it stays set
        /// even if the player cancels. The whole handler does nothing when CityConvertService is
        /// not running.
        /// </summary>
        void OnSetMainCityHanlder(BubbleEventBase bEvent)
        {
            if (API.DataService.StateRunning<CityConvertService>())
            {
                UIEvent evt = bEvent as UIEvent;
                if (evt != null && evt.data != null && evt.data.GetCount() > 0)
                {
                    int CityType = evt.data.GetInt(0);
                    string CityUID = evt.data.GetString(1);
                    CityConvertService service = API.DataService.Get<CityConvertService>();
                    if(service != null)
                    {
                        if (API.DataService.StateRunning<CityInfoService>())
                        {
                            API.DataService.Get<CityInfoService>().EnableMoveToMainCityWhenChange = true;
                        }

                        service.SetMainCity(CityType, CityUID);
                    }                 
                }
            }
        }

        /// <summary>
        /// Reads x and y from entries 2 and 3 of the reply, skipping the first two. It closes
        /// CreatPowerPanelService and this panel before moving to the new position.
        /// </summary>
        void OnMigrateHandler(VarStore args)
        {
            int i = 2;
            int posx = args.GetInt(i++);
            int posy = args.GetInt(i++);

            if(API.UIService.StateRunning<CreatPowerPanelService>())
            {
                API.UIService.Close<CreatPowerPanelService>();
            }

            if (API.UIService.StateRunning<CityPanleService>())
            {
                API.UIService.Close<CityPanleService>();
            }

            // Outside the world scene, a scene switch to the position is requested. Inside it, the
            // map moves directly.
            if (API.Scene.CurSceneType != SceneManager.SceneType.MainScene)
            {
                API.CommonUI.GotoWorldScene(posx, posy);
            }
            else
            {
                WorldMapManager.Instance.OnWorldMapGotoPos(posx, posy);
            }
        }

        void OnJumpToHanlder(BubbleEventBase bEvent)
        {
            UIEvent evt = bEvent as UIEvent;
            // Data is [0] x and [1] y, routed the same way as OnMigrateHandler.
            if (evt != null && evt.data != null && evt.data.GetCount() > 0)
            {
                int posx = evt.data.GetInt(0);
                int posy = evt.data.GetInt(1);

                if (API.Scene.CurSceneType != SceneManager.SceneType.MainScene)
                {
                    API.CommonUI.GotoWorldScene(posx, posy);
                }
                else
                {
                    WorldMapManager.Instance.OnWorldMapGotoPos(posx, posy);
                }
            }
        }


        /// <summary>
        /// Never returns null; it returns an empty list when CityInfoService is not running. Main
        /// cities come first and extra cities after, so the panel's order follows that.
        /// </summary>
        private List<CityItemCellData> GetCityData()
        {
            List<CityItemCellData> List = new List<CityItemCellData>();
            if (API.DataService.StateRunning<CityInfoService>())
            {
                CityInfoService service = API.DataService.Get<CityInfoService>();
                if (service != null)
                {
                    if (service.CityList != null && service.CityList.Count>0)
                    {
                        for (int i=0;i< service.CityList.Count;i++)
                        {
                            CityItemCellData data = new CityItemCellData(service.CityList[i]);
                            List.Add(data);
                        }
                    }

                    if (service.ExtraCityList != null && service.ExtraCityList.Count > 0)
                    {
                        for (int j=0;j< service.ExtraCityList.Count;j++)
                        {
                            CityItemCellData data = new CityItemCellData(service.ExtraCityList[j]);
                            List.Add(data);
                        }
                    }
                }
            }

            return List;
        }

        private void OnCityRecordChange(ObjectEvent oEvent)
        {
            if (oEvent.data != null)
            {
                VarStore info = oEvent.data;
                // Rewinds the shared store before reading, so the mode at index 0 is read even if
                // another listener already advanced the position.
                info.Position = 0;
                RecordMode mode = (RecordMode)info.GetInt();
                // These four modes rebuild the whole list rather than patching it. Any other mode
                // is ignored.
                if(mode== RecordMode.REMOVE || mode == RecordMode.ADD || mode == RecordMode.CLEAR || mode == RecordMode.UPDATE)
                {
                    if (mPanel != null)
                        mPanel.UpdateCityView(GetCityData());
                }
            }
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // These removals must match what Start added. A handler left registered would keep
                // firing after the panel is hidden.
                mPanel.RemoveEventListener((int)CityPanle.CustomEventID.COVERT_MAIN_CITY, OnCloseHandler);
                mPanel.RemoveEventListener((int)CityPanle.CustomEventID.JUMP_TO, OnJumpToHanlder);
                mPanel.RemoveEventListener((int)CityPanle.CustomEventID.COVERT_MAIN_CITY_SET_MAIN, OnSetMainCityHanlder);

                API.Event.Remove(EventDefine.CityRecord_Change, OnCityRecordChange);
                API.Event.Remove(EventDefine.ExtraCityRecord_Change, OnCityRecordChange);
                API.Role.UnBindProp("LostCityReason", OnPropChange);
                API.Recived.UnRegistCustomCallback(NetMsgDefine.SM_CHANGE_CITY, OnMigrateHandler);

                Helper.GUI.HidePanel<CityPanle>();
                mPanel = null;

                return true;
            }

            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                // Stop only hides the panel, and this call destroys it.
                Helper.GUI.DestroyPanel<CityPanle>();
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

        void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<CityPanleService>();
        }
    }
}
