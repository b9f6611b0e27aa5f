/*
 * Runs a fort formation screen. Start reads a city UID, an army UID, an optional army index and,
 * for index -1, two coordinates from the passed VarStore, filling a missing army UID from the army
 * data service. It then starts two async loads: a hero item prefab and a soldier subtype
 * serializer. OpenPanel is called from Start and from each load callback, but shows the
 * FortFormationPanel only once both assets exist and no panel is open. Panel events become custom
 * ARMY_MGT or UNION network requests, and server replies come back through callbacks registered in
 * Create, routed by a sub-message code read at index 2. Stop detaches panel and data listeners and
 * hides the panel; Destroy releases the loaded assets, unregisters the network callbacks and
 * destroys the panel.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Net;
using Civilization.Core.UI;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Launch.Utils;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.Utils;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace Civilization.GameLogic.Service
{
    public class FortFormationSvr : BaseService
    {
        public override bool Create()
        {
            if (!base.Create())
                return false;

            // Callbacks are registered in Create and removed only in Destroy, so server replies
            // keep arriving across Start/Stop cycles; each reply handler checks mPanel before
            // touching the UI.
            API.Recived.RegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_ARMY_MGT, OnArmyHandler);
            API.Recived.RegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_UNION, OnUnionHandler);

            return true;
        }

        /// <summary>
        /// Load callback for the soldier subtype serializer. If the cast fails, mSoldierSubTypeSer
        /// stays null and OpenPanel can never pass its guard.
        /// </summary>
        private void OnSoldierSubTypeConfigLoad(string strSerializerName, Serializer serializer, VarStore varStore)
        {
            SoldierSubTypeLvSerializer sser = serializer as SoldierSubTypeLvSerializer;
            if (sser == null)
            {
                LogHelper.LogError("FormationSerializer is NULL");
                return;
            }

            // Stored before OpenPanel so its guard sees the serializer; if the hero prefab has not
            // arrived yet, the prefab callback opens the panel instead.
            mSoldierSubTypeSer = sser;
            OpenPanel();
        }

        /// <summary>
        /// Load callback for the hero item prefab; it mirrors the serializer callback, so whichever
        /// load finishes second is the one that actually opens the panel.
        /// </summary>
        private void OnLoadHero(UnityEngine.Object oAsset, string strFileName, VarStore varStore)
        {
            GameObject go = oAsset as GameObject;
            if (go == null)
            {
                LogHelper.LogError("HeroItem is NULL");
                return;
            }

            mHeroItem = go;
            OpenPanel();
        }

        /// <summary>
        /// Expected store layout: string city UID, string army UID, then an optional int army
        /// index, then two ints X and Y read only when the index is -1. Returns false without
        /// opening anything when the store is null.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (!base.Start(varStore))
                return false;

            if (varStore == null)
            {
                LogHelper.LogError("VarStore is NULL");
                return false;
            }

            // Reset so the reads below start at the first entry regardless of where a previous
            // reader left the position.
            varStore.Position = 0;

            mStrCityID = varStore.GetString();
            mStrArmyID = varStore.GetString();

            // An empty army UID is resolved from the city: the army found by GetArmyByCityUID, or
            // empty if none. This happens only when the army service is running and holds at least
            // one army.
            if (string.IsNullOrEmpty(mStrArmyID))
            {
                if (API.DataService.StateRunning<ArmyInfoService>())
                {
                    DictionaryEx<int, ArmyInfo> ArmyInfoList = API.DataService.Get<ArmyInfoService>().ArmyList;

                    if (ArmyInfoList != null && ArmyInfoList.Count > 0)
                    {
                        ArmyInfo army = API.DataService.Get<ArmyInfoService>().GetArmyByCityUID(mStrCityID);
                        if (army == null)
                        {
                            mStrArmyID = string.Empty;
                        }
                        else
                        {
                            mStrArmyID = army.strUID;
                        }

                        // Writes the resolved UID back into slot 1 of the caller's store. With a
                        // count of 1 (only the city UID), slot 1 does not exist yet, so it is
                        // appended instead of set.
                        if (varStore.GetCount() > 1)
                        {
                            varStore.SetString(1, mStrArmyID);
                        }
                        else
                        {
                            varStore.AddString(mStrArmyID);
                        }
                    }
                }
            }

            // The army index is read only when a third entry exists; otherwise nArmyIndex keeps
            // its current value, which starts at 0.
            if (varStore.GetCount() > 2)
            {
                nArmyIndex = varStore.GetInt();
            }

            // When the index is not -1, mnDataX and mnDataY are not read here and keep their
            // previous values, which QueryArmyList still sends.
            if (nArmyIndex == -1)
            {
                mnDataX = varStore.GetInt();
                mnDataY = varStore.GetInt();
            }

            // The prefab and serializer are kept after Stop and cleared only in Destroy, so on a
            // later Start this call can open the panel at once; the repeated loads below then hit
            // the mPanel guard.
            OpenPanel();

            string strPath = API.StringHelper.StringBuilder(ResourceDefine.HeroItemPath, "HeroItem");
            Helper.Asset.LoadAssetAsync(strPath, OnLoadHero, null);

            // Serializer load runs in parallel with the prefab load; their completion order does
            // not matter because both callbacks end in OpenPanel.
            API.Serial.GetSerializerAsync<SoldierSubTypeLvSerializer>(OnSoldierSubTypeConfigLoad, null);

            // Sent on every Start with the current coordinates, whether or not they were read from
            // this Start's store.
            QueryArmyList(null);

            return true;
        }

        /// <summary>
        /// Opens the panel only once: it needs both async assets, and a non-null mPanel blocks
        /// reopening until Stop clears it.
        /// </summary>
        private void OpenPanel()
        {
            if (mHeroItem == null || mSoldierSubTypeSer == null || mPanel != null)
                return;

            // The panel's store mirrors Start's layout (city, army, index, optional X and Y) and
            // then adds the CityArmyInfos list as a trailing object.
            VarStore var = VarStore.CreateVarStore();
            var.AddString(mStrCityID);
            var.AddString(mStrArmyID);
            var.AddInt(nArmyIndex);

            // 侦察打开布阵界面，多传mnDataX和mnDataY两个基地的坐标信息
            if (nArmyIndex == -1)
            {
                var.AddInt(mnDataX);
                var.AddInt(mnDataY);
            }

            var.AddObject(CityArmyInfos);
            // If ShowPanel returns null, no listeners are attached and mPanel stays null, so a
            // later OpenPanel call can try again.
            mPanel = Helper.GUI.ShowPanel<FortFormationPanel>(var);
            if (mPanel != null)
            {
                mPanel.AddEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnPanelShow);
                mPanel.AddEventListener(FortFormationPanel.SHOW_HERO_INFO, OnShowHeroInfo);
                mPanel.AddEventListener(FortFormationPanel.ADD_GENERAL, SendAddGeneral);
                mPanel.AddEventListener(FortFormationPanel.CHANGE_GENERAL, SendChangeGeneral);
                mPanel.AddEventListener(FortFormationPanel.CHANGE_FORMATION, SendFormation);
                mPanel.AddEventListener(FortFormationPanel.QUERY_ARMYHERO, QueryArmyGeneralInfo);
                // Events with this numeric id go to OnClickPanel, which closes the service.
                mPanel.AddEventListener(99001, OnClickPanel);
                mPanel.AddEventListener(FortFormationPanel.DISSOLVE_ARMY, DissolveArmy);
            }
        }

        /// <summary>
        /// //解散部队（测试用）
        /// </summary>
        /// <param name="bEvent"></param>
        private void DissolveArmy(BubbleEventBase bEvent)
        {
            // Requires a UIEvent with data. The request carries only the forced-fire sub-code and
            // the current mStrArmyID.
            UIEvent e = bEvent as UIEvent;

            if (e != null)
            {
                if (e.data != null)
                {
                    int type = e.data.GetInt(0);
                    VarStore var = VarStore.CreateVarStore();

                    var.AddInt((int)CS_SUB_MSG.CS_SUB_MSG_FIRE_ARMY_FORCED);
                    var.AddString(mStrArmyID);

                    Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_MGT, var);
                }
            }
        }

        /// <summary>
        /// Both values of the bool at index 0 lead to the same Close call, so any click event that
        /// carries data closes this service.
        /// </summary>
        private void OnClickPanel(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if (uiEvent != null)
            {
                if (uiEvent.data != null)
                {
                    bool bClick = uiEvent.data.GetBool(0);
                    if (bClick)
                    {//补兵和遣散
                        API.UIService.Close<FortFormationSvr>();
                    }
                    else
                    {//关闭
                        API.UIService.Close<FortFormationSvr>();
                    }
                }
            }
        }

        /// <summary>
        /// Passes the panel's event data unchanged as the start store of NewHeroCardInfoPanelSvr.
        /// </summary>
        private void OnShowHeroInfo(BubbleEventBase bEvent)
        {

            UIEvent e = bEvent as UIEvent;

            if (e != null)
            {
                if (e.data != null)
                {
                    API.UIService.Open<NewHeroCardInfoPanelSvr>(e.data);
                }
            }

        }

        /// <summary>
        /// Runs when the panel reports it is shown, so Init always receives assets that OpenPanel
        /// already required to be non-null.
        /// </summary>
        private void OnPanelShow(BubbleEventBase bEvent)
        {
            // The weary value is parsed from a game config string, with 0 passed as the parse
            // fallback.
            int nWearyValue = API.StringHelper.IntParse(API.Text.GetGameConfigString(GameConfigDefine.WearyValue), 0);
            mPanel.Init(mSoldierSubTypeSer, nWearyValue, API.Role.FormationHeroNum, mHeroItem);

            // Subscribed on show and removed in Stop, so data-change refreshes only reach the
            // panel while this service holds one.
            API.Event.Add(EventDefine.GeneralInfoDataView_Change, OnChangeGeneral);
            API.Event.Add(EventDefine.ArmyInfoDataView_Change, OnChangeArmy);

            // 安置所有的武将列表
            OnArmyHeros();

            // With a general in the current army, the panel is filled from a server query plus the
            // local army list. Otherwise it gets an empty army: index 0, no generals, formation 0.
            if (bHasGeneralByArmy())
            {
                // query
                QueryArmyGeneralInfo(null);
                GetArmyInfoAll();
            }
            else
            {
                mPanel.ShowArmyGeneral(0, null, 0);
            }
        }

        //发布武将
        public void RequestAddGeneral(string formationInfo)
        {
            if (mPanel != null)
            {
                //<USER_UID> <USER_UID> <COLOR> <LEVEL> <ACORP> <DCORP> <TYPE> <NAME>   <NUM>  <WEST_STATE>
                //<count>  {<USER_UID>   <ARMYINDEX>   <OLD_ARMYINDEX>}

                string strCityUID = string.Empty;
                string strArmyUID = string.Empty;

                mPanel.GetCityUIDAndArmyUID(ref strCityUID, ref strArmyUID);

                VarStore var = VarStore.CreateVarStore();

                // The leading 3 is the sub-code for this FORMATION_ARYM request; the formation
                // string follows it.
                var.AddInt(3);
                var.AddString(formationInfo);

                var.AddString(strCityUID);//5265 修改为将领所在军队的cityUID 而不是布阵界面的cityUID
                var.AddString(strArmyUID);

                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_FORMATION_ARYM, var);
            }
        }
        /// <summary>
        /// 当前军队是否有将领
        /// </summary>
        /// <returns></returns>
        private bool bHasGeneralByArmy()
        {
            if (API.DataService.StateRunning<ArmyInfoService>())
            {
                DictionaryEx<int, ArmyInfo> ArmyInfoList = API.DataService.Get<ArmyInfoService>().ArmyList;

                if (ArmyInfoList == null || (ArmyInfoList.Count < 1))
                {
                    return false;
                }

                List<ArmyInfo> OrderArmyInfoList = new List<ArmyInfo>();
                OrderArmyInfoList.AddRange(ArmyInfoList.Values);


                foreach (KeyValuePair<int, ArmyInfo> pair in ArmyInfoList)
                {
                    if (pair.Value.strUID.Equals(mStrArmyID)
                        && !string.IsNullOrEmpty(pair.Value.generalUID))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        //升级排序
        private int SortByLevel(CityArmyInfo armyInfox, CityArmyInfo armyInfoy)
        {
            if (armyInfoy.Level > armyInfox.Level)
                return 1;
            else if (armyInfoy.Level < armyInfox.Level)
                return -1;

            return 0;
        }

        /// <summary>
        /// Returns null when the general service is not running, which callers treat the same as an
        /// unknown UID.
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
        /// 取得将领列表排序
        /// </summary>
        private void OnArmyHeros()
        {
            List<General> listGeneral = new List<General>();
            if (mPanel != null)
            {
                if (API.DataService.StateRunning<GeneralInfoService>())
                {
                    listGeneral = API.DataService.Get<GeneralInfoService>().GetGenerals;
                    listGeneral.Sort(HeroManager.Instance.SortHeroColorLv);
                    mPanel.ShowGeneralAll(listGeneral);
                }
            }
        }

        /// <summary>
        ///     根据品质对武将进行排序，降序排序
        /// </summary>
        /// <param name="general1"></param>
        /// <param name="general2"></param>
        /// <returns></returns>
        private int SortColor(General general1, General general2)
        {
            if (general1 == null || general2 == null)
            {
                LogHelper.LogError("list data has null!!!!!");
                return 0;
            }

            int nResult = general2.nColor.CompareTo(general1.nColor); //先比品质

            //品质相同时
            if (nResult == 0)
            {
                nResult = general2.nLevel.CompareTo(general1.nLevel); //再比等级
                //等级相同时
                if (nResult == 0)
                {
                    nResult = 0; //一样的不处理
                }
            }

            return nResult;
        }

        /// <summary>
        /// Removes exactly the listeners OpenPanel added. The panel is hidden rather than
        /// destroyed, and mPanel is cleared so the next OpenPanel shows it again.
        /// </summary>
        public override bool Stop()
        {
            if (!base.Stop())
                return false;

            if (mPanel != null)
            {
                mPanel.RemoveEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnPanelShow);
                mPanel.RemoveEventListener(FortFormationPanel.SHOW_HERO_INFO, OnShowHeroInfo);
                mPanel.RemoveEventListener(FortFormationPanel.ADD_GENERAL, SendAddGeneral);
                mPanel.RemoveEventListener(FortFormationPanel.CHANGE_GENERAL, SendChangeGeneral);
                mPanel.RemoveEventListener(FortFormationPanel.CHANGE_FORMATION, SendFormation);
                mPanel.RemoveEventListener(FortFormationPanel.QUERY_ARMYHERO, QueryArmyGeneralInfo);
                mPanel.RemoveEventListener(99001, OnClickPanel);
                mPanel.RemoveEventListener(FortFormationPanel.DISSOLVE_ARMY, DissolveArmy);
            }

            Helper.GUI.HidePanel<FortFormationPanel>();
            mPanel = null;

            // Matches the subscriptions made in OnPanelShow.
            API.Event.Remove(EventDefine.GeneralInfoDataView_Change, OnChangeGeneral);
            API.Event.Remove(EventDefine.ArmyInfoDataView_Change, OnChangeArmy);

            return true;
        }

        /// <summary>
        /// Before tearing down, asks a running AllianceFortMainPanelService to refresh its army
        /// list so it reflects changes made here.
        /// </summary>
        public override bool Destroy()
        {
            if (!base.Destroy())
                return false;

            if (API.UIService.StateRunning<AllianceFortMainPanelService>())
            {
                API.UIService.Get<AllianceFortMainPanelService>().UpdateArmyList();
            }

            mPanel = null;
            // Clearing the prefab and serializer means a later Start must load both again before
            // the panel can open.
            ClearHeroItem();

            if (mSoldierSubTypeSer != null)
            {
                mSoldierSubTypeSer.Destroy();
                mSoldierSubTypeSer = null;
            }

            // Undoes the registrations from Create.
            API.Recived.UnRegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_UNION, OnUnionHandler);
            API.Recived.UnRegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_ARMY_MGT, OnArmyHandler);
            Helper.GUI.DestroyPanel<FortFormationPanel>();

            return true;
        }

        /// <summary>
        /// Calls Destroy on the HeroItem component of the loaded prefab if it has one; the
        /// reference is cleared in either case.
        /// </summary>
        private void ClearHeroItem()
        {
            if (mHeroItem != null)
            {
                HeroItem heroItem = mHeroItem.GetComponent<HeroItem>();
                if (heroItem != null)
                {
                    heroItem.Destroy();
                }
            }
            mHeroItem = null;
        }

        private void OnChangeGeneral(ObjectEvent oEvent)
        {
            VarStore var = oEvent.data;
            if (var != null)
            {
                // Only UPDATEVIEWOBJ events that carry a General at index 1 update the panel;
                // other modes are ignored.
                ViewMode mode = (ViewMode)var.GetInt(0);

                if (mode == ViewMode.UPDATEVIEWOBJ)
                {
                    General general = var.GetObject(1) as General;
                    if (general != null && mPanel != null)
                    {
                        mPanel.UpdateGeneralAllItem(general);
                    }
                }
            }
        }

        private void OnChangeArmy(ObjectEvent oEvent)
        {
            if (mPanel != null && oEvent != null && oEvent.data != null)
            {
                // Reset so the type int is read from the start of the shared event store.
                oEvent.data.Position = 0;
                int nType = oEvent.data.GetInt();

                // Only type 5 events carrying an ArmyInfo trigger a refresh, and even then the
                // whole list is rebuilt from the service rather than applying that single object.
                if (nType == 5)
                {
                    ArmyInfo armyInfo = oEvent.data.GetObject() as ArmyInfo;
                    if (armyInfo != null)
                    {
                        GetArmyInfoAll();
                    }
                }
            }
        }

        /// <summary>
        /// The event argument is ignored. The request is union sub-code 4 followed by mnDataX and
        /// mnDataY.
        /// </summary>
        private void QueryArmyList(BubbleEventBase bEvent)
        {
            VarStore var = VarStore.CreateVarStore();

            var.AddInt(4);
            var.AddInt(mnDataX);
            var.AddInt(mnDataY);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_UNION, var);
        }

        /// <summary>
        /// 布阵
        /// </summary>
        /// <param name="bEvent"></param>
        private void SendFormation(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if (uiEvent != null)
            {
                if (uiEvent.data != null)
                {
                    int nFormation = uiEvent.data.GetInt(0);

                    VarStore var = VarStore.CreateVarStore();

                    var.AddInt((int)CS_SUB_MSG.CS_SUB_MSG_ARMY_CHOOSE_FORMATION);
                    var.AddString(mStrCityID);
                    var.AddString(mStrArmyID);
                    var.AddInt(nFormation);
                    Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_MGT, var);
                }
            }
        }

        /// <summary>
        /// Event layout: army UID, slot index, general UID, swap index, city UID. Both stored UIDs
        /// are overwritten, so later requests and refreshes target this army and city.
        /// </summary>
        private void SendAddGeneral(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if (uiEvent != null)
            {
                if (uiEvent.data != null)
                {
                    uiEvent.data.Position = 0;
                    mStrArmyID = uiEvent.data.GetString(); //将领现在所在军队的UID
                    int nIndex = uiEvent.data.GetInt(); //将领现在所在军队的位置
                    string strGeneralUID = uiEvent.data.GetString(); //请求加入的将领
                    int nSwapIndex = 0;
                    nSwapIndex = uiEvent.data.GetInt(); //要替换的将领
                    string strCurUID = uiEvent.data.GetString(); //当前军队的城市UID
                    mStrCityID = strCurUID;
                    VarStore var = VarStore.CreateVarStore();

                    var.AddInt((int)CS_SUB_MSG.CS_SUB_MSG_ARMY_ADD);
                    var.AddString(strCurUID);
                    var.AddString(mStrArmyID);
                    var.AddInt(nIndex);
                    var.AddString(strGeneralUID);
                    // The swap index is sent only for slot 1. For example, with nIndex 2 the
                    // request holds five entries: sub-code, city, army, 2, general UID.
                    if (nIndex == 1)//主将
                    {
                        var.AddInt(nSwapIndex);
                    }
                    Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_MGT, var);
                }
            }
        }

        /// <summary>
        /// Event layout: city UID, army UID, slot index. The stored UIDs are updated before
        /// sending, and the server's ARMY_REMOVE reply is handled by OnRemoveGeneral.
        /// </summary>
        private void SendChangeGeneral(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if (uiEvent != null)
            {
                if (uiEvent.data != null)
                {
                    uiEvent.data.Position = 0;
                    mStrCityID = uiEvent.data.GetString();
                    mStrArmyID = uiEvent.data.GetString();
                    int nIndex = uiEvent.data.GetInt();

                    VarStore var = VarStore.CreateVarStore();

                    var.AddInt((int)CS_SUB_MSG.CS_SUB_MSG_ARMY_REMOVE);
                    var.AddString(mStrCityID);
                    var.AddString(mStrArmyID);
                    var.AddInt(nIndex);
                    Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_MGT, var);
                }
            }
        }

        /// <summary>
        /// Uses the ARMY_HEROS sub-code but sends the city UID where QueryArmyGeneralInfo sends the
        /// army UID.
        /// </summary>
        public void QueryCityCount(BubbleEventBase bEvent)
        {
            VarStore var = VarStore.CreateVarStore();

            var.AddInt((int)CS_SUB_MSG.CS_SUB_MSG_ARMY_ARMY_HEROS);
            var.AddString(mStrCityID);

            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_MGT, var);
        }

        /// <summary>
        ///'查询军队列表武将
        /// </summary>
        /// <param name="bEvent"></param>
        public void QueryArmyGeneralInfo(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if (uiEvent != null)
            {
                if (uiEvent.data != null)
                {
                    mStrArmyID = uiEvent.data.GetString(0);
                }
            }

            VarStore var = VarStore.CreateVarStore();

            var.AddInt((int)CS_SUB_MSG.CS_SUB_MSG_ARMY_ARMY_HEROS);
            var.AddString(mStrArmyID);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_MGT, var);
        }

        /// <summary>
        /// The sub-code is read at index 2, and nPos then moves to 3, where each handler starts
        /// reading its payload. Codes without a case are ignored.
        /// </summary>
        private void OnArmyHandler(VarStore args)
        {
            int nPos = 2;

            SC_SUB_MSG bmsg = (SC_SUB_MSG)args.GetInt(nPos++);


            switch (bmsg)
            {
                case SC_SUB_MSG.SC_SUB_MSG_ARMY_REMOVE:
                    OnRemoveGeneral(nPos, args);
                    break;
                case SC_SUB_MSG.SC_SUB_MSG_ARMY_ARMY_HEROS:
                    OnArmyGeneralInfo(nPos, args);
                    break;
                case SC_SUB_MSG.SC_SUB_MSG_ARMY_CHANGE_FORMATION:
                    OnChangeFormation(nPos, args);
                    break;
            }
        }
        /// <summary>
        /// 请求更新界面的数据
        /// </summary>
        private void GetArmyInfoAll()
        {
            List<ArmyInfo> HasGeneralList = new List<ArmyInfo>();
            if (API.DataService.StateRunning<ArmyInfoService>())
            {
                DictionaryEx<int, ArmyInfo> ArmyInfoList = API.DataService.Get<ArmyInfoService>().ArmyList;

                foreach (KeyValuePair<int, ArmyInfo> pair in ArmyInfoList)
                {
                    if (pair.Value != null)
                    {
                        if (!string.IsNullOrEmpty(pair.Value.strCityUID) &&
                            pair.Value.strCityUID.Equals(mStrCityID) &&
                            !string.IsNullOrEmpty(pair.Value.generalUID)
                            && HasGeneralList.Count < 10)
                        {
                            HasGeneralList.Add(pair.Value);
                        }
                    }
                }
            }

            if (mPanel != null)
            {
                mPanel.AddArmyInfoAll(HasGeneralList);
            }
        }

        /// <summary>
        /// The payload is a single formation int.
        /// </summary>
        private void OnChangeFormation(int p, VarStore args)
        {
            int nFormation = args.GetInt(p++);
            if (mPanel != null)
            {
                mPanel.ChangeFormation(nFormation);
            }
        }

        /// <summary>
        /// 返回军队将领信息
        /// </summary>
        /// <param name="p"></param>
        /// <param name="args"></param>
        private void OnArmyGeneralInfo(int p, VarStore args)
        {
            int nArmyIndex = args.GetInt(p++);
            int nFormation = args.GetInt(p++);
            int nCount = args.GetInt(p++);
            List<General> listGeneral = new List<General>();
            for (int i = 0; i < nCount; i++)
            {
                //武将
                string strGeneralUID = args.GetString(p++);
                // The recruit time is a 64-bit value, read with GetInt64 unlike the other numeric
                // entries.
                long lRecruitTime = args.GetInt64(p++); //招募时间
                int nCurSoldiers = args.GetInt(p++); //带兵数可界面显示的武将数量不一致
                int nGeneralArmyIndex = args.GetInt(p++); //武将的军队位置
                // Skips the fifth entry of each general; without it the reads would misalign. With
                // p starting at 3, count 2 puts the generals at 6–10 and 11–15.
                p++;
                // A UID not found locally is skipped, but p has already advanced past its entries,
                // so the following generals still line up.
                General general = GetGeneralByUID(strGeneralUID);

                if (general != null)
                {
                    // Server values are written onto the result of Clone, not onto the General
                    // held by the service.
                    General tmpGeneral = general.Clone();
                    tmpGeneral.nCurSoldiers = nCurSoldiers;            //给部队数量服务器同步一次
                    tmpGeneral.nArmyIndex = nGeneralArmyIndex;       // pos (0 hero, 1 main, 2 assitant, 3 troop)
                    tmpGeneral.lRecruitTime = lRecruitTime;            //招募时间

                    listGeneral.Add(tmpGeneral);
                }
            }

            if (mPanel != null)
            {
                mPanel.ShowArmyGeneral(nArmyIndex, listGeneral, nFormation);
            }

            // The army list is rebuilt only when at least one general was resolved.
            if (listGeneral.Count > 0)
            {
                //查询军队数据
                GetArmyInfoAll();
            }
        }

        /// <summary>
        /// 返回移除将领
        /// </summary>
        /// <param name="p"></param>
        /// <param name="args"></param>
        private void OnRemoveGeneral(int p, VarStore args)
        {
            List<string> list = new List<string>();
            int nCount = args.GetInt(p++);
            for (int i = 0; i < nCount; i++)
            {
                list.Add(args.GetString(p++));
            }

            if (mPanel != null)
            {
                mPanel.ChangeGeneral(list);
            }
        }

        /// <summary>
        /// Same layout as OnArmyHandler, with the sub-code at index 2; only REMOVE_TRANSFER is
        /// handled here.
        /// </summary>
        private void OnUnionHandler(VarStore args)
        {
            int nPos = 2;

            AllianceFortMainPanelService.SC_SUB_MSG_UNION bmsg = (AllianceFortMainPanelService.SC_SUB_MSG_UNION)args.GetInt(nPos++);

            switch (bmsg)
            {
                case AllianceFortMainPanelService.SC_SUB_MSG_UNION.SC_SUB_MSG_REMOVE_TRANSFER:
                    OnRemoveTransfer(nPos, args);
                    break;
            }
        }

        private void OnRemoveTransfer(int p, VarStore args)
        {
            // Closes this service only when the removed army UID equals the current mStrArmyID;
            // other armies are ignored.
            string strArmyUID = args.GetString(p++);
            if (strArmyUID.Equals(mStrArmyID))
            {
                API.UIService.Close<FortFormationSvr>();
            }
        }

        /// <summary>
        /// Sub-codes written as the first int of each ARMY_MGT request built in this class.
        /// </summary>
        public enum CS_SUB_MSG
        {
            CS_SUB_MSG_ARMY_ADD = 1,               //进入部队
            CS_SUB_MSG_ARMY_REMOVE = 2,            //移除部队
            CS_SUB_MSG_QUERY_RECRUIT = 3,          //查询征兵
            CS_SUB_MSG_ARMY_RECRUIT = 4,           //将领发布
            CS_SUB_MSG_ARMY_ARMY_HEROS = 7,        //查询军队将领
            CS_SUB_MSG_ARMY_CHOOSE_FORMATION = 8,  //部队选择阵形
            CS_SUB_MSG_QUERY_TRANSFER = 9,         //查询集结
            CS_SUB_MSG_REMOVE_TRANSFER = 10,       //解散集结
            CS_SUB_MSG_QUERY_MY_ARMIES = 12,       //查询有军队的城市
            CS_SUB_MSG_QUERY_MAX_ARMIES = 13,      //查询最大部队数量
            CS_SUB_MSG_QUERY_CREATE_ARMIES_COUNT = 14,  //查询可以编写部队数量
            CS_SUB_MSG_FIRE_ARMY_FORCED = 15,           //解散部队给兵
            CS_SUB_MSG_FIRE_ALL_ARMY_FORCED = 17,       //解散部队强制
        }

        /// <summary>
        /// Sub-codes read at index 2 of ARMY_MGT replies; OnArmyHandler handles only REMOVE,
        /// ARMY_HEROS and CHANGE_FORMATION.
        /// </summary>
        public enum SC_SUB_MSG
        {
            SC_SUB_MSG_ARMY_ADD = 1,                //进入部队
            SC_SUB_MSG_ARMY_REMOVE = 2,             //移除部队
            SC_SUB_MSG_ARMY_QUERY_RECRUIT = 3,      //查询征兵
            SC_SUB_MSG_CANCEL_RECRUIT = 5,          //将领取消
            SC_SUB_MSG_ARMY_ARMY_HEROS = 7,         //查询军队将领
            SC_SUB_MSG_ARMY_CHANGE_FORMATION = 8,   //部队选择阵形
            SC_SUB_MSG_QUERY_TRANSFER = 9,          //查询集结
            SC_SUB_MSG_REMOVE_TRANSFER = 10,        //解散集结
            SC_SUB_MSG_QUERY_MAX_ARMIES = 13,       //查询最大部队数量
            SC_SUB_MSG_QUERY_CREATE_ARMIES_COUNT = 14,   //查询可以编写部队数量
            SC_SUB_MSG_ARMY_RECRUIT_MARCH = 15,          //部队征兵中
        }

        /// <summary>
        /// Null whenever no panel is shown; OpenPanel uses this to avoid a second panel, and the
        /// reply handlers check it before updating the UI.
        /// </summary>
        private Civilization.GameLogic.UI.FortFormationPanel mPanel = null;
        /// <summary>
        /// Set by the async load, kept across Stop, destroyed and cleared in Destroy.
        /// </summary>
        private SoldierSubTypeLvSerializer mSoldierSubTypeSer = null;
        /// <summary>
        /// Loaded prefab passed to the panel's Init; released through ClearHeroItem.
        /// </summary>
        private GameObject mHeroItem = null;

        private string mStrCityID;

        /// <summary>
        /// Read in Start only when the army index is -1, and sent in every QueryArmyList request.
        /// </summary>
        private int mnDataX;
        private int mnDataY;

        /// <summary>
        /// Changes on Start, SendAddGeneral, SendChangeGeneral and QueryArmyGeneralInfo; the
        /// formation, dissolve and remove-transfer logic all use the latest value.
        /// </summary>
        private string mStrArmyID; //军队UID
        /// <summary>
        /// A value of -1 makes Start and OpenPanel include the two coordinate ints.
        /// </summary>
        private int nArmyIndex = 0; //军队位置

        /// <summary>
        /// Passed to the panel as the trailing object of its start store.
        /// </summary>
        private List<CityArmyInfo> CityArmyInfos = new List<CityArmyInfo>();
    }
}
