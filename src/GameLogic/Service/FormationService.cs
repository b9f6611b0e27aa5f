/*
 * Drives the army formation screen. At Start it collects a city id, an army id and an optional
 * army index or pair of coordinates, then waits until both the hero item prefab and the soldier
 * sub-type serializer have loaded before showing FormationPanel with those values and the city
 * army list. Panel bubble events become custom ARMY_MGT network messages whose first int is a
 * sub-message code. Server replies on that channel are dispatched by OnArmyHandler back into panel
 * updates. The strCityId and strArmyId fields are shared by outgoing requests and incoming
 * replies, and several panel handlers overwrite them with values from the event data.
 */
namespace Civilization.GameLogic.Service
{
    using Civilization.Core.Helpers;
    using Civilization.Core.Net;
    using Civilization.Core.Timer;
    using Civilization.Core.Var;
    using Civilization.Core.Event;
    using Civilization.GameLogic.Delegate;
    using Civilization.GameLogic.Define;
    using Civilization.GameLogic.Event;
    using Civilization.GameLogic.Net;
    using Civilization.GameLogic.ServerData;
    using Civilization.GameLogic.UI;
    using Civilization.Launch.Delegate;
    using Civilization.Launch.Event;
    using Civilization.Lanuch.Serializer;
    using Civilization.Launch.Helpers;
    using Civilization.Lanuch.Utils;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Each lifecycle override does its own work only when the base call returns true, and returns
    /// false otherwise.
    /// </summary>
    public class FormationService : BaseService
    {
        /// <summary>
        /// Set by OpenPanel from ShowPanel and cleared in Destroy; the reply and data event
        /// handlers check it for null before use, since they can run while no panel is shown.
        /// </summary>
        private FormationPanel panel;
        /// <summary>
        /// Loaded asynchronously and kept across Start calls, so a later open can skip the load.
        /// Together with mHeroItem it gates OpenPanel. Destroy destroys it and clears it.
        /// </summary>
        private SoldierSubTypeLvSerializer mSoldierSubTypeSer;
        /// <summary>
        /// Hero item prefab loaded from ResourceDefine.HeroItemPath and passed to panel.Init;
        /// ClearHeroItem releases it in Destroy.
        /// </summary>
        private GameObject mHeroItem;
        /// <summary>
        /// City UID taken from Start's first value. SendAddGeneral and SendChangeGeneral replace it
        /// with the city from the panel event, and formation, change and count requests send it.
        /// </summary>
        private string strCityId;
        /// <summary>
        /// Read from Start and forwarded to the panel only when nArmyIndex is -1, together with
        /// mnDataY.
        /// </summary>
        private int mnDataX;
        private int mnDataY;
        /// <summary>
        /// Army UID that requests target. OnRemoveTransfer closes the screen when a removed
        /// transfer matches it.
        /// </summary>
        private string strArmyId;
        /// <summary>
        /// Third Start value, or 0 when absent; -1 signals that two coordinate ints follow it.
        /// </summary>
        private int nArmyIndex;
        /// <summary>
        /// Cap on the list built by GetArmyInfoAll: armies of the selected city fill it first, then
        /// free armies until it holds ten.
        /// </summary>
        private const int MAX_ARMY_COUNT = 10;
        /// <summary>
        /// Client-to-server sub-message codes. The methods below write them as literal ints at the
        /// front of an ARMY_MGT store; for example 14 matches CS_SUB_MSG_QUERY_CREATE_ARMIES_COUNT
        /// and 8 matches CS_SUB_MSG_ARMY_CHOOSE_FORMATION.
        /// </summary>
        public enum CS_SUB_MSG
        {
            CS_SUB_MSG_ARMY_ADD = 1,
            CS_SUB_MSG_ARMY_REMOVE = 2,
            CS_SUB_MSG_QUERY_RECRUIT = 3,
            /// <summary>
            /// Alias sharing the value 3 with CS_SUB_MSG_QUERY_RECRUIT, so both names convert to
            /// the same int.
            /// </summary>
            CS_SUB_MSG_ARMY_QUERY_RECRUIT = CS_SUB_MSG_QUERY_RECRUIT,
            CS_SUB_MSG_ARMY_RECRUIT = 4,
            CS_SUB_MSG_QUERY_ARMIES_COUNT = 5,
            CS_SUB_MSG_ARMY_ARMY_HEROS = 7,
            CS_SUB_MSG_ARMY_CHOOSE_FORMATION = 8,
            CS_SUB_MSG_QUERY_TRANSFER = 9,
            CS_SUB_MSG_REMOVE_TRANSFER = 10,
            CS_SUB_MSG_QUERY_MY_ARMIES = 12,
            CS_SUB_MSG_QUERY_MAX_ARMIES = 13,
            CS_SUB_MSG_QUERY_CREATE_ARMIES_COUNT = 14,
            CS_SUB_MSG_FIRE_ARMY_FORCED = 15,
            CS_SUB_MSG_FIRE_ALL_ARMY_FORCED = 17
        }

        /// <summary>
        /// Server-to-client sub-message codes, read at index 2 of ARMY_MGT replies. OnArmyHandler
        /// acts on only five of them; the rest, such as ARMY_ADD and CANCEL_RECRUIT, fall through
        /// to its default case.
        /// </summary>
        public enum SC_SUB_MSG
        {
            SC_SUB_MSG_ARMY_ADD = 1,
            SC_SUB_MSG_ARMY_REMOVE = 2,
            SC_SUB_MSG_ARMY_QUERY_RECRUIT = 3,
            SC_SUB_MSG_CANCEL_RECRUIT = 5,
            SC_SUB_MSG_ARMY_ARMY_HEROS = 7,
            SC_SUB_MSG_ARMY_CHANGE_FORMATION = 8,
            SC_SUB_MSG_QUERY_TRANSFER = 9,
            SC_SUB_MSG_REMOVE_TRANSFER = 10,
            SC_SUB_MSG_QUERY_MAX_ARMIES = 13,
            SC_SUB_MSG_QUERY_CREATE_ARMIES_COUNT = 14,
            SC_SUB_MSG_ARMY_RECRUIT_MARCH = 15
        }

        /// <summary>
        /// Per-city army counts, rebuilt by OnCityArmyCountHandler with the main city first.
        /// OpenPanel hands this list to the panel, and FreshCityArmyInfo passes it again after each
        /// rebuild.
        /// </summary>
        private List<CityArmyInfo> CityArmyInfos = new List<CityArmyInfo>();

        public FormationService()
        {
        }

        /// <summary>
        /// Registers both network handlers and then sends the create-armies-count query at once, so
        /// the city army counts can arrive before the panel is first opened.
        /// </summary>
        public override bool Create()
        {
            if (base.Create())
            {
                API.Recived.RegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_ARMY_MGT, new NetReciveManager.OnCustom(this.OnArmyHandler));
                API.Recived.RegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_UNION, new NetReciveManager.OnCustom(this.OnUnionHandler));
                this.QueryCityCanArmyCount();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Acts on the union channel only for REMOVE_TRANSFER, whose code is read at index 2;
        /// OnRemoveTransfer continues reading at index 3. Other union sub-messages are ignored
        /// here.
        /// </summary>
        private void OnUnionHandler(VarStore args)
        {
            int position = 2;
            AllianceFortMainPanelService.SC_SUB_MSG_UNION sc_sub_msg = (AllianceFortMainPanelService.SC_SUB_MSG_UNION) args.GetInt(position++);
            if (sc_sub_msg == AllianceFortMainPanelService.SC_SUB_MSG_UNION.SC_SUB_MSG_REMOVE_TRANSFER)
            {
                this.OnRemoveTransfer(position, args);
            }
        }

        /// <summary>
        /// Closes this screen when the army UID of the removed transfer, the first value at p,
        /// equals the army being edited.
        /// </summary>
        private void OnRemoveTransfer(int p, VarStore args)
        {
            string str = args.GetString(p++);
            if (str.Equals(this.strArmyId))
            {
                API.UIService.Close<FormationService>();
            }
        }

        /// <summary>
        /// Serializer load callback. It stores the result and retries OpenPanel, which shows the
        /// panel only once mHeroItem is also set. A result of the wrong type logs an error and
        /// leaves the panel unopened.
        /// </summary>
        private void OnSoldierSubTypeConfigLoad(string strSerializerName, Serializer serializer, VarStore varStore)
        {
            SoldierSubTypeLvSerializer serializer2 = serializer as SoldierSubTypeLvSerializer;
            if (serializer2 == null)
            {
                LogHelper.LogError(new object[] { "FormationSerializer is NULL" });
            }
            else
            {
                this.mSoldierSubTypeSer = serializer2;
                this.OpenPanel();
            }
        }

        /// <summary>
        /// Sends sub-message 14 with no payload. The server's sub-message 14 reply is parsed by
        /// OnCityArmyCountHandler. This is called on Create and again after army hero and removal
        /// replies, keeping the city counts current.
        /// </summary>
        private void QueryCityCanArmyCount()
        {
            VarStore store = VarStore.CreateVarStore();
            store.AddInt(14);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_MGT, store);
        }

        /// <summary>
        /// Prefab load callback. A non-GameObject result logs an error; otherwise the prefab is
        /// stored and OpenPanel is retried.
        /// </summary>
        private void OnLoadHero(UnityEngine.Object oAsset, string strFileName, VarStore varStore)
        {
            GameObject heroItem = oAsset as GameObject;
            if (heroItem == null)
            {
                LogHelper.LogError(new object[] { "HeroItem is NULL" });
            }
            else
            {
                this.mHeroItem = heroItem;
                this.OpenPanel();
            }
        }

        /// <summary>
        /// Handles general data changes. Index 0 holds a ViewMode: UPDATEVIEWOBJ carries one
        /// General at index 1, which is updated in place, and any other mode rebuilds the whole
        /// general list. An event with no payload is ignored.
        /// </summary>
        private void OnChangeGeneral(ObjectEvent oEvent)
        {
            VarStore data = oEvent.data;
            if (data != null)
            {
                ViewMode mode = (ViewMode) data.GetInt(0);
                if (mode == ViewMode.UPDATEVIEWOBJ)
                {
                    General general = data.GetObject(1) as General;
                    if ((general != null) && (this.panel != null))
                    {
                        this.panel.UpdateGeneralAllItem(general);
                    }
                }
                else if (this.panel != null)
                {
                    this.panel.RefreshGeneralList();
                }
            }
        }

        /// <summary>
        /// Handles army data changes. It acts only when the first int is 5 and is followed by an
        /// ArmyInfo, and then rebuilds the army list from ArmyInfoService. Position is reset first
        /// so reading starts at the first value, whatever earlier readers left there.
        /// </summary>
        private void OnChangeArmy(ObjectEvent oEvent)
        {
            if (((this.panel != null) && (oEvent != null)) && (oEvent.data != null))
            {
                oEvent.data.Position = 0;
                int num = oEvent.data.GetInt();
                if (num == 5)
                {
                    ArmyInfo info = oEvent.data.GetObject() as ArmyInfo;
                    if (info != null)
                    {
                        this.GetArmyInfoAll();
                    }
                }
            }
        }

        /// <summary>
        /// Reads the launch values in order: city UID, army UID, an optional army index and, when
        /// the index is -1, two coordinates. When no army UID is given and armies are loaded, it
        /// picks the army tied to the city and writes that UID back into the caller's VarStore. It
        /// returns false when there is no VarStore.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (!base.Start(varStore))
            {
                return false;
            }
            if (varStore == null)
            {
                LogHelper.LogError(new object[] { "VarStore is NULL" });
                return false;
            }
            // The Get calls below read sequentially from Position, so reading must start from the
            // first value.
            varStore.Position = 0;
            this.strCityId = varStore.GetString();
            this.strArmyId = varStore.GetString();
            // Example: the values ("c1", "") with armies loaded select GetArmyByCityUID("c1").
            // When no army belongs to c1, strArmyId stays empty.
            if (string.IsNullOrEmpty(this.strArmyId) && API.DataService.StateRunning<ArmyInfoService>())
            {
                DictionaryEx<int, ArmyInfo> freeArmys = API.DataService.Get<ArmyInfoService>().ArmyList;
                if ((freeArmys != null) && (freeArmys.Count > 0))
                {
                    ArmyInfo info = API.DataService.Get<ArmyInfoService>().GetArmyByCityUID(this.strCityId);
                    if (info == null)
                    {
                        strArmyId = string.Empty;
                    }
                    else
                    {
                        this.strArmyId = info.strUID;
                    }
                    // When slot 1 already exists it is overwritten with the chosen UID; otherwise
                    // the UID is appended after the city.
                    if (varStore.GetCount() > 1)
                    {
                        varStore.SetString(1, this.strArmyId);
                    }
                    else
                    {
                        varStore.AddString(this.strArmyId);
                    }
                }
            }
            // The index is only read when a third value exists. Otherwise nArmyIndex is reset to
            // its default of 0.
            if (varStore.GetCount() > 2)
            {
                this.nArmyIndex = varStore.GetInt();
            }
            else
            {
                this.nArmyIndex = 0;
            }
            // -1 means the caller also passed X and Y after the index. They are read in that order
            // and forwarded by OpenPanel.
            if (this.nArmyIndex == -1)
            {
                mnDataX = varStore.GetInt();
                mnDataY = varStore.GetInt();
            }
            // Shows the panel immediately when both assets are still cached from an earlier Start;
            // otherwise this call returns early.
            this.OpenPanel();
            // Only missing results are loaded, asynchronously. Each callback calls OpenPanel
            // again, which only proceeds once both results are stored.
            if (this.mHeroItem == null)
            {
                Helper.Asset.LoadAssetAsync(API.StringHelper.StringBuilder(new object[] { ResourceDefine.HeroItemPath, "HeroItem" }), new AssetCallback(this.OnLoadHero), null);
            }
            if (this.mSoldierSubTypeSer == null)
            {
                API.Serial.GetSerializerAsync<SoldierSubTypeLvSerializer>(new OnSerializerLoaded(this.OnSoldierSubTypeConfigLoad), null);
            }
            return true;
        }

        /// <summary>
        /// Does nothing until both mHeroItem and mSoldierSubTypeSer are set, so it can be called
        /// from Start and from either load callback in any order. The store it builds mirrors
        /// Start's layout: city, army, index, X and Y only for index -1, and then the city army
        /// list.
        /// </summary>
        private void OpenPanel()
        {
            if ((this.mHeroItem == null) || (this.mSoldierSubTypeSer == null))
            {
                return;
            }
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddString(this.strCityId);
            varStore.AddString(this.strArmyId);
            varStore.AddInt(this.nArmyIndex);
            if (this.nArmyIndex == -1)
            {
                varStore.AddInt(this.mnDataX);
                varStore.AddInt(this.mnDataY);
            }
            varStore.AddObject(this.CityArmyInfos);
            // After a successful show, this adds the panel listeners that Stop removes again.
            this.panel = Helper.GUI.ShowPanel<FormationPanel>(varStore);
            if (this.panel != null)
            {
                this.panel.AddEventListener(DispatchEventDefine.PANELEVENT_SHOW, new OnBubbleEventHandler(this.OnPanelShow));
                this.panel.AddEventListener(FormationPanel.SHOW_HERO_INFO, new OnBubbleEventHandler(this.OnShowHeroInfo));
                this.panel.AddEventListener(FormationPanel.ADD_GENERAL, new OnBubbleEventHandler(this.SendAddGeneral));
                this.panel.AddEventListener(FormationPanel.CHANGE_GENERAL, new OnBubbleEventHandler(this.SendChangeGeneral));
                this.panel.AddEventListener(FormationPanel.CHANGE_FORMATION, new OnBubbleEventHandler(this.SendFormation));
                this.panel.AddEventListener(FormationPanel.QUERY_ARMYHERO, new OnBubbleEventHandler(this.QueryArmyGeneralInfo));
                this.panel.AddEventListener(0x17fa1, new OnBubbleEventHandler(this.OnClickPanel));
                this.panel.AddEventListener(FormationPanel.QUERY_CITY_COUNT, new OnBubbleEventHandler(this.QueryCityCount));
                this.panel.AddEventListener(FormationPanel.DISSOLVE_ARMY, new OnBubbleEventHandler(this.DissolveArmy));
                this.panel.AddEventListener(FormationPanel.OPEN_SAVEFORMATION, new OnBubbleEventHandler(this.OpenSaveFormation));
                this.panel.AddEventListener(FormationPanel.SELECT_CITY, new OnBubbleEventHandler(this.OnSelectCity));
            }
        }

        /// <summary>
        /// Rebuilds the army list for the city the panel now reports as selected.
        /// </summary>
        private void OnSelectCity(BubbleEventBase bEvent)
        {
            this.GetArmyInfoAll();
        }

        /// <summary>
        /// Opens the save-army screen with the panel's event payload unchanged; events without data
        /// are ignored.
        /// </summary>
        private void OpenSaveFormation(BubbleEventBase bEvent)
        {
            BubbleEvent bubbleEvent = bEvent as BubbleEvent;
            if ((bubbleEvent != null) && (bubbleEvent.data != null))
            {
                API.UIService.Open<SaveArmyPanelService>(bubbleEvent.data);
            }
        }

        /// <summary>
        /// Sends sub-message 15 (CS_SUB_MSG_FIRE_ARMY_FORCED) for the current strArmyId.
        /// </summary>
        private void DissolveArmy(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if ((uiEvent != null) && (uiEvent.data != null))
            {
                int num = uiEvent.data.GetInt(0);
                VarStore store = VarStore.CreateVarStore();
                store.AddInt(15);
                store.AddString(this.strArmyId);
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_MGT, store);
            }
        }

        /// <summary>
        /// Closes the screen whichever value the bool at index 0 holds; events without data leave
        /// it open.
        /// </summary>
        private void OnClickPanel(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if ((uiEvent != null) && (uiEvent.data != null))
            {
                bool flag = uiEvent.data.GetBool(0);
                if (flag)
                {
                    API.UIService.Close<FormationService>();
                }
                else
                {
                    API.UIService.Close<FormationService>();
                }
            }
        }

        /// <summary>
        /// Sends sub-message 8 with the city, the army and the formation id from index 0. The
        /// server's sub-message 8 reply is handled by OnChangeFormation.
        /// </summary>
        private void SendFormation(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if ((uiEvent != null) && (uiEvent.data != null))
            {
                int formation = uiEvent.data.GetInt(0);
                VarStore store = VarStore.CreateVarStore();
                store.AddInt(8);
                store.AddString(this.strCityId);
                store.AddString(this.strArmyId);
                store.AddInt(formation);
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_MGT, store);
            }
        }

        /// <summary>
        /// Reads the army UID, the add type, the general UID, a chapter id and the city UID in that
        /// order. It stores the army and city as the current ones and sends sub-message 1
        /// (CS_SUB_MSG_ARMY_ADD).
        /// </summary>
        private void SendAddGeneral(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if ((uiEvent != null) && (uiEvent.data != null))
            {
                uiEvent.data.Position = 0;
                strArmyId = uiEvent.data.GetString();
                int type = uiEvent.data.GetInt();
                string generalUID = uiEvent.data.GetString();
                int chapterId = 0;
                chapterId = uiEvent.data.GetInt();
                string cityUID = uiEvent.data.GetString();
                this.strCityId = cityUID;
                VarStore store = VarStore.CreateVarStore();
                store.AddInt(1);
                store.AddString(cityUID);
                store.AddString(this.strArmyId);
                store.AddInt(type);
                store.AddString(generalUID);
                // The chapter id is always read from the event but sent only for type 1; for any
                // other type the message ends with the general UID.
                if (type == 1)
                {
                    store.AddInt(chapterId);
                }
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_MGT, store);
            }
        }

        /// <summary>
        /// Reads a city UID, an army UID and an int, makes the first two the current ids, and sends
        /// them as sub-message 2. The matching reply is handled by OnRemoveGeneral.
        /// </summary>
        private void SendChangeGeneral(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if ((uiEvent != null) && (uiEvent.data != null))
            {
                uiEvent.data.Position = 0;
                this.strCityId = uiEvent.data.GetString();
                this.strArmyId = uiEvent.data.GetString();
                int p = uiEvent.data.GetInt();
                VarStore store = VarStore.CreateVarStore();
                store.AddInt(2);
                store.AddString(this.strCityId);
                store.AddString(this.strArmyId);
                store.AddInt(p);
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_MGT, store);
            }
        }

        /// <summary>
        /// Opens the hero card screen with the panel's payload as its start data.
        /// </summary>
        private void OnShowHeroInfo(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if ((uiEvent != null) && (uiEvent.data != null))
            {
                API.UIService.Open<NewHeroCardInfoPanelSvr>(uiEvent.data);
            }
        }

        /// <summary>
        /// Runs when the panel is shown. It initializes the panel with the serializer, the
        /// WearyValue game config parsed with 0 as the IntParse fallback, the role's formation hero
        /// count and the hero prefab, and then starts listening for general and army data changes.
        /// </summary>
        private void OnPanelShow(BubbleEventBase bEvent)
        {
            int snum = API.StringHelper.IntParse(API.Text.GetGameConfigString(GameConfigDefine.WearyValue), 0);
            this.panel.Init(this.mSoldierSubTypeSer, snum, API.Role.FormationHeroNum, this.mHeroItem);
            API.Event.Add(Civilization.Launch.Event.EventDefine.GeneralInfoDataView_Change, new OnEventDelegate(this.OnChangeGeneral));
            API.Event.Add(Civilization.Launch.Event.EventDefine.ArmyInfoDataView_Change, new OnEventDelegate(this.OnChangeArmy));
            // Fills the general list. It asks the server for the current army's heroes only when
            // that army already has a general, and otherwise shows an empty army.
            this.OnArmyHeros();
            if (this.bHasGeneralByArmy())
            {
                this.QueryArmyGeneralInfo(null);
            }
            else
            {
                this.panel.ShowArmyGeneral(0, null, 0);
            }
            this.GetArmyInfoAll();
        }

        /// <summary>
        /// Asks the panel for a city and an empty army slot, and fills restArmySlot from the panel.
        /// It then sends the recommended general's UID on the formation channel. When the
        /// recommendation carries a hero list, it also asks ArmyInfoService to recruit that army's
        /// troops to full.
        /// </summary>
        public string RequestAddGeneral(CustomFormationRecData customFormationRecData, ref int restArmySlot)
        {
            if (panel != null && customFormationRecData != null)
            {
                string generalUID = customFormationRecData.UID;
                string cityUid = string.Empty;
                string armyUid = string.Empty;
                panel.GetCityUIDAndEmptyArmyUID(ref cityUid, ref armyUid, ref restArmySlot);

                VarStore store = VarStore.CreateVarStore();
                store.AddInt(3);  //一键上阵
                store.AddString(generalUID);
                store.AddString(cityUid);
                store.AddString(armyUid);
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_FORMATION_ARYM, store);		//自动上阵
                ArmyInfoService armyInfoService = API.DataService.Get<ArmyInfoService>();
                if (customFormationRecData.heroList != null && armyInfoService != null)
                {
                    armyInfoService.SendAutoRecruitTroopsToFull(cityUid, armyUid, customFormationRecData.heroList);
                }
                // Returns the army UID chosen by the panel. When there is no panel or no data, an
                // empty string is returned and nothing is sent.
                return armyUid;
            }
            return string.Empty;
        }

        /// <summary>
        /// 根据cityUID获取城池名字
        /// </summary>
        /// <param name="strCityUID"></param>
        /// <returns></returns>
        public string GetCityNameByCityUID(string strCityUID)
        {
            // Returns the name of the first entry whose UID matches, skipping null entries; when
            // no city matches, an empty string is returned.
            if (CityArmyInfos != null)
            {
                for (int i = 0; i < CityArmyInfos.Count; i++)
                {
                    if (CityArmyInfos[i] != null && CityArmyInfos[i].CityUID == strCityUID)
                    {
                        return CityArmyInfos[i].CityName;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// 查询上限
        /// </summary>
        public void QueryCityCount(BubbleEventBase bEvent)
        {
            // Sends sub-message 7 with the current city UID; the event argument is not read.
            VarStore store = VarStore.CreateVarStore();
            store.AddInt(7);
            store.AddString(this.strCityId);		//城市UID
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_MGT, store);			//查询
        }

        /// <summary>
        /// Sends sub-message 7 for one army. From a panel event, the army UID at index 0 becomes
        /// the current army; called with null, as from OnPanelShow, it keeps the existing
        /// strArmyId. The reply is handled by OnArmyGeneralInfo.
        /// </summary>
        public void QueryArmyGeneralInfo(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if ((uiEvent != null) && (uiEvent.data != null))
            {
                this.strArmyId = uiEvent.data.GetString(0);
            }
            VarStore store = VarStore.CreateVarStore();
            store.AddInt(7);
            store.AddString(this.strArmyId);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_MGT, store);			//查询
        }

        /// <summary>
        /// True only when ArmyInfoService is running and holds an army whose UID equals strArmyId
        /// and whose generalUID is non-empty. An empty or missing army list gives false.
        /// </summary>
        private bool bHasGeneralByArmy()
        {
            if (API.DataService.StateRunning<ArmyInfoService>())
            {
                DictionaryEx<int, ArmyInfo> armyList = API.DataService.Get<ArmyInfoService>().ArmyList;
                if ((armyList == null) || (armyList.Count < 1))
                {
                    return false;
                }
                List<ArmyInfo> list = new List<ArmyInfo>();
                list.AddRange(armyList.Values);
                foreach (KeyValuePair<int, ArmyInfo> pair in armyList)
                {
                    if (pair.Value.strUID.Equals(this.strArmyId) && !string.IsNullOrEmpty(pair.Value.generalUID))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Parses the sub-message 14 reply. From p onward, values come in triples of city UID,
        /// current army count and max count, so the city count is the remaining values divided by
        /// 3; for example, 9 values give 3 cities. Triples whose city CityInfoService does not know
        /// are skipped.
        /// </summary>
        private void OnCityArmyCountHandler(int p, VarStore args)
        {
            // Clearing first means the panel receives an empty list when CityInfoService is not
            // running.
            this.CityArmyInfos.Clear();
            if (API.DataService.StateRunning<CityInfoService>())
            {
                CityInfoService cityInfoService = API.DataService.Get<CityInfoService>();
                if (cityInfoService != null)
                {
                    // Integer division drops a trailing partial triple; for example, 7 remaining
                    // values give 2 cities.
                    int count = (args.GetCount() - p) / 3;
                    int index = 0;

                    CityArmyInfo mainCityArmyInfo = null;
                    while (count > index)
                    {
                        string cityUid = args.GetString(p++);
                        int curCount = args.GetInt(p++);
                        int maxCount = args.GetInt(p++);
                        City data = cityInfoService.GetCityByUID(cityUid);
                        if (data != null)
                        {
                            CityArmyInfo info = new CityArmyInfo(index, cityUid, data.strName, curCount, maxCount, data.nMainCity, data.Level);
                            if (info.IsMainCity)
                            {
                                mainCityArmyInfo = info;
                            }
                            else
                            {
                                this.CityArmyInfos.Add(info);
                            }
                        }
                        // Advances even for skipped cities, so the constructor receives each
                        // city's position in the reply; SetIndex below replaces it.
                        index++;
                    }

                    // The main city is held aside during the level sort and then inserted at the
                    // front. Every entry is then renumbered to its final position; for example, a
                    // level 2 main city followed by cities of levels 3 and 5 become indices 0, 1
                    // and 2 as main city, 5, 3.
                    CityArmyInfos.Sort(SortByLevel);
                    if (mainCityArmyInfo != null) 
                    {
                        CityArmyInfos.Insert(0, mainCityArmyInfo);
                    }
                    int i = 0;
                    foreach (CityArmyInfo armyInfo in CityArmyInfos)
                    {
                        armyInfo.SetIndex(i);
                        i++;
                    }
                }
            }

            if (this.panel != null)
            {
                this.panel.FreshCityArmyInfo(this.CityArmyInfos);
            }
        }

        /// <summary>
        /// Orders by Level, highest first: it returns 1 when y's level is higher, moving x after y.
        /// </summary>
        private int SortByLevel(CityArmyInfo armyInfox, CityArmyInfo armyInfoy)
        {
            if (armyInfoy.Level > armyInfox.Level)
                return 1;
            else if (armyInfoy.Level < armyInfox.Level)
                return -1;
            return 0;
        }


        /// <summary>
        /// Parses army management replies. The sub-message code sits at index 2, and each handler
        /// starts reading at index 3. Codes not listed, including ARMY_ADD, are ignored.
        /// </summary>
        private void OnArmyHandler(VarStore args)
        {
            int position = 2;
            switch (((SC_SUB_MSG)args.GetInt(position++)))
            {
                case SC_SUB_MSG.SC_SUB_MSG_ARMY_REMOVE:
                    this.OnRemoveGeneral(position, args);
                    break;
                case SC_SUB_MSG.SC_SUB_MSG_ARMY_ARMY_HEROS:
                    this.OnArmyGeneralInfo(position, args);
                    break;
                case SC_SUB_MSG.SC_SUB_MSG_ARMY_CHANGE_FORMATION:
                    this.OnChangeFormation(position, args);
                    break;
                case SC_SUB_MSG.SC_SUB_MSG_QUERY_MAX_ARMIES:
                    this.OnQueryCityArmyCount(position, args);
                    break;
                case SC_SUB_MSG.SC_SUB_MSG_QUERY_CREATE_ARMIES_COUNT:
                    this.OnCityArmyCountHandler(position, args);
                    break;                 
                default:
                    break;
            }
        }

        /// <summary>
        /// Parses the sub-message 13 reply. The first int is read but not used; the second is the
        /// army maximum passed to the panel.
        /// </summary>
        private void OnQueryCityArmyCount(int p, VarStore args)
        {
            int num = args.GetInt(p++);
            int armyMax = args.GetInt(p++);
            if (this.panel != null)
            {
                this.panel.SetArmyMax(armyMax);
            }
        }

        /// <summary>
        /// Builds up to MAX_ARMY_COUNT armies for the city the panel has selected: that city's
        /// armies first, then free armies from GetFreeArmy until the cap. For example, 7 city
        /// armies leave room for 3 free ones. The result is sorted with SortArmyList and handed to
        /// the panel.
        /// </summary>
        private void GetArmyInfoAll()
        {
            string cityUID = string.Empty;
            string armyUID = string.Empty;
            if (this.panel != null)
            {
                // Without a panel, cityUID stays empty, so only armies whose city UID equals the
                // empty string match the filter below.
                this.panel.GetCityUIDAndArmyUID(ref cityUID, ref armyUID);
            }
            List<ArmyInfo> armyInfoAll = new List<ArmyInfo>();
            if (API.DataService.StateRunning<ArmyInfoService>())
            {
                DictionaryEx<int, ArmyInfo> armyList = API.DataService.Get<ArmyInfoService>().ArmyList;
                {
                    foreach (KeyValuePair<int, ArmyInfo> pair in armyList)
                    {
                        if (pair.Value.strCityUID.Equals(cityUID) && (armyInfoAll.Count < MAX_ARMY_COUNT))
                        {
                            armyInfoAll.Add(pair.Value);
                        }
                    }
                    if (armyInfoAll.Count < MAX_ARMY_COUNT)
                    {
                        List<ArmyInfo> freeArmys = API.DataService.Get<ArmyInfoService>().GetFreeArmy();
                        for (int index = 0; index < freeArmys.Count; index++)
                        {
                            armyInfoAll.Add(freeArmys[index]);
                            if (armyInfoAll.Count == MAX_ARMY_COUNT)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            // When ArmyInfoService is not running, an empty list is still sorted and handed to the
            // panel.
            armyInfoAll.Sort(SortArmyList);
            if (this.panel != null)
            {
                this.panel.AddArmyInfoAll(armyInfoAll);
            }
        }

        /// <summary>
        /// Comparison for the army list. Armies with a general sort before armies without one, then
        /// armies of the role's main city come first, then city UIDs in string order, and within
        /// one city ContainerPos decides. A null on either side compares equal.
        /// </summary>
        public int SortArmyList(ArmyInfo l, ArmyInfo r)
        {
            if (l == null || r == null)
            {
                return 0;
            }
            if (string.IsNullOrEmpty(l.generalUID) && !string.IsNullOrEmpty(r.generalUID))
            {
                return 1;
            }

            if (string.IsNullOrEmpty(r.generalUID) && !string.IsNullOrEmpty(l.generalUID))
            {
                return -1;
            }
            // Reached only when both sides have a general or both lack one; for example, a
            // main-city army without a general still sorts after any army that has one.
            if (l.strCityUID == API.Role.MainCityUID && r.strCityUID != API.Role.MainCityUID)
            {
                return -1;
            }
            if (l.strCityUID != API.Role.MainCityUID && r.strCityUID == API.Role.MainCityUID)
            {
                return 1;
            }
            int iRet = l.strCityUID.CompareTo(r.strCityUID);
            if (iRet == 0)
            {
                iRet = l.ContainerPos.CompareTo(r.ContainerPos);
            }
            return iRet;
        }

        /// <summary>
        /// Parses the sub-message 8 reply; the new formation id is the only value read.
        /// </summary>
        private void OnChangeFormation(int p, VarStore args)
        {
            int iFormation = args.GetInt(p++);
            if (this.panel != null)
            {
                this.panel.ChangeFormation(iFormation);
            }
        }

        /// <summary>
        /// Parses the sub-message 7 reply: an int, the formation id and a general count, then five
        /// values per general, which are the UID, the recruit time as Int64, the current soldiers,
        /// the army index and one value that is skipped.
        /// </summary>
        private void OnArmyGeneralInfo(int p, VarStore args)
        {
            int num = args.GetInt(p++);
            int iFormation = args.GetInt(p++);
            int generalCount = args.GetInt(p++);
            List<General> generals = new List<General>();
            for (int i = 0; i < generalCount; i++)
            {
                string uid = args.GetString(p++);
                long lRecruitTime = args.GetInt64(p++);
                int nCurSoldiers = args.GetInt(p++);
                int index = args.GetInt(p++);
                // Skips the fifth value of the record, keeping p aligned with the next general.
                p++;
                // UIDs not found locally are dropped, but their values have already been read, so
                // the following records still parse correctly.
                General general = this.GetGeneralByUID(uid);
                if (general != null)
                {
                    // The army fields are set on the clone rather than on the object
                    // GeneralInfoService returned.
                    General item = general.Clone();
                    item.nCurSoldiers = nCurSoldiers;
                    item.nArmyIndex = index;
					item.lRecruitTime = lRecruitTime;
					generals.Add(item);
                }
            }

            if (this.panel != null)
            {
                this.panel.ShowArmyGeneral(num, generals, iFormation);
            }
            // The army list is rebuilt only when at least one general was found, but the city army
            // counts are re-queried in every case.
            if(generals.Count > 0)
            {
                this.GetArmyInfoAll();
            }
            QueryCityCanArmyCount();
        }

        /// <summary>
        /// Returns null when GeneralInfoService is not running, which OnArmyGeneralInfo treats as
        /// an unknown general.
        /// </summary>
        private General GetGeneralByUID(string strUID)
        {
            if (API.DataService.StateRunning<GeneralInfoService>())
            {
                return API.DataService.Get<GeneralInfoService>().GetGeneralByUID(strUID);
            }
            return null;
        }

        /// <summary>
        /// Fills the panel with all generals ordered by HeroManager.SortHeroColorLv. List.Sort
        /// reorders the list object that GetGenerals returned.
        /// </summary>
        private void OnArmyHeros()
        {
            List<General> vecFormationGeneral = new List<General>();
            if ((this.panel != null) && API.DataService.StateRunning<GeneralInfoService>())
            {
                vecFormationGeneral = API.DataService.Get<GeneralInfoService>().GetGenerals;
                vecFormationGeneral.Sort(new Comparison<General>(HeroManager.Instance.SortHeroColorLv));
                this.panel.ShowGeneralAll(vecFormationGeneral);
            }
        }

        /// <summary>
        /// Orders by nColor, highest first, then by nLevel, highest first. A null entry logs an
        /// error and compares equal.
        /// </summary>
        private int SortColor(General general1, General general2)
        {
            if ((general1 == null) || (general2 == null))
            {
                LogHelper.LogError(new object[] { "list data has null!!!!!" });
                return 0;
            }
            int result = general2.nColor.CompareTo(general1.nColor);
            if (result == 0)
            {
                result = general2.nLevel.CompareTo(general1.nLevel);
                if (result == 0)
                { 
                    result = 0;
                }
            }
            return result;
        }

        /// <summary>
        /// Parses the sub-message 2 reply: a count followed by that many general UIDs, which are
        /// handed to the panel. A 0.3 second timer then refreshes the general list once. The city
        /// army counts are re-queried whether or not a panel exists.
        /// </summary>
        private void OnRemoveGeneral(int p, VarStore args)
        {
            List<string> removeUids = new List<string>();
            int removeCount = args.GetInt(p++);
            for (int i = 0; i < removeCount; i++)
            {
                removeUids.Add(args.GetString(p++));
            }
            if (this.panel != null)
            {
                this.panel.ChangeGeneral(removeUids);
                Helper.Timer.CreateNormalTimer("DelayRefreshGeneralList", 0.3f, new OnTimerEvent(this.DelayRefreshGeneralList), null);
            }
            QueryCityCanArmyCount();
        }

        /// <summary>
        /// Timer callback; it refreshes the list only if a panel is still set.
        /// </summary>
        private void DelayRefreshGeneralList(VarStore var)
        {
            if (this.panel != null)
            {
                this.panel.RefreshGeneralList();
            }
        }

        /// <summary>
        /// Removes the panel and data event listeners and hides the panel. It then asks an existing
        /// ChooseArmyPanelService to reload all armies. The panel field and the loaded assets are
        /// kept, so a later Start can show the panel without loading them again.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                if (this.panel != null)
                {
                    this.panel.RemoveEventListener(DispatchEventDefine.PANELEVENT_SHOW, new OnBubbleEventHandler(this.OnPanelShow));
                    this.panel.RemoveEventListener(FormationPanel.SHOW_HERO_INFO, new OnBubbleEventHandler(this.OnShowHeroInfo));
                    this.panel.RemoveEventListener(FormationPanel.ADD_GENERAL, new OnBubbleEventHandler(this.SendAddGeneral));
                    this.panel.RemoveEventListener(FormationPanel.CHANGE_GENERAL, new OnBubbleEventHandler(this.SendChangeGeneral));
                    this.panel.RemoveEventListener(FormationPanel.CHANGE_FORMATION, new OnBubbleEventHandler(this.SendFormation));
                    this.panel.RemoveEventListener(FormationPanel.QUERY_ARMYHERO, new OnBubbleEventHandler(this.QueryArmyGeneralInfo));
                    this.panel.RemoveEventListener(0x17fa1, new OnBubbleEventHandler(this.OnClickPanel));
                    this.panel.RemoveEventListener(FormationPanel.QUERY_CITY_COUNT, new OnBubbleEventHandler(this.QueryCityCount));
                    this.panel.RemoveEventListener(FormationPanel.DISSOLVE_ARMY, new OnBubbleEventHandler(this.DissolveArmy));
                    this.panel.RemoveEventListener(FormationPanel.OPEN_SAVEFORMATION, new OnBubbleEventHandler(this.OpenSaveFormation));
                    this.panel.RemoveEventListener(FormationPanel.SELECT_CITY, new OnBubbleEventHandler(this.OnSelectCity));
                }
                API.Event.Remove(Civilization.Launch.Event.EventDefine.GeneralInfoDataView_Change, new OnEventDelegate(this.OnChangeGeneral));
                API.Event.Remove(Civilization.Launch.Event.EventDefine.ArmyInfoDataView_Change, new OnEventDelegate(this.OnChangeArmy));
                Helper.GUI.HidePanel<FormationPanel>();
                ChooseArmyPanelService service = API.UIService.Get<ChooseArmyPanelService>();
                if (service != null)
                {
                    service.InitAllArmy();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Releases what Create and the asset loads set up. It clears the panel reference, destroys
        /// the hero item and the serializer, unregisters both network handlers and destroys the
        /// FormationPanel.
        /// </summary>
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                this.panel = null;
                this.ClearHeroItem();
                if (this.mSoldierSubTypeSer != null)
                {
                    this.mSoldierSubTypeSer.Destroy();
                    this.mSoldierSubTypeSer = null;
                }
                API.Recived.UnRegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_UNION, new NetReciveManager.OnCustom(this.OnUnionHandler));
                API.Recived.UnRegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_ARMY_MGT, new NetReciveManager.OnCustom(this.OnArmyHandler));
                Helper.GUI.DestroyPanel<FormationPanel>();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Calls Destroy on the prefab's HeroItem component when there is one, and drops the
        /// reference either way.
        /// </summary>
        private void ClearHeroItem()
        {
            if (this.mHeroItem != null)
            {
                HeroItem component = this.mHeroItem.GetComponent<HeroItem>();
                if (component != null)
                {
                    component.Destroy();
                }
            }
            this.mHeroItem = null;
        }
    }
}
