/*
 * Collects the cities and extra cities listed by CityInfoService into RedifInfo entries and shows
 * SoliderSourcePanel with each city's reserve troops, army totals and hourly resource consumption.
 * Start builds the entries and schedules OpenPanel for a later frame. Each RedifInfo requests its
 * city's virtual object, copies its infantry, cavalry and archer reserves and recruit progress,
 * and subscribes to that object's records. Object arrivals and record changes call back into the
 * service, which rebuilds the same data layout and refreshes the panel once the panel has reported
 * that it is shown. Panel events lead to a jump on the world map, a build dialog for recruiting,
 * or a confirmation box that sends a dissolve request to the server.
 */
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using ClientNet.VirtualObejct;
using System.Collections.Generic;
using Civilization.Core.Event;
using UnityEngine;
using Civilization.Core.Var;
using Civilization.Core.Net;
using ClientNet;
using Civilization.Core.Helpers;
using System;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Follows the BaseService lifecycle: Start fills the state and opens the panel, and Stop tears
    /// it down. Part of the state is reset in Start and part in Stop.
    /// </summary>
    public class SoliderSourcePanelService : BaseService
    {
        /// <summary>
        /// OnUpdate skips refreshing while this is null, so RedifInfo callbacks that arrive before
        /// the panel opens or after Stop have no effect on the panel.
        /// </summary>
        private SoliderSourcePanel mPanel;

        /// <summary>
        /// Keyed by city UID, with one entry per UID. Entries from CityList are added before extra
        /// cities, so a CityList city wins over an extra city that has the same UID.
        /// </summary>
        private Dictionary<string, RedifInfo> dictionary = new Dictionary<string, RedifInfo>();
        /// <summary>
        /// UID of the city to preselect. It comes from the first Start argument, or from the main
        /// city UID when none is given, and GetCityRedif compares it with each city UID to set the
        /// initial bSelect.
        /// </summary>
        private string mSelectUID = string.Empty;

        /// <summary>
        /// Counts virtual-object arrivals reported through OnCreatCallBack; reset in GetCityRedif
        /// and Stop.
        /// </summary>
        private int TotalCount = 0;
        /// <summary>
        /// Becomes true when the panel raises PANELEVENT_SHOW; until then OnUpdate and
        /// OnCreatCallBack do not refresh the panel. Start resets it and Stop leaves it as it is.
        /// </summary>
        private bool HasQuery = false;

        /// <summary>
        /// Target coordinates are kept on the service so that OnEffectPlayCompleteReverse can still
        /// use them after a scene change. Stop does not clear them.
        /// </summary>
        private int nJumpPosX = 0;
        private int nJumpPosY = 0;

        public SoliderSourcePanelService()
            : base()
        {
        }

        public override bool Create()
        {
            if (!base.Create())
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// The selected city is decided before the entries are built, because GetCityRedif compares
        /// each city UID with mSelectUID.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (!base.Start(varStore))
            {
                return false;
            }
            if (varStore != null && varStore.GetCount() > 0)
            {
                mSelectUID = varStore.GetString(0);
            }
            else
            {
                mSelectUID = API.Role.MainCityUID;
            }
            // strMainCityUID stays empty unless the main city scene is active and
            // MainCityDataService is running. In that case the virtual object for that scene's
            // city is cleared through API.Recived before GetCityRedif requests objects again.
            string strMainCityUID = string.Empty;
            if (API.Scene.CurSceneType == SceneManager.SceneType.MainCityScene)
            {
                if (API.DataService.StateRunning<MainCityDataService>())
                {
                    MainCityDataService dataService = API.DataService.Get<MainCityDataService>();
                    if (dataService != null)
                    {
                        strMainCityUID = dataService.strCityUID;
                    }
                }
            }
            API.Recived.ClearVirtualObject(strMainCityUID);
            // Resetting HasQuery and the dictionary means a restarted service neither refreshes
            // early nor keeps entries from the previous run.
            HasQuery = false;
            dictionary.Clear();
            GetCityRedif();
                
            return true;
        }
        /// <summary>
        /// Builds one RedifInfo per usable city, then schedules OpenPanel for the next frame
        /// through OnNextOpen. If CityInfoService is not running or cannot be fetched, nothing is
        /// built or scheduled, and the panel does not open.
        /// </summary>
        private void GetCityRedif()
        {
            if (API.DataService.StateRunning<CityInfoService>())
            {
                CityInfoService cityInfoService = API.DataService.Get<CityInfoService>();
                if (cityInfoService != null)
                {
                    TotalCount = 0;
                    List<ExtraCity> extraCities = cityInfoService.ExtraCityList;
                    List<City> cities = cityInfoService.CityList;
                    if (cities != null)
                    {
                        City city = null;
                        for (int i = 0; i < cities.Count; i++)
                        {
                            city = cities[i];
                            if (city != null)
                            {
                                // Null cities, empty UIDs and UIDs already present are skipped, so
                                // each key appears only once.
                                if (string.IsNullOrEmpty(city.strUID) || dictionary.ContainsKey(city.strUID))
                                {
                                    continue;
                                }
                                // Type 0 marks the main city and type 1 any other city in
                                // CityList; extra cities get type 2 below. SortByType orders by
                                // this value, so the main city comes first in the panel list.
                                dictionary.Add(city.strUID, new RedifInfo(city.strUID, city.strName, city.nMainCity ? 0 : 1, city.nPosX, city.nPosY, city.strUID.Equals(mSelectUID), OnCreatCallBack, OnUpdate));
                            }
                        }
                    }
                    if (extraCities != null)
                    {
                        ExtraCity city = null;
                        for (int i = 0; i < extraCities.Count; i++)
                        {
                            city = extraCities[i];
                            if (city != null)
                            {
                                if (string.IsNullOrEmpty(city.CityUID) || dictionary.ContainsKey(city.CityUID))
                                {
                                    continue;
                                }
                                // Extra cities are never preselected, even when their UID equals
                                // mSelectUID.
                                dictionary.Add(city.CityUID, new RedifInfo(city.CityUID, city.CityName, 2, city.PosX, city.PosY, false, OnCreatCallBack, OnUpdate));
                            }
                        }
                    }
                    // Opening is deferred through API.NextFrame. Stop removes OnNextOpen, so a
                    // stop before that frame does not open the panel.
                    API.NextFrame.Add(1, OnNextOpen);
                }
            }
        }
        /// <summary>
        /// Removes itself first so that the scheduled callback runs only once, then opens the
        /// panel.
        /// </summary>
        private void OnNextOpen(VarStore varStore)
        {
            API.NextFrame.Remove(OnNextOpen);
            OpenPanel();
        }
        /// <summary>
        /// Rebuilds the full panel data and passes it to FreshPanel. It does this only after the
        /// panel has been shown (HasQuery) and while mPanel is set. The store layout is the same as
        /// in OpenPanel: the sorted list, then two ints and eight longs when ArmyInfoService is
        /// available, then the selected index.
        /// </summary>
        private void OnUpdate()
        {
            if (HasQuery && mPanel != null)
            {
                VarStore varStore = VarStore.CreateVarStore();
                long nInfantry = 0, nCavalry = 0, nArcher = 0;
                List<RedifInfo> listRedif = new List<RedifInfo>();
                bool bSelect = false;
                // Totals add up each city's reserve counts over all entries; for example, infantry
                // counts of 300 and 120 in two cities give nInfantry 420.
                foreach (KeyValuePair<string, RedifInfo> redif in dictionary)
                {
                    if (redif.Value != null)
                    {
                        nInfantry += redif.Value.Infantry.RedifCount;
                        nCavalry += redif.Value.Cavalry.RedifCount;
                        nArcher += redif.Value.Archer.RedifCount;
                        if (redif.Value.bSelect)
                        {
                            bSelect = true;
                        }
                        listRedif.Add(redif.Value);
                    }
                }
                // After sorting, the first entry is marked if no entry carries bSelect. The flag
                // is stored on the RedifInfo itself, so the choice persists across later
                // refreshes.
                listRedif.Sort(SortByType);
                if (!bSelect && listRedif.Count > 0)
                {
                    listRedif[0].bSelect = true;
                }
                varStore.AddObject(listRedif);
                // curSelect is the index of the first selected entry in the sorted list, which
                // matches the order the panel receives. With an empty list it stays 0.
                int curSelect = 0;
                for (int i = 0; i < listRedif.Count; i++)
                {
                    if (listRedif[i].bSelect)
                    {
                        curSelect = i;
                        break;
                    }
                }
                // Without ArmyInfoService the ten army and resource values are left out, and the
                // selected index follows the list directly.
                if (API.DataService.StateRunning<ArmyInfoService>())
                {
                    ArmyInfoService armyInfoService = API.DataService.Get<ArmyInfoService>();
                    if (armyInfoService != null)
                    {
                        int armyCount = armyInfoService.GetHasGeneralCount();
                        int armyMaxCount = API.Role.CreateArmyMaxCount;
                        long CurSoldiers = armyInfoService.GetCurrentSoldierCount();
                        long Crop, Wood, Metal, Stone;
                        Crop = Wood = Metal = Stone = 0;
                        // GetCostRes overwrites only the values it can read, so the zeros set just
                        // above remain for any missing resource.
                        GetCostRes(ref Crop, ref Wood, ref Metal, ref Stone);
                        varStore.AddInt(armyCount);
                        varStore.AddInt(armyMaxCount);
                        varStore.AddInt64(CurSoldiers);
                        varStore.AddInt64(Crop);
                        varStore.AddInt64(Wood);
                        varStore.AddInt64(Metal);
                        varStore.AddInt64(Stone);
                        varStore.AddInt64(nInfantry);
                        varStore.AddInt64(nCavalry);
                        varStore.AddInt64(nArcher);
                    }
                }
                varStore.AddInt(curSelect);
                mPanel.FreshPanel(varStore, true);
            }
        }
        /// <summary>
        /// Each RedifInfo calls this once its virtual object arrives. Before the panel reports that
        /// it is shown, arrivals only increase TotalCount and do not refresh the panel.
        /// </summary>
        private void OnCreatCallBack() 
        {
            TotalCount++;
            if (HasQuery)
            {
                OnUpdate();
            }
        }
        /// <summary>
        /// Computes the same data as OnUpdate, shows the panel with it and subscribes the handlers.
        /// Every listener added here is removed in Stop, so the two lists must be kept in step.
        /// </summary>
        private void OpenPanel()
        {
            if (dictionary != null) 
            {
                VarStore varStore = VarStore.CreateVarStore();
                long nInfantry = 0, nCavalry = 0, nArcher = 0;
                List<RedifInfo> listRedif = new List<RedifInfo>();
                bool bSelect = false;
                foreach(KeyValuePair<string,RedifInfo> redif in dictionary)
                {
                    if (redif.Value != null)
                    {
                        nInfantry += redif.Value.Infantry.RedifCount;
                        nCavalry += redif.Value.Cavalry.RedifCount;
                        nArcher += redif.Value.Archer.RedifCount;
                        if (redif.Value.bSelect)
                        {
                            bSelect = true;
                        }
                        listRedif.Add(redif.Value);
                    }
                }
                listRedif.Sort(SortByType);
                if (!bSelect && listRedif.Count > 0)
                {
                    listRedif[0].bSelect = true;
                }
                int curSelect = 0;
                for(int i = 0; i < listRedif.Count; i++) 
                {
                    if (listRedif[i].bSelect)
                    {
                        curSelect = i;
                        break;
                    }
                }
                // Values are added in the same order as in OnUpdate; change both builders
                // together.
                varStore.AddObject(listRedif);
                if (API.DataService.StateRunning<ArmyInfoService>()) 
                {
                    ArmyInfoService armyInfoService = API.DataService.Get<ArmyInfoService>();
                    if (armyInfoService != null)
                    {
                        int armyCount = armyInfoService.GetHasGeneralCount();
                        int armyMaxCount = API.Role.CreateArmyMaxCount;
                        long CurSoldiers = armyInfoService.GetCurrentSoldierCount();
                        long Crop, Wood, Metal, Stone;
                        Crop = Wood = Metal = Stone = 0;
                        GetCostRes(ref Crop, ref Wood, ref Metal, ref Stone);
                        varStore.AddInt(armyCount);
                        varStore.AddInt(armyMaxCount);
                        varStore.AddInt64(CurSoldiers);
                        varStore.AddInt64(Crop);
                        varStore.AddInt64(Wood);
                        varStore.AddInt64(Metal);
                        varStore.AddInt64(Stone);
                        varStore.AddInt64(nInfantry);
                        varStore.AddInt64(nCavalry);
                        varStore.AddInt64(nArcher);
                    }
                }
                varStore.AddInt(curSelect);
                // mPanel is assigned only here. Until then Stop and OnUpdate leave the panel
                // alone.
                mPanel = Helper.GUI.ShowPanel<SoliderSourcePanel>(varStore);
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.AddEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnPanleShow);
                mPanel.AddEventListener(SoliderSourceCellItem.JUMPTO, OnJumToHandler);
                // REDIFINF, REDIFCAV and REDIFARC share one handler; the build type carried in the
                // event data tells them apart.
                mPanel.AddEventListener(SoliderSourceCellItem.REDIFINF, OnRedifHanlder);
                mPanel.AddEventListener(SoliderSourceCellItem.REDIFCAV, OnRedifHanlder);
                mPanel.AddEventListener(SoliderSourceCellItem.REDIFARC, OnRedifHanlder);
                mPanel.AddEventListener(SoliderSourceCellItem.DISSOLVE, OnDissolveHanlder);
            }
        }
        /// <summary>
        /// From this point on, OnUpdate and OnCreatCallBack refresh the panel.
        /// </summary>
        private void OnPanleShow(BubbleEventBase bEvent)
        {
            HasQuery = true;
        }
        /// <summary>
        /// Reads the city UID from the first event value and asks for confirmation. The store built
        /// here, the int 4 followed by the UID, is handed to ShowMsgBox together with OnDissolve.
        /// </summary>
        private void OnDissolveHanlder(BubbleEventBase bEvent)
        {
            if(bEvent != null)
            {
                UIEvent uIEvent = bEvent as UIEvent;
                if(uIEvent != null && uIEvent.data != null && uIEvent.data.GetCount() > 0)
                {
                    string CityUID = uIEvent.data.GetString(0);
                    VarStore varStore = VarStore.CreateVarStore();
                    varStore.AddInt(4);
                    varStore.AddString(CityUID);
                    API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_DissolveAllFuShuArmies"), MessageBoxType.OK_CANCEL, OnDissolve, varStore);
                }
            }
        }
        /// <summary>
        /// Sends the store it receives, unchanged, as a CLIENT_CUSTOMMSG_REDIF custom message.
        /// </summary>
        private void OnDissolve(VarStore varStore)
        {
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_REDIF, varStore);
        }
        /// <summary>
        /// Reads four event values: build type, build ID, city UID and the city's
        /// VirtualCityObject. The dialog row is looked up by build type with function Main1, and
        /// nothing opens if the serializer or the row is missing. The same four values are repacked
        /// into varO and passed to CDialogPanelService inside CDialogDataFromOuter.
        /// </summary>
        private void OnRedifHanlder(BubbleEventBase bEvent)
        {
            if (bEvent != null) 
            {
                UIEvent uIEvent = bEvent as UIEvent;
                if(uIEvent != null)
                {
                    if(uIEvent.data != null && uIEvent.data.GetCount() > 0) 
                    {
                        int nBuildType = uIEvent.data.GetInt(0);
                        int nBuildID = uIEvent.data.GetInt(1);
                        string CityUID = uIEvent.data.GetString(2);
                        VirtualCityObject virtualCity = uIEvent.data.GetObject(3) as VirtualCityObject;
                        DCDialogInnerBuildKVSer dialogSer = API.Serial.GetXmlSerializer<DCDialogInnerBuildKVSer>(string.Empty);
                        if(dialogSer != null) 
                        {
                            DCDialogInnerBuildKVInfo DialogInfo = dialogSer.GetByInnerBuildType(nBuildType, DCDialogInnerBuildKVInfo.EnumFunType.Main1);
                            if(DialogInfo != null) 
                            {
                                VarStore varStore = VarStore.CreateVarStore();
                                VarStore varO = VarStore.CreateVarStore();
                                varO.AddInt(nBuildType);
                                varO.AddInt(nBuildID);
                                varO.AddString(CityUID);
                                varO.AddObject(virtualCity);
                                varStore.AddObject(new CDialogDataFromOuter(DialogInfo.DialogID, DialogInfo.Title, varO));
                                API.UIService.Open<CDialogPanelService>(varStore);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reads the target coordinates, moves the world map there and closes this service. Outside
        /// the world MainScene it first travels to the world scene and waits for
        /// OnEffectPlayCompleteReverse before jumping, which is why the coordinates are kept in
        /// fields.
        /// </summary>
        private void OnJumToHandler(BubbleEventBase bEvent) 
        {
            if (bEvent != null)
            {
                UIEvent uIEvent = bEvent as UIEvent;
                if (uIEvent != null)
                {
                    if (uIEvent.data != null && uIEvent.data.GetCount() > 0)
                    {
                        nJumpPosX = uIEvent.data.GetInt(0);
                        nJumpPosY = uIEvent.data.GetInt(1);
                        if (API.Scene.CurSceneType != SceneManager.SceneType.MainScene)
                        {
                            // The world scene is entered at the main city position; the actual
                            // target is applied only when the transition effect completes.
                            API.CommonUI.GotoWorldScene(API.Role.MainCityPos.x, API.Role.MainCityPos.y);
                            API.Event.Add(EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayCompleteReverse);
                        }
                        else
                        {
                            // Already in the world scene, so the map moves straight to the target.
                            WorldMapManager.Instance.OnWorldMapGotoPos(nJumpPosX, nJumpPosY, true, false, 0, 0);
                        }
                        // The service closes right away in both branches; the pending event
                        // subscription does not depend on the panel.
                        API.UIService.Close<SoliderSourcePanelService>();
                    }
                }
            }
        }

        /// <summary>
        /// Unsubscribes before jumping, so a later effect completion does not repeat the jump.
        /// </summary>
        private void OnEffectPlayCompleteReverse(ObjectEvent oEvent)
        {
            API.Event.Remove(EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayCompleteReverse);
            WorldMapManager.Instance.OnWorldMapGotoPos(nJumpPosX, nJumpPosY, true, false, 0, 0);
        }

        /// <summary>
        /// Fills each value with the hourly consumption (mHourConsume) of crop, wood, metal and
        /// stone. A value whose service or resource is missing keeps whatever the caller passed in.
        /// </summary>
        private void GetCostRes(ref long Crop,ref long Wood, ref long Metal, ref long Stone)
        {
            if (API.DataService.StateRunning<ResourceInfoService>())
            {
                ResourceInfoService resService = API.DataService.Get<ResourceInfoService>();
                if (resService != null)
                {
                    ResourceInfo crop = resService.GetResource(ResType.RESOURCE_TYPE_CROP);
                    if (crop != null)
                    {
                        Crop = crop.mHourConsume;
                    }
                    ResourceInfo wood = resService.GetResource(ResType.RESOURCE_TYPE_WOOD);
                    if (wood != null)
                    {
                        Wood = wood.mHourConsume;
                    }
                    ResourceInfo metal = resService.GetResource(ResType.RESOURCE_TYPE_METAL);
                    if (metal != null)
                    {
                        Metal = metal.mHourConsume;
                    }
                    ResourceInfo stone = resService.GetResource(ResType.RESOURCE_TYPE_STONE);
                    if (stone != null)
                    {
                        Stone = stone.mHourConsume;
                    }
                }
            }
        }
        /// <summary>
        /// Orders by ascending CityType: main city (0), then other cities (1), then extra cities
        /// (2). Within one type, SortByRedif decides. Example: x of type 2 and y of type 0 returns
        /// 1, which places x after y.
        /// </summary>
        private int SortByType(RedifInfo redifInfox,RedifInfo redifInfoy) 
        {
            if(redifInfoy.CityType < redifInfox.CityType) 
            {
                return 1;
            }
            else if (redifInfoy.CityType > redifInfox.CityType)
            {
                return -1;
            }
            return SortByRedif(redifInfox, redifInfoy);
        }
        /// <summary>
        /// Orders by descending TotalRedif: x with 500 and y with 200 returns -1, so x comes first.
        /// Equal totals return 0, and because List.Sort is not stable, the order of such entries is
        /// not fixed.
        /// </summary>
        private int SortByRedif(RedifInfo redifInfox, RedifInfo redifInfoy)
        {
            if (redifInfoy.TotalRedif < redifInfox.TotalRedif)
            {
                return -1;
            }
            else if (redifInfoy.TotalRedif > redifInfox.TotalRedif)
            {
                return 1;
            }
            return 0;
        }
        /// <summary>
        /// Clears the selection and the entries, cancels a pending OnNextOpen, removes the
        /// listeners from a shown panel and hides it. HasQuery and the jump coordinates are left as
        /// they are; Start resets HasQuery.
        /// </summary>
        public override bool Stop()
        {
            if (!base.Stop())
            {
                return false;
            }
            TotalCount = 0;
            mSelectUID = string.Empty;
            dictionary.Clear();
            API.NextFrame.Remove(OnNextOpen);
            if (mPanel != null)
            {
                mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.RemoveEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnPanleShow);
                mPanel.RemoveEventListener(SoliderSourceCellItem.JUMPTO, OnJumToHandler);
                mPanel.RemoveEventListener(SoliderSourceCellItem.REDIFINF, OnRedifHanlder);
                mPanel.RemoveEventListener(SoliderSourceCellItem.REDIFCAV, OnRedifHanlder);
                mPanel.RemoveEventListener(SoliderSourceCellItem.REDIFARC, OnRedifHanlder);
                mPanel.RemoveEventListener(SoliderSourceCellItem.DISSOLVE, OnDissolveHanlder);
            }
            Helper.GUI.HidePanel<SoliderSourcePanel>();
            // With mPanel null, later Update calls from the cleared RedifInfo entries stop at the
            // check in OnUpdate.
            mPanel = null;
            return true;
        }

        /// <summary>
        /// Destroys the panel after the base service; Stop only hides it.
        /// </summary>
        public override bool Destroy()
        {
            if (!base.Destroy())
            {
                return false;
            }

            Helper.GUI.DestroyPanel<SoliderSourcePanel>();

            return true;
        }

        public override bool Reset()
        {
            if (!base.Reset())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Closing is routed through the UI service rather than hiding the panel here.
        /// </summary>
        void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<SoliderSourcePanelService>();
        }
    }
    /// <summary>
    /// Holds one city's reserve troops for the panel. It keeps the city's position and type, keeps
    /// three RedifItemData in step with the city's virtual object, and reports the object's arrival
    /// through CallBack and later changes through Update.
    /// </summary>
    public class RedifInfo
    {
        public RedifInfo(string uid, string name,int cityType,int posx,int posy,bool select,Action action,Action update) 
        {
            CityUID = uid;
            CurPosition = name;
            CityType = cityType;
            PosX = posx;
            PosY = posy;
            CallBack = action;
            Update = update;
            Infantry = new RedifItemData();
            Cavalry = new RedifItemData();
            Archer = new RedifItemData();
            // The three item holders are created before this request, so OnCreatObj finds them
            // whenever it runs.
            API.Recived.CreateVirtualObject(CityUID, OnCreatObj);
        }
        public string CityUID { get; private set; }
        /// <summary>
        /// Holds the city name passed in as name.
        /// </summary>
        public string CurPosition { get; private set; }
        /// <summary>
        /// Holds 0, 1 or 2 as set in GetCityRedif; used for sorting.
        /// </summary>
        public int CityType { get; private set; }
        public int PosX { get; private set; }
        public int PosY { get; private set; }
        /// <summary>
        /// Set at construction when the UID matches the preselected city, and by the service when
        /// no other entry is selected.
        /// </summary>
        public bool bSelect { get; set; }
        public RedifItemData Infantry { get; private set; }
        public RedifItemData Cavalry { get; private set; }
        public RedifItemData Archer { get; private set; }
        /// <summary>
        /// Null until OnCreatObj receives an object of this type.
        /// </summary>
        public VirtualCityObject virtualCity { get; private set; }
        private System.Action CallBack;
        private System.Action Update;
        /// <summary>
        /// Sum of the three reserve counts; used to order cities of the same type.
        /// </summary>
        public long TotalRedif
        {
            get 
            {
                return Infantry.RedifCount + Cavalry.RedifCount + Archer.RedifCount;
            }
        }
        /// <summary>
        /// Ignores objects for other UIDs. For this city it copies the reserve counts, clears the
        /// recruiting flags, applies each recruit record, then subscribes to the recruit and
        /// resource records. CallBack runs for a matching UID even when the object is not a
        /// VirtualCityObject.
        /// </summary>
        private void OnCreatObj(string strUID, VirtualObject obj) 
        {
            if (strUID.Equals(CityUID))
            {
                virtualCity = obj as VirtualCityObject;
                if (virtualCity != null)
                {
                    Infantry.RedifCount = virtualCity.RedifInfantry;
                    Cavalry.RedifCount = virtualCity.RedifCavalry;
                    Archer.RedifCount = virtualCity.RedifArcher;
                    // The recruiting flags are cleared first, so a type with no recruit record
                    // shows as idle.
                    Infantry.bRedifing = false;
                    Cavalry.bRedifing = false;
                    Archer.bRedifing = false;
                    if (virtualCity.GetBuildingRecruitRecord != null && virtualCity.GetBuildingRecruitRecord.Data != null && virtualCity.GetBuildingRecruitRecord.Data.Count > 0)
                    {
                        foreach (BuildingRecruitData data in virtualCity.GetBuildingRecruitRecord.Data)
                        {
                            // Record types 2 and 102 go to infantry, 3 and 103 to cavalry, and 4
                            // and 104 to archers; other types are ignored.
                            switch (data.RedifType)
                            {
                                case 2:
                                case 102:
                                    // A positive end time marks the type as recruiting. BuildType
                                    // keeps the record's own type value.
                                    Infantry.bRedifing = data.RecruitEndTime > 0;
                                    Infantry.RedifNum = data.RedifNum;
                                    Infantry.StartRedifTime = data.RecruitStartTime;
                                    Infantry.EndRedifTime = data.RecruitEndTime;
                                    Infantry.BuildType = data.RedifType;
                                    if(virtualCity.GetBuildingRecord != null) 
                                    {
                                        // BuildID becomes the chunk ID of the city's building of
                                        // that type; it keeps its previous value when no such
                                        // building is found.
                                        SBuildingInfo sBuildinginfo = virtualCity.GetBuildingRecord.GetBuildInfoByType(data.RedifType);
                                        if(sBuildinginfo != null) 
                                        {
                                            Infantry.BuildID = sBuildinginfo.mChunkID;
                                        }
                                    }
                                    break;
                                case 3:
                                case 103:
                                    Cavalry.bRedifing = data.RecruitEndTime > 0;
                                    Cavalry.RedifNum = data.RedifNum;
                                    Cavalry.StartRedifTime = data.RecruitStartTime;
                                    Cavalry.EndRedifTime = data.RecruitEndTime;
                                    Cavalry.BuildType = data.RedifType;
                                    if (virtualCity.GetBuildingRecord != null)
                                    {
                                        SBuildingInfo sBuildinginfo = virtualCity.GetBuildingRecord.GetBuildInfoByType(data.RedifType);
                                        if (sBuildinginfo != null)
                                        {
                                            Cavalry.BuildID = sBuildinginfo.mChunkID;
                                        }
                                    }
                                    break;
                                case 4:
                                case 104:
                                    Archer.bRedifing = data.RecruitEndTime > 0;
                                    Archer.RedifNum = data.RedifNum;
                                    Archer.StartRedifTime = data.RecruitStartTime;
                                    Archer.EndRedifTime = data.RecruitEndTime;
                                    Archer.BuildType = data.RedifType;
                                    if (virtualCity.GetBuildingRecord != null)
                                    {
                                        SBuildingInfo sBuildinginfo = virtualCity.GetBuildingRecord.GetBuildInfoByType(data.RedifType);
                                        if (sBuildinginfo != null)
                                        {
                                            Archer.BuildID = sBuildinginfo.mChunkID;
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                    // The subscriptions are made after the initial copy, so later changes arrive
                    // through OnRecordChange and OnResRecordChange.
                    virtualCity.GetBuildingRecruitRecord.RegistCallback(OnRecordChange);
                    virtualCity.GetCityResourceRecord.RegistCallback(OnResRecordChange);
                }
                if (CallBack != null)
                {
                    CallBack.Invoke();
                }
            }
        }
        /// <summary>
        /// On CLEAR all three counts drop to 0. Otherwise the counts are re-read from the city
        /// resource record, and Update runs only if one of them differed. For example, with 250
        /// cached and 300 in the record, infantry becomes 300 and the panel refreshes; an unchanged
        /// record causes no refresh.
        /// </summary>
        private void OnResRecordChange(RecordMode mode, ClientNet.VirtualObejct.VirtualObjectRecord<ResourceInfo> record,ResourceInfo item, int row) 
        {
            bool bChanged = false;
            if (mode == RecordMode.CLEAR)
            {
                Infantry.RedifCount = 0;
                Cavalry.RedifCount = 0;
                Archer.RedifCount = 0;
                bChanged = true;
            }
            else
            {
                // These handlers are registered only when virtualCity is non-null, so they can
                // read it directly.
                if (virtualCity.GetCityResourceRecord != null)
                {
                    if (virtualCity.GetCityResourceRecord.RedifInfantry != Infantry.RedifCount)
                    {
                        Infantry.RedifCount = virtualCity.GetCityResourceRecord.RedifInfantry;
                        bChanged = true;
                    }
                    if (virtualCity.GetCityResourceRecord.RedifCavalry != Cavalry.RedifCount)
                    {
                        Cavalry.RedifCount = virtualCity.GetCityResourceRecord.RedifCavalry;
                        bChanged = true;
                    }
                    if (virtualCity.GetCityResourceRecord.RedifArcher != Archer.RedifCount)
                    {
                        Archer.RedifCount = virtualCity.GetCityResourceRecord.RedifArcher;
                        bChanged = true;
                    }
                }
            }
            if (bChanged && Update != null)
            {
                Update.Invoke();
            }
        }
        /// <summary>
        /// Applies one changed recruit row using the same type mapping as OnCreatObj. It calls
        /// Update on every notification, including a null item or an unknown type.
        /// </summary>
        private void OnRecordChange(RecordMode mode, ClientNet.VirtualObejct.VirtualObjectRecord<BuildingRecruitData> record, BuildingRecruitData item, int row) 
        {
            if (item != null)
            {
                switch (item.RedifType)
                {
                    case 2:
                    case 102:
                        Infantry.bRedifing = item.RecruitEndTime > 0;
                        Infantry.RedifNum = item.RedifNum;
                        Infantry.StartRedifTime = item.RecruitStartTime;
                        Infantry.EndRedifTime = item.RecruitEndTime;
                        Infantry.BuildType = item.RedifType;
                        if (virtualCity.GetBuildingRecord != null)
                        {
                            SBuildingInfo sBuildinginfo = virtualCity.GetBuildingRecord.GetBuildInfoByType(item.RedifType);
                            if (sBuildinginfo != null)
                            {
                                Infantry.BuildID = sBuildinginfo.mChunkID;
                            }
                        }
                        break;
                    case 3:
                    case 103:
                        Cavalry.bRedifing = item.RecruitEndTime > 0;
                        Cavalry.RedifNum = item.RedifNum;
                        Cavalry.StartRedifTime = item.RecruitStartTime;
                        Cavalry.EndRedifTime = item.RecruitEndTime;
                        Cavalry.BuildType = item.RedifType;
                        if (virtualCity.GetBuildingRecord != null)
                        {
                            SBuildingInfo sBuildinginfo = virtualCity.GetBuildingRecord.GetBuildInfoByType(item.RedifType);
                            if (sBuildinginfo != null)
                            {
                                Cavalry.BuildID = sBuildinginfo.mChunkID;
                            }
                        }
                        break;
                    case 4:
                    case 104:
                        Archer.bRedifing = item.RecruitEndTime > 0;
                        Archer.RedifNum = item.RedifNum;
                        Archer.StartRedifTime = item.RecruitStartTime;
                        Archer.EndRedifTime = item.RecruitEndTime;
                        Archer.BuildType = item.RedifType;
                        if (virtualCity.GetBuildingRecord != null)
                        {
                            SBuildingInfo sBuildinginfo = virtualCity.GetBuildingRecord.GetBuildInfoByType(item.RedifType);
                            if (sBuildinginfo != null)
                            {
                                Archer.BuildID = sBuildinginfo.mChunkID;
                            }
                        }
                        break;
                }
            }
            if (Update != null)
            {
                Update.Invoke();
            }
        }
    }
    /// <summary>
    /// Per-troop-type state for one city. RedifCount is the reserve count taken from the city
    /// object. bRedifing, RedifNum, the start and end times, BuildType and BuildID come from the
    /// latest recruit record of that type.
    /// </summary>
    public class RedifItemData
    {
        public RedifItemData() { }
        public long RedifCount { get; set; }
        public bool bRedifing { get; set; }
        public long RedifNum { get; set; }
        public long StartRedifTime { get; set; }
        public long EndRedifTime { get; set; }
        public int BuildType { get; set; }
        public int BuildID { get; set; }
    }
}
