/*
 * Drives the panel for unlocking a map region and starts the army selection that attacks it. Start
 * reads the region ID, and OpenPanel gathers the region's army, NPC army and rewards from
 * MainCityDataService before showing UnLockRegionPanel and listening for close and attack events.
 * An attack request re-reads the region configuration, packs the city position and chosen troops
 * into a ChooseArmyLogicInnerCity, opens ChooseArmyPanelService and closes this service. A network
 * callback registered in Create and removed only in Destroy closes both panels when an exploring
 * march begins. mRegionID is shared across these steps and is reset to 0 in Stop and Destroy.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.Serializer;
using System.Collections.Generic;

namespace Civilization.GameLogic.Service
{
    public class UnLockRegionPanelService : BaseService
    {
        /// <summary>
        /// Sub-message identifiers for area unlocking and forced collection; the first member is 1
        /// and the next one follows it at 2.
        /// </summary>
        public enum CS_UNLOCK_SUB_MSG
        {
            CS_SUB_MSG_UNLOCK_AREA = 1,
            CS_SUB_MSG_FORCE_COLLECT,
        }
        public enum SC_UNLOCK_SUB_MSG
        {
            SC_SUB_MSG_ARMY_BEGIN_SUC = 1,
            SC_SUB_MSG_FORCE_COLLECT,
        }

        /// <summary>
        /// Set by OpenPanel only when every lookup succeeds; Stop and Destroy detach its listeners
        /// only when it is non-null.
        /// </summary>
        UnLockRegionPanel mRegionPanel = null;
        /// <summary>
        /// Region being unlocked. It is read in Start and used again in AttackArea, so it must stay
        /// set while the panel is open.
        /// </summary>
        int mRegionID;
        public UnLockRegionPanelService()
        {

        }
        /// <summary>
        /// The march-begin callback is registered here rather than in Start. It therefore stays
        /// active while the service is stopped and is removed only in Destroy.
        /// </summary>
        public override bool Create()
        {
            if (base.Create())
            {
                API.Recived.RegistCustomCallback((int)ArmyDefine.SC_ARMY_SUB_MSG.SC_MSG_MSG_MARCH_BEGIN, OnUnLockRegionHandler);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Expects the region ID as the first int of varStore. Position is reset to 0 first, so a
        /// store that has already been read still works. With a null store the service starts but
        /// no panel is shown.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                if (varStore != null)
                {
                    varStore.Position = 0;
                    mRegionID = varStore.GetInt();
                    OpenPanel();
                }
                return true;
            }            
            return false;
        }
        /// <summary>
        /// Any failed lookup leaves the panel unshown without logging an error: a missing item
        /// service, a main city service that is not running, or no region config or army info. The
        /// payload order is the army info, the NPC army for that army, and then a reward list. That
        /// list starts with BaseAward's result for the region and is followed by the entries for
        /// the army's AwardID.
        /// </summary>
        private void OpenPanel()
        {
            if (DSerMgr.Ins.SuperItemSer != null)
            {
                if (API.DataService.StateRunning<MainCityDataService>())
                {
                    MainCityDataService mainCityService = API.DataService.Get<MainCityDataService>();
                    if (mainCityService != null)
                    {
                        VarStore vs = VarStore.CreateVarStore();
                        AreaInfoRecInfo info = mainCityService.GetRegionConfigInfo(mRegionID);
                        if (info != null)
                        {
                            AreaUnlockArmyInfo armyInfo = mainCityService.GetArmyInfo(info.ArmyID);
                            if (armyInfo != null)
                            {
                                vs.AddObject(armyInfo);
                                vs.AddObject(mainCityService.GetNpcArmy(armyInfo.ArmyID));
                                List<AwardItemCellData> awardlist = new List<AwardItemCellData>();
                                awardlist.Add(BaseAward(info, mainCityService));
                                SetAward(armyInfo.AwardID, ref awardlist);
                                vs.AddObject(awardlist);

                                mRegionPanel = Helper.GUI.ShowPanel<UnLockRegionPanel>(vs);
                                mRegionPanel.AddEventListener((int)BubbleEventID.EventID.UI_ADD_CLOSE_UNLOCK_REGION_PANEL, OnCloseHandler);
                                mRegionPanel.AddEventListener((int)BubbleEventID.EventID.UI_REQUEST_UNLOCK_ATTACK_AREA, OnAttackHandler);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Ignores null or empty messages. The march type is the third value, read from position 2.
        /// Only exploring marches close the army selection panel and this service, and each close
        /// is guarded by a running check.
        /// </summary>
        private void OnUnLockRegionHandler(VarStore varstore)
        {
            if (varstore == null ||
                varstore.GetCount() == 0)
            {
                return;
            }
            varstore.Position = 2;
            int nMarchType = varstore.GetInt();
            if (nMarchType == (int)WorldData.MarchType.MarchTypeExploring)
            {
                if (API.UIService.StateRunning<ChooseArmyPanelService>())
                {
                    API.UIService.Close<ChooseArmyPanelService>();
                }
                if (API.UIService.StateRunning<UnLockRegionPanelService>())
                {
                    API.UIService.Close<UnLockRegionPanelService>();
                }
            }
        }
        /// <summary>
        /// Returns a building award for the first chunk in the region that has chunk info and a
        /// build for its UnlockDefault. The award uses the build's localized name, an icon path of
        /// BuildPath, then "Building/", then the icon, and a count of 1. Returns null when nothing
        /// matches.
        /// </summary>
        private AwardItemCellData BaseAward(AreaInfoRecInfo info , MainCityDataService MainCity)
        {
            if (MainCity == null)
            {
                return null;
            }
            if (info != null && info.ChunkList != null &&  info.ChunkList.Count > 0)
            {
                int m_id;
                InnerCityChunkInfo mInfo = null;
                for (int i = 0; i < info.ChunkList.Count; ++i)
                {
                    m_id = info.ChunkList[i];
                    mInfo = MainCity.GetInnerCityChunkInfo(m_id);
                    if (mInfo != null)
                    {
                        InnerCityBuildInfo build = MainCity.GetBuildInfo(mInfo.UnlockDefault);
                        if (build != null)
                        {
                            return new AwardItemCellData(API.Text.GetUIString(build.BuildName), AwardItemCellData.ItemType.Build,
                              API.StringHelper.StringBuilder(ResourceDefine.BuildPath, "Building/", build.BuildIcon), string.Empty, 1, string.Empty);
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// A null or empty award ID adds nothing. Otherwise the single ID is wrapped in a list and
        /// passed, together with the award list by reference, to API.CommonUI.GetAward.
        /// </summary>
        private void SetAward(string mAwardID, ref List<AwardItemCellData> list)
        {
            if (!string.IsNullOrEmpty(mAwardID))
            {
                List<string> temp = new List<string>();
                temp.Add(mAwardID);
                API.CommonUI.GetAward(temp, ref list);
            }
        }

        /// <summary>
        /// Returns cell data with the item's ID and count only when the item service exists, the ID
        /// is non-empty and GetHeroInfoByHeroId finds an entry; otherwise returns null.
        /// </summary>
        private AwardItemCellData GetAwardItemCellData(ItemInfo itemInfo)
        {
            if (DSerMgr.Ins.SuperItemSer != null)
            {
                if (string.IsNullOrEmpty(itemInfo.ItemID))
                {
                    return null;
                }
                DSuperItemInfo dInfo = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(itemInfo.ItemID);
                if (dInfo != null)
                {
                    return new AwardItemCellData(itemInfo.ItemID, itemInfo.Count);
                }
            }
            return null;
        }
        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<UnLockRegionPanelService>();
        }
        /// <summary>
        /// Events that are not UIEvent are ignored. KEY_0 carries the troop count and KEY_1 the
        /// level.
        /// </summary>
        private void OnAttackHandler(BubbleEventBase bEvent)
        {
            UIEvent oEvent = bEvent as UIEvent;
            if (oEvent != null)
            {
                int nArmyTroops = oEvent.data.GetInt((int)UIEvent.EventKey.KEY_0);
                int mLevel = oEvent.data.GetInt((int)UIEvent.EventKey.KEY_1);
                AttackArea(nArmyTroops , mLevel);
            }
        }       
        /// <summary>
        /// Checks again that the region config exists, then needs both the main city UID and the
        /// matching City. A missing config returns silently, while a missing UID or city is logged
        /// as an error.
        /// </summary>
        private void AttackArea(int nArmyTroops, int mLevel)
        {
            MainCityDataService mainCityService = API.DataService.Get<MainCityDataService>();
            if (mainCityService == null)
            {
                return;
            }
            AreaInfoRecInfo info = mainCityService.GetRegionConfigInfo(mRegionID);
            if (info == null)
            {
                return;
            }

            VarStore vs = VarStore.CreateVarStore();
            string strCityUID = GetCityUID();
            if (!string.IsNullOrEmpty(strCityUID))
            {
                City city = GetCity(strCityUID);
                if (city != null)
                {
                    // The order of these Add calls is the layout this store carries into
                    // ChooseArmyLogicInnerCity: choose type, two flags, city X and Y, troops,
                    // level, region, city UID, then the forbidden-army object.
                    VarStore varstore = VarStore.CreateVarStore();
                    varstore.AddInt((int)ChooseArmyPanelService.ChooseType.ChooseNonUI);
                    varstore.AddBool(true);
                    varstore.AddBool(true);
                    varstore.AddInt(city.nPosX);
                    varstore.AddInt(city.nPosY);
                    varstore.AddInt(nArmyTroops);
                    varstore.AddInt(mLevel);
                    varstore.AddInt(mRegionID);
                    varstore.AddString(strCityUID);
                    varstore.AddObject(new ArmyForbidden(null , null));
                    ChooseArmyLogicInnerCity chooseLogic = new ChooseArmyLogicInnerCity(varstore);
                    vs.AddObject(chooseLogic);
                    // Opens army selection with the logic object as its only payload, then stops
                    // the main panel and closes this service.
                    API.UIService.Open<ChooseArmyPanelService>(vs);
                    API.UIService.Stop<MainPanelService>();
                    API.UIService.Close<UnLockRegionPanelService>();
                }
                else
                {
                    LogHelper.LogError("City Is Null : City UID", strCityUID);
                }
            }
            else
            {
                LogHelper.LogError("City UID Is Null");
            }
        }
        /// <summary>
        /// Expects a bool first and does nothing when it is false. When it is true, the next value
        /// is a VarStore whose first int is the troop count, followed by the army UID string. A
        /// failed send is logged as a warning.
        /// </summary>
        private void OnChooseArmyCallBack(ObjectEvent oEvent)
        {
            if (oEvent != null && oEvent.data != null && oEvent.data.GetCount() > 0)
            {
                VarStore vs = oEvent.data;
                vs.Position = 0;
                bool mSellect = vs.GetBool();
                if (!mSellect)
                {
                    return;
                }                
                VarStore chooseData = vs.GetObject() as VarStore;
                int nTroops = chooseData.GetInt(0);
                string strArmyUID = vs.GetString();
                
                if (!OnAttack(strArmyUID, nTroops))
                {
                    LogHelper.LogWarning("Client Attack Faild");
                }
            }
        }
        /// <summary>
        /// Returns false for an empty army UID or when GetGameFuncSate reports true for the
        /// area-unlock switch. Otherwise sends a march message whose payload is the reconnaissance
        /// sub-message, the int argument, the army UID and the main city UID, and returns the send
        /// result.
        /// </summary>
        private bool OnAttack(string strArmyUID, int regionID)
        {
            if (string.IsNullOrEmpty(strArmyUID))
            {
                return false;
            }
            //开关控制
            if (API.GameFunc.GetGameFuncSate(GameFuncSwitch.SWITCH_FUNCTION.SWITCH_FUNCTION_AREA_UNLOCK))
            {
                return false;
            }

            VarStore vs = VarStore.CreateVarStore();
            vs.AddInt((int)ArmyDefine.CS_ARMY_SUB_MSG.CS_MSG_SUB_MSG_RECONNAISSANCE);
            vs.AddInt(regionID);
            vs.AddString(strArmyUID);
            vs.AddString(GetCityUID());
            return Helper.Net.SendCustom((int)ArmyDefine.CS_ARMY_SUB_MSG.CS_MSG_MARCH, vs);
        }

        /// <summary>
        /// Returns null when the UID is empty or CityInfoService is not running.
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
        /// Returns an empty string when MainCityDataService is not running, which AttackArea treats
        /// as a missing UID and logs.
        /// </summary>
        private string GetCityUID()
        {
            if (API.DataService.StateRunning<MainCityDataService>())
            {
                return API.DataService.Get<MainCityDataService>().strCityUID;
            }
            return string.Empty;
        }
        /// <summary>
        /// Hides the panel rather than destroying it and clears the region ID; the network callback
        /// stays registered.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                if (mRegionPanel != null)
                {
                    mRegionPanel.RemoveEventListener((int)BubbleEventID.EventID.UI_ADD_CLOSE_UNLOCK_REGION_PANEL, OnCloseHandler);
                    mRegionPanel.RemoveEventListener((int)BubbleEventID.EventID.UI_REQUEST_UNLOCK_ATTACK_AREA, OnAttackHandler);
                }
                Helper.GUI.HidePanel<UnLockRegionPanel>();
                mRegionPanel = null;
                mRegionID = 0;
                return true;
            }            
            return false;
        }
        /// <summary>
        /// Removes the panel listeners as Stop does when a panel is still held, unregisters the
        /// march-begin callback added in Create, and destroys the panel.
        /// </summary>
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                if (mRegionPanel != null)
                {
                    mRegionPanel.RemoveEventListener((int)BubbleEventID.EventID.UI_ADD_CLOSE_UNLOCK_REGION_PANEL, OnCloseHandler);
                    mRegionPanel.RemoveEventListener((int)BubbleEventID.EventID.UI_REQUEST_UNLOCK_ATTACK_AREA, OnAttackHandler);
                }
                API.Recived.UnRegistCustomCallback((int)ArmyDefine.SC_ARMY_SUB_MSG.SC_MSG_MSG_MARCH_BEGIN, OnUnLockRegionHandler);
                Helper.GUI.DestroyPanel<UnLockRegionPanel>();
                mRegionPanel = null;
                mRegionID = 0;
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
    }
}
