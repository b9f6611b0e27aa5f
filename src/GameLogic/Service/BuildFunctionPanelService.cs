/*
 * Shows the action menu for a tapped city building and runs the action the player picks. Start
 * reads a BuildUnit from the incoming VarStore and caches its type, ID and level. It keeps the
 * building's configured function IDs that pass a building-state check and a feature-switch check,
 * then shows BuildFunctionPanel with the building's world position and the kept function infos. A
 * click on an item reaches OnSpeedUpHandler, which reads a function ID, calls the handler that
 * Create registered for it, then closes this service. Most handlers build a fresh VarStore, let
 * OnShowDialogue intercept, and otherwise open another panel service.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Lanuch;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.Utils;
using Civilization.Logic.InnerCity;
using ClientNet.VirtualObejct;
using UnityEngine;

namespace Civilization.GameLogic.Service
{
    public class BuildFunctionPanelService : BaseService
    {
        /// <summary>
        /// Handler signature for one menu entry. Through OnSpeedUpHandler it receives the click
        /// event's own VarStore, with the read position already past the function ID.
        /// </summary>
        public delegate void OnFuncItemClick(VarStore varstore = null);

        /// <summary>
        /// Set from the building in Start. Stop and Destroy zero it; handlers use it for the
        /// dialogue check and the stores they pass on.
        /// </summary>
        private int mBuildID;
        private int mBuildType;
        private int mBuildLv;
        /// <summary>
        /// The building the menu was opened for, taken from the first object of the Start store.
        /// </summary>
        private BuildUnit mBuildUnit;
        /// <summary>
        /// Function ID to handler table. It is filled once in Create, so Create has to succeed
        /// before any click can be dispatched.
        /// </summary>
        private DictionaryEx<int, OnFuncItemClick> mFuncList;
        private BuildFunctionPanel mPanel;

        /// <summary>
        /// These IDs are the values listed in InnerCityBuildInfo.Functions and also the first int
        /// of a click event's data.
        /// </summary>
        public const int FUNC_SPEED_UP = 1;
        public const int FUNC_UPGRADE = 2;
        public const int FUNC_DETAILS = 3;
        public const int FUNC_ARMY = 4;
        public const int FUNC_REDIF = 5;
        public const int DRUNKERY = 6;
        public const int FUNC_EMBASSY = 7;
        public const int FUNC_TAXATION = 8;
        public const int FUNC_TRADE = 9;
        public const int FUNC_INCREASE = 10;
        public const int FUNC_APPOINT = 11;
        public const int FUNC_TECHLONOGY = 12;
        public const int FUNC_CANLESPEEDUP = 13;
        public const int FUNC_CANLERECRUIT = 14;
        public const int FUNC_RESTRADE = 15;
        public const int FUNC_FORCERES = 16;
        public const int FUNC_REDIFSOURCE = 17;

        public const int FUNC_HEROASSIST_GIFT = 18;
        //执政官辅助任命
        public const int FUNC_HEROASSIST_APPOINT = 19;
        //英雄辅助海贸
        public const int FUNC_HEROASSIST_SEABORNE_TRADE = 20;

        public BuildFunctionPanelService()
        {
        }

        public override bool Create()
        {
            if (base.Create())
            {
                // The table is allocated only when base creation succeeds; otherwise Create
                // returns false and no handlers exist.
                mFuncList = AllocHelper.CreateDictionaryEx<int, OnFuncItemClick>();
                RegisterFunc();
                return true;
            }

            return false;
        }

        private void RegisterFunc()
        {
            mFuncList.Add(FUNC_SPEED_UP, OnSpeedUp);
            mFuncList.Add(FUNC_UPGRADE, OnUpgrade);
            mFuncList.Add(FUNC_DETAILS, OnDetails);
            mFuncList.Add(FUNC_ARMY, OnArmy);
            mFuncList.Add(FUNC_REDIF, OnRedif);
            mFuncList.Add(DRUNKERY, OnDrunk);
            mFuncList.Add(FUNC_EMBASSY, OnEnbassy);
            mFuncList.Add(FUNC_TAXATION, OnTaxation);
            mFuncList.Add(FUNC_TRADE, OnTrade);
            mFuncList.Add(FUNC_INCREASE, OnIncrease);
            // FUNC_APPOINT is not registered, so a click carrying ID 11 finds no handler and only
            // closes the menu.
            mFuncList.Add(FUNC_CANLESPEEDUP, OnCanleSpeedUp);
            mFuncList.Add(FUNC_CANLERECRUIT, CancleRecruitRedif);
            mFuncList.Add(FUNC_RESTRADE, ResTrade);
            mFuncList.Add(FUNC_FORCERES, ResForce);
            mFuncList.Add(FUNC_TECHLONOGY, OnTechlonogy);
            mFuncList.Add(FUNC_REDIFSOURCE, OnRedifSource);
            //任务按钮
            mFuncList.Add(FUNC_HEROASSIST_GIFT, OnHeroAssist);
            // Both hero-assist IDs share one handler, which opens the assist panel without passing
            // any data or consulting OnShowDialogue.
            mFuncList.Add(FUNC_HEROASSIST_APPOINT, OnHeroAssist);
            mFuncList.Add(FUNC_HEROASSIST_SEABORNE_TRADE, OnSearborneTrade);
        }

        private void OnHeroAssist(VarStore varstore)
        {
            API.UIService.Open<AssistInteractPanelService>();
        }

        /// <summary>
        /// Acts only when the main city data service returns info for building 55. At level 2 or
        /// more it offers the dialogue and then opens seaborne trade; below that it shows a tip;
        /// with no info it does nothing.
        /// </summary>
        private void OnSearborneTrade(VarStore varstore)
        {
            var mainCity = API.DataService.Get<MainCityDataService>();
            if (mainCity != null)
            {
                var build = mainCity.GetSBuildingInfo(55);
                if (build != null)
                {
                    if (build.mBuildLevel >= 2)
                    {
                        // A true result means the dialogue took over the click, so the panel is
                        // not opened. The same early return appears in every handler that calls
                        // OnShowDialogue.
                        if (API.UITools.OnShowDialogue(null, mBuildType, mBuildLv, mBuildID, DCDialogInnerBuildKVInfo.EnumFunType.Main1))
                        {
                            return;
                        }

                        API.UIService.Open<SeaborneTradePanelService>();
                    }
                    else
                    {
                        API.CommonUI.ShowSystemText(API.Text.GetSysString("tips_trade_house_error_4"), Civilization.Lanuch.SystemText.SystemType.Text);
                    }
                }
            }
        }

        private void OnRedifSource(VarStore varstore)
        {
            // The same store, holding only the current city UID, goes to both the dialogue check
            // and the soldier source panel. The UID is empty when the main city scene is not
            // running.
            var store = VarStore.CreateVarStore();
            store.AddString(GetCityUID());
            if (API.UITools.OnShowDialogue(store, mBuildType, mBuildLv, mBuildID, DCDialogInnerBuildKVInfo.EnumFunType.Main2))
            {
                return;
            }
            API.UIService.Open<SoliderSourcePanelService>(store);
        }

        /// <summary>
        /// Requires a non-empty click store. It appends the building type and ID after the data the
        /// panel sent, and passes that combined store on to the technology panel.
        /// </summary>
        private void OnTechlonogy(VarStore varstore)
        {
            if (varstore == null || varstore.GetCount() == 0)
                return;

            varstore.AddInt(mBuildType);
            varstore.AddInt(mBuildID);

            if (API.UITools.OnShowDialogue(varstore, mBuildType, mBuildLv, mBuildID, DCDialogInnerBuildKVInfo.EnumFunType.Main1))
            {
                return;
            }

            API.UIService.Open<TechnologyPanelService>(varstore);
        }

        /// <summary>
        /// Builds a store of 2, building type and city UID. The message box hands this store to
        /// OnSureCancleRecruitRedif on confirmation, and that method sends it to the server
        /// unchanged.
        /// </summary>
        private void CancleRecruitRedif(VarStore var)
        {
            var store = VarStore.CreateVarStore();
            store.AddInt(2);
            store.AddInt(mBuildType);
            store.AddString(GetCityUID());
            if (API.UITools.OnShowDialogue(store, mBuildType, mBuildLv, mBuildID, DCDialogInnerBuildKVInfo.EnumFunType.Main3))
            {
                return;
            }
            API.CommonUI.ShowMsgBox(API.Text.GetUIString("UICanleRecruit"), MessageBoxType.OK_CANCEL, OnSureCancleRecruitRedif, store);
        }

        /// <summary>
        /// The click store is forwarded untouched to both the dialogue check and the resource trade
        /// panel.
        /// </summary>
        private void ResTrade(VarStore varstore)
        {
            if (API.UITools.OnShowDialogue(varstore, mBuildType, mBuildLv, mBuildID, DCDialogInnerBuildKVInfo.EnumFunType.Main2))
            {
                return;
            }
            API.UIService.Open<ResTradePanelService>(varstore);
        }

        /// <summary>
        /// Unlike most handlers, this one does not check for null. It relies on OnSpeedUpHandler
        /// passing a non-empty store, and then clears that store so it holds only the building
        /// type.
        /// </summary>
        private void ResForce(VarStore varstore)
        {
            varstore.Clear();
            varstore.AddInt(mBuildType);
            if (API.UITools.OnShowDialogue(varstore, mBuildType, mBuildLv, mBuildID, DCDialogInnerBuildKVInfo.EnumFunType.Main1))
            {
                return;
            }
            API.UIService.Open<ImpressResPanelService>(varstore);

        }

        private void OnSureCancleRecruitRedif(VarStore varStore)
        {
            // Runs only from the cancel-recruit message box, with the store built in
            // CancleRecruitRedif.
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_REDIF, varStore);
        }

        /// <summary>
        /// Does nothing unless the build-cancel switch is on, and it skips the dialogue check. The
        /// confirmation store carries 2, building type, building ID and city UID.
        /// </summary>
        private void OnCanleSpeedUp(VarStore varstore)
        {
            if (API.GameFunc.GetGameFuncSate(GameFuncSwitch.SWITCH_FUNCTION.SWITCH_FUNCTION_BUILD_CANCEL))
            {
                var store = VarStore.CreateVarStore();
                store.AddInt(2);
                store.AddInt(mBuildType);
                store.AddInt(mBuildID);
                store.AddString(GetCityUID());
                API.CommonUI.ShowMsgBox(API.Text.GetUIString("UICanleBuild"), MessageBoxType.OK_CANCEL, OnSureCanleUpGrade, store);
            }

        }

        /// <summary>
        /// Runs only when the cancel-build message box is confirmed, and sends the store built in
        /// OnCanleSpeedUp as a building message.
        /// </summary>
        private void OnSureCanleUpGrade(VarStore var)
        {
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_BUILDING, var);
        }

        private void OnIncrease(VarStore varstore)
        {
            // Shows a fixed OK message and does nothing else with the click.
            API.CommonUI.ShowMsgBox("The function is not yet open！", MessageBoxType.OK);
        }

        /// <summary>
        /// Same pattern as OnTechlonogy: the building type and ID are appended to the click store,
        /// which then goes to the market panel.
        /// </summary>
        private void OnTrade(VarStore varstore)
        {
            if (varstore == null || varstore.GetCount() == 0)
                return;

            varstore.AddInt(mBuildType);
            varstore.AddInt(mBuildID);

            if (API.UITools.OnShowDialogue(varstore, mBuildType, mBuildLv, mBuildID, DCDialogInnerBuildKVInfo.EnumFunType.Main1))
            {
                return;
            }

            API.UIService.Open<MarketPanelService>(varstore);
        }

        /// <summary>
        /// The dialogue check receives the click store, but the taxation panel gets a new store
        /// with only the building type and ID.
        /// </summary>
        private void OnTaxation(VarStore varstore)
        {
            if (varstore == null || varstore.GetCount() == 0)
                return;

            var store = VarStore.CreateVarStore();
            store.AddInt(mBuildType);
            store.AddInt(mBuildID);

            if (API.UITools.OnShowDialogue(varstore, mBuildType, mBuildLv, mBuildID, DCDialogInnerBuildKVInfo.EnumFunType.Main1))
            {
                return;
            }

            API.UIService.Open<FreeTaxationPanelService>(store);
        }

        /// <summary>
        /// Opens the alliance panel only while AllianceService is running; otherwise the click has
        /// no effect. It never consults OnShowDialogue.
        /// </summary>
        private void OnEnbassy(VarStore varstore)
        {
            if (varstore == null || varstore.GetCount() == 0)
                return;
            if (API.DataService.StateRunning<AllianceService>())
            {
                AllianceService service = API.DataService.Get<AllianceService>();
                service.LaunchPanelService(true);
            }
        }

        /// <summary>
        /// The click store must be non-empty, but neither the dialogue check nor the recruit panel
        /// receives any data from it.
        /// </summary>
        private void OnDrunk(VarStore varstore)
        {
            if (varstore == null || varstore.GetCount() == 0)
                return;
            if (API.UITools.OnShowDialogue(null, mBuildType, mBuildLv, mBuildID, DCDialogInnerBuildKVInfo.EnumFunType.Main1))
            {
                return;
            }
            API.UIService.Open<PubRecruitPanelService>();
        }

        private void OnRedif(VarStore varstore)
        {
            if (varstore == null || varstore.GetCount() == 0)
                return;

            // Rewinds the store to read its first int, which is the function ID that
            // OnSpeedUpHandler already consumed.
            varstore.Position = 0;
            var maxLevel = varstore.GetInt();//最大等级

            // Store layout for the recruit panel: building type, building ID, city UID, then the
            // virtual city object, which may be null.
            var store = VarStore.CreateVarStore();
            store.AddInt(mBuildType);
            store.AddInt(mBuildID);
            store.AddString(GetCityUID());
            store.AddObject(GetVirtualCity());
            if (API.UITools.OnShowDialogue(store, mBuildType, mBuildLv, mBuildID, DCDialogInnerBuildKVInfo.EnumFunType.Main1))
            {
                return;
            }
            API.UIService.Open<RecruitRedifPanelService>(store);
        }

        /// <summary>
        /// Returns null unless MainCityDataService is running and can be fetched.
        /// </summary>
        private VirtualCityObject GetVirtualCity()
        {
            if (API.DataService.StateRunning<MainCityDataService>())
            {
                var dataservice = API.DataService.Get<MainCityDataService>();
                if (dataservice != null)
                {
                    return dataservice.GetVirtualCityObject();
                }
            }
            return null;
        }

        /// <summary>
        /// Passes the current city UID and that city's first army with a general. Either value can
        /// be an empty string when the services are not running.
        /// </summary>
        private void OnArmy(VarStore varstore)
        {
            if (varstore == null || varstore.GetCount() == 0)
                return;
            var currentCityUID = GetCityUID();
            var store = VarStore.CreateVarStore();
            store.AddString(currentCityUID);
            store.AddString(GetFirstArmyUID(currentCityUID));
            if (API.UITools.OnShowDialogue(store, mBuildType, mBuildLv, mBuildID, DCDialogInnerBuildKVInfo.EnumFunType.Main1))
            {
                return;
            }
            API.UIService.Open<FormationService>(store);
        }

        private void OnDetails(VarStore varstore)
        {
            if (varstore == null || varstore.GetCount() == 0)
                return;

            var store = VarStore.CreateVarStore();
            store.AddInt(mBuildType);
            store.AddInt(mBuildID);
            if (API.UITools.OnShowDialogue(store, mBuildType, mBuildLv, mBuildID, DCDialogInnerBuildKVInfo.EnumFunType.Detail))
            {
                return;
            }

            API.UIService.Open<BuildDetailsPanelService>(store);
        }

        private void OnUpgrade(VarStore varstore)
        {
            // Opens the upgrade panel only while the level-up switch is on; otherwise it just logs
            // a warning.
            if (varstore == null || varstore.GetCount() == 0)
                return;
            if (API.GameFunc.GetGameFuncSate(GameFuncSwitch.SWITCH_FUNCTION.SWITCH_FUNCTION_BUILD_LEVELUP))
            {
                var store = VarStore.CreateVarStore();
                store.AddInt(mBuildType);
                store.AddInt(mBuildID);
                store.AddInt(1);
                if (API.UITools.OnShowDialogue(store, mBuildType, mBuildLv, mBuildID, DCDialogInnerBuildKVInfo.EnumFunType.Upgrade))
                {
                    return;
                }
                API.UIService.Open<UpgradeBuildPanelService>(store);
            }
            else
            {
                LogHelper.LogWarning("BuildLevel Up Func Not Open");
            }

        }

        /// <summary>
        /// Checks the quick-build switch again here, although Start already filtered on it, so a
        /// click has no effect if the switch changed while the menu was open.
        /// </summary>
        private void OnSpeedUp(VarStore varstore)
        {
            if (varstore == null || varstore.GetCount() == 0)
                return;
            if (API.GameFunc.GetGameFuncSate(GameFuncSwitch.SWITCH_FUNCTION.SWITCH_FUNCTION_BUILD_QUICK))
            {
                var store = VarStore.CreateVarStore();
                store.AddInt(mBuildType);
                store.AddInt(mBuildID);
                if (API.UITools.OnShowDialogue(store, mBuildType, mBuildLv, mBuildID, DCDialogInnerBuildKVInfo.EnumFunType.SpeedUp))
                {
                    return;
                }
                API.UIService.Open<BuildSpeedUpPanelService>(store);
            }
        }

        /// <summary>
        /// Returns the scene's current city UID, or an empty string when the main city scene is not
        /// running. Callers store that empty string as is.
        /// </summary>
        private string GetCityUID()
        {
            if (API.SceneService.StateRunning<MainCitySceneService>())
            {
                return API.SceneService.Get<MainCitySceneService>().CityUID;
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns null for an empty UID, when CityInfoService is not running, or when the lookup
        /// finds nothing.
        /// </summary>
        private City GetCity(string CityUID)
        {
            if (!string.IsNullOrEmpty(CityUID) && API.DataService.StateRunning<CityInfoService>())
            {
                CityInfoService cityService = API.DataService.Get<CityInfoService>();
                if (cityService != null)
                {
                    return cityService.GetCityByUID(CityUID);
                }
            }
            return null;
        }

        /// <summary>
        /// Walks ArmyList by index and returns the UID of the first army that is in the given city
        /// and has a non-empty general UID. For example, with [A: city X, no general; B: city X,
        /// general set], it returns B. With no match it returns an empty string.
        /// </summary>
        private string GetFirstArmyUID(string strCityUID)
        {
            if (!string.IsNullOrEmpty(strCityUID) && API.DataService.StateRunning<ArmyInfoService>())
            {
                ArmyInfoService service = API.DataService.Get<ArmyInfoService>();
                if (service != null)
                {
                    ArmyInfo armyInfoTmp = null;
                    for (int i = 0; i < service.ArmyList.Count; ++i)
                    {
                        armyInfoTmp = service.ArmyList.GetValue(i);
                        if (armyInfoTmp != null && armyInfoTmp.strCityUID.Equals(strCityUID) && !string.IsNullOrEmpty(armyInfoTmp.generalUID))
                        {
                            return armyInfoTmp.strUID;
                        }
                    }
                }
            }
            return string.Empty;
        }

        public int GetBuildID()
        {
            return mBuildID;
        }

        /// <summary>
        /// The caller must pass a store whose first object is the BuildUnit; it is read without a
        /// null check. Start returns false when that object is missing or the main city scene is
        /// not running, and the panel is not shown in either case.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // Rewinds the store so the BuildUnit is read from the start, whatever position the
                // caller left it at.
                varStore.Position = 0;
                mBuildUnit = varStore.GetObject() as BuildUnit;
                if (mBuildUnit == null)
                {
                    return false;
                }
                mBuildType = (int)mBuildUnit.GetBuildType();
                Vector3 wPos = mBuildUnit.transform.position;
                mBuildID = mBuildUnit.GetBuildID();
                mBuildLv = mBuildUnit.GetLevel();

                // Panel data layout: the building's world position first, then the filtered
                // function list. The list is added only when the building has configured
                // functions, so the panel may get the position alone.
                VarStore store = VarStore.CreateVarStore();
                store.AddVector3(wPos);

                if (API.SceneService.StateRunning<MainCitySceneService>())
                {
                    MainCitySceneService mainCityService = API.SceneService.Get<MainCitySceneService>();
                    if (mainCityService != null)
                    {
                        // Refers to the same object as mBuildUnit, which has already been checked
                        // for null.
                        BuildUnit findBuildUninfo = mBuildUnit;
                        if (findBuildUninfo != null && API.DataService.StateRunning<MainCityDataService>())
                        {
                            MainCityDataService service = API.DataService.Get<MainCityDataService>();
                            if (service != null)
                            {
                                InnerCityBuildInfo buildInfo = service.GetBuildInfo(mBuildType);
                                if (buildInfo != null  && buildInfo.Functions!=null&&buildInfo.Functions.Count>0)
                                {
                                    InnerCityBuildFuncInfo funcBuildInfo = null;
                                    int funcID = 0;
                                    System.Collections.Generic.List<InnerCityBuildFuncInfo> funcList = new System.Collections.Generic.List<InnerCityBuildFuncInfo>();

                                    // Filters in this order: building state, then feature switch,
                                    // then config lookup; a missing config is logged and skipped.
                                    // For example, a building that is upgrading with functions [1,
                                    // 2, 3] drops 2 at the state check, keeps 1 only if the
                                    // quick-build switch is on, and keeps 3.
                                    for (int i = 0; i < buildInfo.Functions.Count; ++i)
                                    {
                                        funcID = buildInfo.Functions[i];
                                        ///建筑建造状态
                                        if (!CheckFuncLegal(findBuildUninfo, funcID))
                                        {
                                            continue;
                                        }
                                        if (!CheckFuncLegal(funcID))
                                        {
                                            continue;
                                        }
                                        funcBuildInfo = service.GetBuildFuncInfo(funcID);
                                        if (funcBuildInfo != null)
                                        {
                                            funcList.Add(funcBuildInfo);
                                        }
                                        else
                                        {
                                            LogHelper.LogWarning("Can't find Build this Build ID is", funcID);
                                        }
                                    }
                                    store.AddObject(funcList);
                                }
                            }
                        }

                        // The panel is shown and both listeners are attached whenever the scene
                        // service is running, even if the function list was not added.
                        mPanel = Helper.GUI.ShowPanelLow<BuildFunctionPanel>(store, true);
                        mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                        mPanel.AddEventListener(BuildFunctionPanel.OnClickItemFunc, OnSpeedUpHandler);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The hero-assist gift and appoint IDs always pass before any switch is checked. The other
        /// IDs either pass outright or follow one feature switch, and any unlisted ID, such as 17
        /// or 20, passes through the default case.
        /// </summary>
        private bool CheckFuncLegal(int mFuncID)
        {
            //==========任务引导===============
            switch (mFuncID)
            {
                case FUNC_HEROASSIST_GIFT:
                case FUNC_HEROASSIST_APPOINT:
                    return true;
            }
            //==========任务引导结束============
            switch (mFuncID)
            {
                case FUNC_SPEED_UP:
                    return API.GameFunc.GetGameFuncSate(GameFuncSwitch.SWITCH_FUNCTION.SWITCH_FUNCTION_BUILD_QUICK);
                case FUNC_UPGRADE:
                    return API.GameFunc.GetGameFuncSate(GameFuncSwitch.SWITCH_FUNCTION.SWITCH_FUNCTION_BUILD_LEVELUP);
                case FUNC_DETAILS:
                    return true;
                case FUNC_ARMY:
                    return true;
                case FUNC_REDIF://养兵营
                    return API.GameFunc.GetGameFuncSate(GameFuncSwitch.SWITCH_FUNCTION.SWITCH_FUNCTION_BUILD_RECRUIT);
                case DRUNKERY:
                    return true;
                case FUNC_EMBASSY:
                    return true;
                case FUNC_TAXATION:
                    return API.GameFunc.GetGameFuncSate(GameFuncSwitch.SWITCH_FUNCTION.SWITCH_FUNCTION_BUILD_TAXATION);
                case FUNC_TRADE:
                    return API.GameFunc.GetGameFuncSate(GameFuncSwitch.SWITCH_FUNCTION.SWITCH_FUNCTION_BUILD_MARKET);
                case FUNC_INCREASE:
                    return true;
                case FUNC_APPOINT:
                    return true;
                case FUNC_TECHLONOGY:
                    return API.GameFunc.GetGameFuncSate(GameFuncSwitch.SWITCH_FUNCTION.SWITCH_FUNCTION_BUILD_SCIE_TECH);
                case FUNC_CANLESPEEDUP:
                    return API.GameFunc.GetGameFuncSate(GameFuncSwitch.SWITCH_FUNCTION.SWITCH_FUNCTION_BUILD_CANCEL);
                case FUNC_CANLERECRUIT:
                    return true;
                case FUNC_RESTRADE:
                    return true;
                case FUNC_FORCERES://强制收回
                    return API.GameFunc.GetGameFuncSate(GameFuncSwitch.SWITCH_FUNCTION.SWITCH_FUNCTION_FORCE_COLLECT);
                default:
                    return true;
            }
        }

        /// <summary>
        /// Hides entries that do not fit the building's current state. Upgrading hides upgrade; not
        /// upgrading hides speed-up and cancel-build; recruiting hides recruit; not recruiting
        /// hides cancel-recruit; a free building also hides speed-up, cancel-build and
        /// cancel-recruit. For example, an idle free building with [1, 2, 13, 14] keeps only 2.
        /// </summary>
        private bool CheckFuncLegal(BuildUnit buildUint, int mFuncID)
        {
            if (buildUint == null)
            {
                return false;
            }
            if (buildUint.Upgrading)
            {
                if (mFuncID == FUNC_UPGRADE)
                {
                    return false;
                }
            }
            else
            {
                if (mFuncID == FUNC_SPEED_UP || mFuncID == FUNC_CANLESPEEDUP)
                {
                    return false;
                }
            }
            if (buildUint.Recruiting)
            {
                if (mFuncID == FUNC_REDIF)
                {
                    return false;
                }
            }
            else
            {
                if (mFuncID == FUNC_CANLERECRUIT)
                {
                    return false;
                }
            }
            if (buildUint.Free)
            {
                if (mFuncID == FUNC_SPEED_UP || mFuncID == FUNC_CANLESPEEDUP || mFuncID == FUNC_CANLERECRUIT)
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Reads the function ID from the event data's current position and gives that same store
        /// to the handler. It closes this service in every case, including empty data or an unknown
        /// ID, after the handler has run.
        /// </summary>
        private void OnSpeedUpHandler(BubbleEventBase bEvent)
        {
            var bevent = bEvent as BubbleEvent;
            if (bevent != null && bevent.data != null && bevent.data.GetCount() > 0)
            {
                int funcID = bevent.data.GetInt();
                if (mFuncList.ContainsKey(funcID))
                {
                    if (mFuncList[funcID] != null)
                    {
                        mFuncList[funcID](bevent.data);
                    }
                }
            }
            API.UIService.Close<BuildFunctionPanelService>();
        }

        /// <summary>
        /// Stop uses mPanel without a null check, so it expects a successful Start. The level and
        /// the BuildUnit are left as they are, and Start overwrites them on the next open.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.RemoveEventListener(BuildFunctionPanel.OnClickItemFunc, OnSpeedUpHandler);
                mBuildType = 0;
                mBuildID = 0;
                Helper.GUI.HidePanel<BuildFunctionPanel>();
                mPanel = null;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Clears every handler and destroys the panel, so Create has to run again before this
        /// service can dispatch clicks.
        /// </summary>
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                if (mFuncList != null)
                {
                    // Sets each entry to null by index before clearing the table.
                    for (int i = 0; i < mFuncList.Count; i++)
                    {
                        mFuncList[i] = null;
                    }
                    mFuncList.Clear();
                }

                mBuildType = 0;
                mBuildID = 0;
                Helper.GUI.DestroyPanel<BuildFunctionPanel>();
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
        /// Closing the panel by its own close event closes this service through UIService, the same
        /// way a handled click does.
        /// </summary>
        private void OnCloseHandler(Launch.Event.BubbleEventBase bEvent)
        {
            API.UIService.Close<BuildFunctionPanelService>();
        }
    }
}
