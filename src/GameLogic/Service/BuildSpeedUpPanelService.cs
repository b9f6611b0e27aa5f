/*
 * Drives the panel for speeding up one inner-city building. Start reads a building type and ID,
 * builds the panel's input from main-city data, shows the panel, and then wires up the panel
 * events and a callback for the server's reply. Each click handler packs a speed-up request from
 * the stored type and ID: by item, by card, or through FreeSpeedUpService. Item and card requests
 * also carry the city UID taken from the main-city scene. A server reply for the same build ID
 * rebuilds the panel input through InitPanelVar and refreshes the panel. Stop removes what Start
 * registered, so Start must run first.
 */
using Civilization.GameLogic.UI;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.Serializer;
using Civilization.Launch;
using Civilization.Launch.Tools;
using Civilization.GameLogic.ServerData;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.GameLogic.Net;

namespace Civilization.GameLogic.Service
{
    public class BuildSpeedUpPanelService : BaseService
    {
        /// <summary>
        /// Panel shown in Start; set back to null in Stop.
        /// </summary>
        private BuildSpeedUpPanel mPanel;
        /// <summary>
        /// Building ID and type taken from the Start arguments. They are zero until set and are
        /// reset to zero in Stop and Destroy. Every outgoing request and the reply's ID match use
        /// them.
        /// </summary>
        private int mBuildID = 0;
        private int mBuildType = 0;
        public BuildSpeedUpPanelService()
        {
        }
        /// <summary>
        /// Closes any running CDialogPanelService dialog before this panel opens. Returns false if
        /// base creation fails.
        /// </summary>
        public override bool Create()
        {
            if (base.Create())
            {
                if (API.UIService.StateRunning<CDialogPanelService>())
                {
                    API.UIService.Close<CDialogPanelService>();
                }
                return true;
            }
            return false;
        }
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // The panel store is created even when there are no arguments, so the panel is
                // then shown with an empty store.
                VarStore _panelVarStore = VarStore.CreateVarStore();
                if (varStore != null && varStore.GetCount() > 0)
                {
                    // Rewinds so reading starts at the beginning. The caller must put the build
                    // type first and the build ID second.
                    varStore.Position = 0;
                    mBuildType = varStore.GetInt();
                    mBuildID = varStore.GetInt();
					InitPanelVar (_panelVarStore);
                }
                mPanel = Helper.GUI.ShowPanel<BuildSpeedUpPanel>(_panelVarStore);

                mPanel.AddEventListener(BubbleEventType.CLOSE_PANEL, OnCloseHandler);
                mPanel.AddEventListener(BubbleEventType.SPEEDUP_BY_ITEM, OnItemSpeedClick);
                mPanel.AddEventListener(BubbleEventType.SPEEDUP_FREE, OnFreeSpeedUpHandler);
                mPanel.AddEventListener(BubbleEventType.SPEEDUP_USE_CARD, OnUseCardHandler);

                // Replies arrive through this callback until Stop unregisters it.
                API.Recived.RegistCustomCallback(NetReciveManager.SC_MSG.SC_INNER_CITY_BUILD_SPEED_UP, OnReciveBuildSpeedUpMsg);
                return true;
            }
            return false;
        }
		/// <summary>
		/// Appends six values in a fixed order for the panel: name, current level, the building's
		/// timer, the next level's Time, chunk ID and type. If the building isn't found, six blank
		/// values go in instead. If MainCityDataService isn't running, or the level-up or
		/// build-info lookup fails, nothing is added. For example, a level 4 building is read with
		/// the level-up data for level 5.
		/// </summary>
		public void InitPanelVar(VarStore varStore){
			if(API.DataService.StateRunning<MainCityDataService>()){
				MainCityDataService _mainCityDs = API.DataService.Get<MainCityDataService> ();
                if (_mainCityDs != null)
                {
                    SBuildingInfo _sBuildingInfo = _mainCityDs.GetSBuildingInfo(mBuildID);
                    if (_sBuildingInfo != null)
                    {
                        // A type mismatch is only logged. The server's type is still used for the
                        // lookups below.
                        if (_sBuildingInfo.mBuildType != mBuildType)
                        {
                            LogHelper.LogError("Client BuildType Not Match Server's BuildType");
                        }
                        InnercityLevelupInfo _DOLevelupInfo = _mainCityDs.GetInnercityLevelupInfo(_sBuildingInfo.mBuildType, _sBuildingInfo.mBuildLevel + 1);
                        InnerCityBuildInfo _innerCityBuildInfo = _mainCityDs.GetBuildInfo(_sBuildingInfo.mBuildType);
                        if (_innerCityBuildInfo != null && _DOLevelupInfo != null)
                        {
                            varStore.AddString(_innerCityBuildInfo.BuildName); 
                            varStore.AddInt(_sBuildingInfo.mBuildLevel);
                            varStore.AddInt64(_sBuildingInfo.mTimer);
                            varStore.AddInt(_DOLevelupInfo.Time);
                            varStore.AddInt(_sBuildingInfo.mChunkID);
							varStore.AddInt(_sBuildingInfo.mBuildType);
                        }
                    }
                    else
                    {
						varStore.AddString(string.Empty); 
						varStore.AddInt(0);
						varStore.AddInt64(0);
						varStore.AddInt(0);
						varStore.AddInt(0);
						varStore.AddInt(0);
                    }
				}
			}
        }
        /// <summary>
        /// Reading starts at index 2, past the first two entries, and takes the result and then the
        /// build ID. Only the two error results are acted on, and only when the ID equals mBuildID.
        /// In that case the panel is rebuilt from current data. Any other result leaves the panel
        /// unchanged.
        /// </summary>
        private void OnReciveBuildSpeedUpMsg(VarStore varstore)
        {
            if (varstore == null || varstore.GetCount() == 0)
            {
                return;
            }
            varstore.Position = 2;
            int _result = varstore.GetInt();
            if (_result == (int)SC_INNER_CITY_BUILD_SPEED_UP_RESULT.FREE_SPEED_TIMES_NOT_ENOUGH_ERROR)
            {
                int buildID = varstore.GetInt();
                if (mBuildID == buildID)
                {
                    if (mPanel != null)
                    {
                        VarStore _panelVarStore = VarStore.CreateVarStore();
						InitPanelVar (_panelVarStore);
                        mPanel.FreshPanel(_panelVarStore);
                    }
                }
            }
            else if (_result == (int)SC_INNER_CITY_BUILD_SPEED_UP_RESULT.USE_CARD_ERROR)
            {
                int buildId = varstore.GetInt();
                if (mBuildID == buildId)
                {
                    if (mPanel != null)
                    {
                        VarStore _panelVarStore = VarStore.CreateVarStore();
						InitPanelVar(_panelVarStore);
						mPanel.FreshPanel(_panelVarStore);
						// The card error also refreshes the card display after the general
						// refresh.
						mPanel.OnCardFresh ();
                    }
                }
            }
        }
        /// <summary>
        /// Event data must hold a card GUID and then a remaining-time value. Sends a USE_CARD
        /// request with type, ID, city UID, card GUID and a count of 1. It closes the service when
        /// the remaining value is zero or less.
        /// </summary>
        private void OnUseCardHandler(BubbleEventBase bEvent)
        {
            BubbleEvent _e = bEvent as BubbleEvent;
            if (_e != null)
            {
                _e.data.Position = 0;
                string _cardguid = _e.data.GetString();
                long _freetimeremain = _e.data.GetInt64();
                VarStore _varStore = VarStore.CreateVarStore();
                _varStore.AddInt((int)CS_INNER_CITY_BUILD_SPEED_UP_TYPE.USE_CARD);
                _varStore.AddInt(mBuildType);
                _varStore.AddInt(mBuildID);
                _varStore.AddString(GetCityUID()); 
                _varStore.AddString(_cardguid);
                _varStore.AddInt(1);
                Helper.Net.SendCustom(NetReciveManager.CLIENT_MSG.CS_INNER_CITY_BUILD_SPEED_UP, _varStore);
                if (_freetimeremain <= 0)
                {
                    API.UIService.Close<BuildSpeedUpPanelService>();
                }
            }
        }
        /// <summary>
        /// Passes type and ID to FreeSpeedUpService only if that service is running and the event
        /// is a BubbleEvent. The panel service closes in every case.
        /// </summary>
        private void OnFreeSpeedUpHandler(BubbleEventBase bEvent)
        {
            BubbleEvent _e = bEvent as BubbleEvent;
            if (_e != null)
            {
                if (API.DataService.StateRunning<FreeSpeedUpService>())
                {
                    FreeSpeedUpService _service = API.DataService.Get<FreeSpeedUpService>();
                    if (_service != null)
                    {
                        VarStore _varStore = VarStore.CreateVarStore();
                        _varStore.AddInt(mBuildType);
                        _varStore.AddInt(mBuildID);
                        _service.OnClickFreeSpeedUp(_varStore);
                    }
                }
            }
            API.UIService.Close<BuildSpeedUpPanelService>();
        }
        /// <summary>
        /// Event data must hold an item ID and then a remaining-time value. In this request the
        /// item ID comes before the city UID, the reverse of the card request's order. The service
        /// closes when the remaining value is zero or less.
        /// </summary>
        private void OnItemSpeedClick(BubbleEventBase bEvent)
        {
            BubbleEvent _e = bEvent as BubbleEvent;
            if (_e != null)
            {
                _e.data.Position = 0;
                int _itemID = _e.data.GetInt();
                long _remain = _e.data.GetInt64();
                VarStore _varStore = VarStore.CreateVarStore();
                _varStore.AddInt((int)CS_INNER_CITY_BUILD_SPEED_UP_TYPE.USE_ITEM);
                _varStore.AddInt(mBuildType);
                _varStore.AddInt(mBuildID);
                _varStore.AddInt(_itemID);
                _varStore.AddString(GetCityUID());
                Helper.Net.SendCustom(NetReciveManager.CLIENT_MSG.CS_INNER_CITY_BUILD_SPEED_UP, _varStore);
                if (_remain <= 0)
                {
                    API.UIService.Close<BuildSpeedUpPanelService>();
                }
            }
        }
        /// <summary>
        /// Returns an empty string when the main-city scene isn't running, so requests then go out
        /// with an empty UID.
        /// </summary>
        private string GetCityUID()
        {
            if (API.SceneService.StateRunning<MainCitySceneService>())
            {
                MainCitySceneService _mainCitySS = API.SceneService.Get<MainCitySceneService>();
                return _mainCitySS.CityUID;
            }
            return System.String.Empty;
        }
        /// <summary>
        /// Unregisters the reply callback, clears the IDs, removes the four listeners and hides the
        /// panel. Destroy later destroys the panel.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                API.Recived.UnRegistCustomCallback(NetReciveManager.SC_MSG.SC_INNER_CITY_BUILD_SPEED_UP, OnReciveBuildSpeedUpMsg);
                mBuildID = 0;
                mBuildType = 0;
                mPanel.RemoveEventListener(BubbleEventType.CLOSE_PANEL, OnCloseHandler);
                mPanel.RemoveEventListener(BubbleEventType.SPEEDUP_FREE, OnFreeSpeedUpHandler);
                mPanel.RemoveEventListener(BubbleEventType.SPEEDUP_BY_ITEM, OnItemSpeedClick);
                mPanel.RemoveEventListener(BubbleEventType.SPEEDUP_USE_CARD, OnUseCardHandler);
                Helper.GUI.HidePanel<BuildSpeedUpPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                mBuildID = 0;
                mBuildType = 0;
                Helper.GUI.DestroyPanel<BuildSpeedUpPanel>();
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
        /// Close goes through the UI service so that Stop runs and does the cleanup.
        /// </summary>
        void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<BuildSpeedUpPanelService>();
        }
    }
}
