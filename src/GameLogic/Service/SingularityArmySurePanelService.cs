/*
 * Runs the confirmation panel shown before an army marches to a map tile, and keeps its numbers
 * current from server replies and local data changes. Start reads the march type, tile
 * coordinates, army item and real-army flag from the caller's VarStore. It writes back whether the
 * army's city is known, appends the target name and shows the panel; finding the name can also
 * send a gold or resource-limit query. Server handlers live from Create to Destroy, while the
 * panel and data-change listeners live from Start to Stop. Hero data arrives either as a server
 * reply summed in OnArmyGeneralInfo or from local data through ShowArmyInfo, and both end in the
 * panel's ShowArmyInfo.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using System;
using System.Collections.Generic;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Scene.World;
using Civilization.Launch.Helpers;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.Service
{
    public class SingularityArmySurePanelService : BaseService
    {
        private SingularityArmySurePanel mPanel = null;
        /// <summary>
        /// Formation table that turns a formation id into its name and info. ShowArmyInfo fetches
        /// it each time; OnArmyGeneralInfo fetches it only while it is still null.
        /// </summary>
        private DFormationSer mFormationSer = null;

        private SoldierSubTypeLvSerializer _soldierSubTypeLv;
        /// <summary>
        /// Soldier level table, loaded on first use and then cached; it supplies each soldier
        /// type's carry capacity.
        /// </summary>
        private SoldierSubTypeLvSerializer soldierSubTypeLv
        {
            get
            {
                if (_soldierSubTypeLv == null)
                {
                    _soldierSubTypeLv = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
                }
                return _soldierSubTypeLv;
            }
        }

        private ResourcesBlockSerializer _blockSerializer;
        /// <summary>
        /// Resource block table, cached on first use, for the occupy-type check in GetTarget.
        /// </summary>
        private ResourcesBlockSerializer ResourcesBlockSer
        {
            get
            {
                if (_blockSerializer == null)
                {
                    _blockSerializer = API.Serial.GetSerializer<ResourcesBlockSerializer>();
                }
                return _blockSerializer;
            }
        }

        /// <summary>
        /// Army chosen by the caller (slot 3 of the start store). Its UID filters army updates and
        /// drives both the local refresh and the recruit panel.
        /// </summary>
        private ArmyItem mArmyInfo;

        /// <summary>
        /// Tile data coordinates from slots 1 and 2; they go to the tile lookups, the siege check
        /// and the resource-limit query.
        /// </summary>
        private int nDatax;
        private int nDatay;
        /// <summary>
        /// From slot 6. When true, clones keep the soldier count sent by the server; otherwise they
        /// show max soldiers.
        /// </summary>
        private bool RealArmy = false;
        /// <summary>
        /// Defaults to collecting until Start reads slot 0. Only collecting on a block triggers the
        /// extra queries in GetTarget.
        /// </summary>
        private MarchType marchTyep = MarchType.PURPOSE_TYPE_COLLECT;

        /// <summary>
        /// Clones built for the panel; the list is replaced on every reply or refresh.
        /// </summary>
        private List<General> mGeneralList = null;

        public SingularityArmySurePanelService()
        {
        }

        public override bool Create()
        {
            if (base.Create())
            {
                // Registered here rather than in Start, so replies are handled for as long as the
                // service exists, including after Stop.
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_ARMY_MGT, OnArmyHandler);
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_MAP, OnSceneHandler);
                return true;
            }

            return false;
        }

        /// <summary>
        /// 武将更新
        /// </summary>
        private void UpdateGeneral(ObjectEvent oEvent)
        {
            // Any general data change refreshes the panel from local data; the event contents are
            // not used.
            OnShowPanelHandler(null);
        }

        /// <summary>
        /// 军队更新
        /// </summary>
        public void UpdateArmy(ObjectEvent oEvent)
        {
            if (mPanel != null && oEvent != null && oEvent.data != null)
            {
                // Rewinding makes the reads start at the first value whatever the cursor position.
                // The store holds an int code, then the ArmyInfo.
                oEvent.data.Position = 0;
                int code = oEvent.data.GetInt();
                ArmyInfo info = oEvent.data.GetObject() as ArmyInfo;
                // Only the army this panel shows is forwarded; changes to other armies are
                // ignored.
                if (info != null && mArmyInfo != null && mArmyInfo.army != null && info.strUID.Equals(mArmyInfo.army.strUID))
                {
                    mPanel.UpdateArmyInfo(info);
                }
            }
        }

        private void OnSceneHandler(VarStore args)
        {
            // Index 2 holds the map sub-message id; the payload starts at the next index.
            int nIndex = 2;
            int nsub = args.GetInt(nIndex++);

            switch (nsub)
            {
                case (int)SceneService.SC_SUB_MSG.SC_SUB_ARMYCONUT:
                    {
                        OnArmyCount(nIndex, args);
                    }

                    break;
                default:
                    break;
            }
        }

        private void OnArmyCount(int p, VarStore args)
        {
            // The first payload int is handed to the panel's OnChuZheng; it is dropped when no
            // panel is open.
            int nCount = args.GetInt(p++);
            if (mPanel != null)
                mPanel.OnChuZheng(nCount);
        }

        private void OnArmyHandler(VarStore args)
        {
            int nIndex = 2;
            // Sub-message ids not listed here are ignored.
            switch ((FormationService.SC_SUB_MSG)args.GetInt(nIndex++))
            {
                case FormationService.SC_SUB_MSG.SC_SUB_MSG_ARMY_ARMY_HEROS:
                    OnArmyGeneralInfo(nIndex, args);
                    break;
                case FormationService.SC_SUB_MSG.SC_SUB_MSG_ARMY_RECRUIT_MARCH:
                    OnArmyRecruitMarch(nIndex, args);
                    break;
            }
        }

        private void OnArmyRecruitMarch(int p, VarStore args)
        {
            if(args == null)
            {
                return;
            }
            int result = args.GetInt(p++);   //1- OK,  0 - Error
            // Success runs the same path as the confirm button, restoring the main panel and
            // closing this one; any other value opens the recruit panel for this army.
            if (result == 1)
            {
                OnSureChooseArmy(null);
            }
            else
            {
                OnClickRecruit(null);
            }
        }

        /// <summary>
        /// 点击补充按钮
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnClickRecruit(BubbleEventBase bEvent)
        {
            // The recruit panel gets the army's city UID, then the army UID. Nothing opens without
            // a selected army.
            if(mArmyInfo != null && mArmyInfo.army != null)
            {
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddString(mArmyInfo.army.strCityUID);
                varStore.AddString(mArmyInfo.army.strUID);
                API.UIService.Open<RecruitPanelService>(varStore);
            }
        }

        /// <summary>
        /// 判断当前地块是不是要考虑攻城伤兵   攻陷城市则要显示，反之不显示
        /// </summary>
        /// <returns></returns>
        private bool EnableSiegeRatioMul2()
        {

            // True only for a tile that exists and belongs to neither self, alliance nor nobody,
            // while WorldRegionService is running and bGoTchrough returns true. Any other case
            // turns the extra siege term off.
            TileInfo targetInfo = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)nDatax, (ushort)nDatay);

            if (targetInfo != null && targetInfo.Adscription != TileAds.GRID_BELONG_ALLIANCE && 
                targetInfo.Adscription != TileAds.GRID_BELONG_SELF &&
                targetInfo.Adscription!= TileAds.GRID_BELONG_NULL &&
                API.DataService.StateRunning<WorldRegionService>() &&
                API.DataService.Get<WorldRegionService>().bGoTchrough(nDatax,nDatay))
                {
                return true;
            }

            return false;
        }

        private void OnArmyGeneralInfo(int p, VarStore args)
        {
            // Reply layout: formation id, an int time and the hero count, then five values per
            // hero: UID, int64 speed-up time, current soldiers, siege ratio and a float.
            int nFormationID = args.GetInt(p++);
            int lTime = args.GetInt(p++);
            int nCount = args.GetInt(p++);

            mGeneralList = new List<General>();
            long resources = 0;
            long siegeRatio = 0;

            // Stays 0 when the count is 0. Otherwise it becomes the smallest truncated float
            // across all heroes, including those not found locally.
            int minStamina = 0;

            bool Enable = EnableSiegeRatioMul2();

            // All five values are read before the local lookup, so a hero missing locally is
            // skipped without shifting the cursor for the next one.
            for (int i = 0; i < nCount; i++)
            {
                string strUID = args.GetString(p++);
                long lSpeedUpTime = args.GetInt64(p++);
                int nCurSoldier = args.GetInt(p++);
                int nSiegeRatio = args.GetInt(p++);
                int nSoldierType = (int)args.GetFloat(p++);

                if (i == 0)
                {
                    minStamina = nSoldierType;
                }
                else
                {
                    if (nSoldierType < minStamina)
                        minStamina = nSoldierType;
                }


                General gen = GetGeneralByUID(strUID);
                if (gen != null)
                {
                    General gen_clone = gen.Clone();
                    gen_clone.lRecruitTime = lSpeedUpTime;
                    // Only a real army shows the server's soldier count on the clone.
                    if (RealArmy)
                        gen_clone.nCurSoldiers = nCurSoldier;
                    else
                        gen_clone.nCurSoldiers = gen.nMaxSoldiers;

                    SoldierLvTypeInfo info = soldierSubTypeLv.GetSoldierInfoByType(gen_clone.nSoldierLvType);
                    if (info != null)
                    {
                        // Carry load uses the server soldier count even when the clone shows max
                        // soldiers. Example: 300 soldiers with CarryRes 1.5 add ceil(450.0) = 450.
                        resources += (int)(Math.Ceiling((nCurSoldier * info.CarryRes)));
                    }
                    int nSiegeRatioAdd = 0;

                    if (Enable)
                    {
                        // Extra siege value uses the server soldier count and a multiplier in
                        // ten-thousandths; for example, 1000 soldiers × init 2 × 5000/10000
                        // gives 1000.
                        nSiegeRatioAdd = (int)(nCurSoldier * gen_clone.SiegeRatioInit * (gen_clone.SiegeRatioMul2 / 10000.0f));
                    }

                    // The base siege value is rounded up per hero before the extra term is added.
                    // Example: 250 soldiers with SiegeRatio 0.3 give ceil(75.0) = 75, plus any
                    // extra from above.
                    siegeRatio += (int)(Math.Ceiling((nCurSoldier * gen_clone.SiegeRatio)))+ nSiegeRatioAdd;

                    mGeneralList.Add(gen_clone);
                }
            }

            string FormationName = string.Empty;
            // mFormationSer is fetched here if ShowArmyInfo has not set it before this reply.
            if (mFormationSer == null)
                mFormationSer = API.Serial.GetXmlSerializer<DFormationSer>(string.Empty);
            // An unknown formation id leaves the name empty and passes a null info to the panel.
            DFormationInfo formationInfo = mFormationSer.GetFormationById(nFormationID);
            if (formationInfo != null)
            {
                FormationName = formationInfo.Name;
            }
            // 不同的UI处理
            if (mPanel != null)
            {
                mPanel.ShowArmyInfo(FormationName, resources, siegeRatio, minStamina, mGeneralList, formationInfo);
            }
        }

        private void ShowArmyInfo(string armyUID)
        {
            // Local path used by the panel refresh and by general changes. Nothing reaches the
            // panel if either service, the general list or the army is missing.
            long loadResources = 0;
            long attackValue = 0;
            int nMinStamina = int.MaxValue;
            string formationName = string.Empty;
            // 将军
            GeneralInfoService genService = API.DataService.Get<GeneralInfoService>();
            ArmyInfoService armyService = API.DataService.Get<ArmyInfoService>();
            if (armyService == null || genService == null || genService.GetGenerals == null)
                return;
            ArmyInfo _armyInfo = armyService.GetArmyInfoByUID(armyUID);
            if (_armyInfo == null)
                return;
            // The tile coordinates and the RealArmy flag are passed along; the two totals are
            // filled by reference.
            mGeneralList = genService.GetGeneralByArmyUID(armyUID, nDatax, nDatay, ref loadResources, ref attackValue,RealArmy);

            mFormationSer = API.Serial.GetXmlSerializer<DFormationSer>(string.Empty);

            DFormationInfo formationInfo = mFormationSer.GetFormationById(_armyInfo.nFormationID);
            // The int.MaxValue start is replaced by HeroManager's result before it is used.
            nMinStamina = HeroManager.Instance.GetMinStamina(mGeneralList);
            if (mFormationSer != null && formationInfo != null)
            {
                formationName = formationInfo.Name;
            }

            if (mPanel != null)
            {
                mPanel.ShowArmyInfo(formationName, loadResources, attackValue, nMinStamina, mGeneralList, formationInfo);
            }
        }

        private General GetGeneralByUID(string strUID)
        {
            // Returns null unless GeneralInfoService is running and found.
            if (API.DataService.StateRunning<GeneralInfoService>())
            {
                GeneralInfoService genInfoService = API.DataService.Get<GeneralInfoService>();
                if (genInfoService != null)
                {
                    return genInfoService.GetGeneralByUID(strUID);
                }
            }
            return null;
        }


        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // Start store layout: slot 0 march type, slots 1 and 2 tile coordinates, slot 3
                // the ArmyItem, slot 4 written here, slot 6 the real-army flag. Without a store
                // the fields keep their previous values.
                if (varStore != null)
                {
                    marchTyep = (MarchType)varStore.GetInt(0);
                    nDatax = varStore.GetInt(1);
                    nDatay = varStore.GetInt(2);
                    mArmyInfo = varStore.GetObject(3) as ArmyItem;
                    if (mArmyInfo != null && mArmyInfo.army != null)
                    {
                        City city = GetCity(mArmyInfo.army.strCityUID);
                        // Slot 4 is overwritten with whether the army's city exists locally,
                        // before the panel reads the store.
                        varStore.SetBool(4, city != null);
                    }
                    else
                        varStore.SetBool(4, false);
                    RealArmy = varStore.GetBool(6);
                    // The target name goes at the end of the store. GetTarget may also send a
                    // server query at this point.
                    varStore.AddString(GetTarget());
                }

                // The panel is shown even with a null store.
                mPanel = Helper.GUI.ShowPanel<SingularityArmySurePanel>(varStore);
                mPanel.AddEventListener(EventDefine.RecruitPanelFresh, OnShowPanelHandler);
                mPanel.AddEventListener(EventDefine.Close, OnCloseHandler);
                mPanel.AddEventListener(EventDefine.ChooseArmySure, OnSureChooseArmy);

                // Global data listeners, removed in Stop.
                API.Event.Add(EventDefine.GeneralInfoDataView_Change, UpdateGeneral);
                API.Event.Add(EventDefine.ArmyInfoDataView_Change, UpdateArmy);
                return true;
            }
            return false;
        }

        private void QueryAllianceGold()
        {
            VarStore argsBuilding = VarStore.CreateVarStore();
            // Request with only a sub id; unlike QueryResLimit, no coordinates are sent.
            argsBuilding.AddInt(56);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_MGT, argsBuilding);
        }

        private string GetTarget()
        {
            int resLevel = 0;
            int resid = 0;
            // Both the tile info and the tile object are needed; if either is missing the name is
            // empty and no query is sent.
            TileInfo tileInfo = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)nDatax, (ushort)nDatay);
            Tile t = WorldMapManager.Instance.GetTileByDataCoord(nDatax, nDatay);

            if (tileInfo != null && t != null)
            {
                resLevel = t.resLevel;
                resid = t.resId;
                string targetName = string.Empty;
                if (tileInfo.CityType == CityType.CONF_CITY_TYPE_BLOCK)
                {
                    // Collecting on a block that is not a treasure box asks the server for
                    // alliance gold when the block's occupy type is gold, and for this tile's
                    // resource limit otherwise. The name is returned in every block case.
                    if (marchTyep == MarchType.PURPOSE_TYPE_COLLECT && !tileInfo.bTreasureBox())
                    {
                        var blockInfo = ResourcesBlockSer.GetRessourceInfo(t.resId, t.resLevel);
                        if (blockInfo != null && blockInfo.OccupyType == (int)ResWorkType.GoldType)
                        {
                            QueryAllianceGold();
                        }
                        else
                            QueryResLimit();
                    }
                    ResourcesBlockSerializer blockser = API.Serial.GetSerializer<ResourcesBlockSerializer>();
                    // Block names come from the UI text table, looked up by resource id and level.
                    return targetName = API.Text.GetUIString(blockser.GetBlockName(resid, resLevel));
                }
                else
                {
                    // Other tiles show their building name followed by the localized level text; a
                    // missing building gives an empty string.
                    WorldBuildInfo worldBuildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo(tileInfo.BuildId);
                    if (worldBuildInfo != null)
                    {
                        targetName = API.UITools.GetBuildName(worldBuildInfo.CityType);
                        return API.StringHelper.StringBuilder(targetName, API.Text.GetUIString("UI_Level", worldBuildInfo.Level));
                    }
                }
            }

            return string.Empty;
        }


        private void OnSureChooseArmy(BubbleEventBase bEvent)
        {
            // The main panel is made visible again: ShowPart if it is running, otherwise
            // OpenGround.
            if (API.UIService.StateRunning<MainPanelService>())
            {
                API.UIService.Get<MainPanelService>().ShowPart();
            }
            else
                API.UIService.OpenGround<MainPanelService>();
            // The army choice and treasure panels are closed only if they are running, and then
            // this panel closes itself.
            if (API.UIService.StateRunning<ChooseArmyPanelService>())
                API.UIService.Close<ChooseArmyPanelService>();
            if (API.UIService.StateRunning<WorldTreasurePanelService>())
                API.UIService.Close<WorldTreasurePanelService>();
            if (API.UIService.StateRunning<BigTreasurePanelService>())
                API.UIService.Close<BigTreasurePanelService>();
            API.UIService.Close<SingularityArmySurePanelService>();

        }

        private void OnShowPanelHandler(BubbleEventBase bEvent)
        {
            // Refreshes only when a selected army with a non-empty UID exists.
            if (mArmyInfo != null && mArmyInfo.army != null && !string.IsNullOrEmpty(mArmyInfo.army.strUID))
            {
                OnQueryArmyInfo(mArmyInfo.army.strUID);
            }
        }

        private void QueryResLimit()
        {
            VarStore argsBuilding = VarStore.CreateVarStore();
            // Sub id first, then the tile coordinates.
            argsBuilding.AddInt((int)PlayerService.SC_SUB_MSG.SC_SUB_MSG_QUERY_RESLIMIT);
            argsBuilding.AddInt(nDatax);
            argsBuilding.AddInt(nDatay);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_PLAYER, argsBuilding);
        }

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<SingularityArmySurePanelService>();
        }

        private void OnQueryArmyInfo(string uid)
        {   
            ShowArmyInfo(uid);
        }

        private City GetCity(string strCityUID)
        {
            // Null unless CityInfoService is running; Start uses it to fill slot 4.
            if (API.DataService.StateRunning<CityInfoService>())
            {
                CityInfoService cityService = API.DataService.Get<CityInfoService>();
                if (cityService != null)
                    return cityService.GetCityByUID(strCityUID);
            }
            return null;
        }

        public void Update(SingularityDataService.SingularityArmyInfo singularityArmyInfo)
        {
            if(singularityArmyInfo == null)
            {
                return;
            }
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // Stop keeps mPanel set; it is cleared only in Destroy. The server handlers stay
                // registered until then and check mPanel before using it.
                mPanel.RemoveEventListener(EventDefine.Close, OnCloseHandler);
                mPanel.RemoveEventListener(EventDefine.RecruitPanelFresh, OnShowPanelHandler);
                mPanel.RemoveEventListener(EventDefine.ChooseArmySure, OnSureChooseArmy);
                
                API.Event.Remove(EventDefine.GeneralInfoDataView_Change, UpdateGeneral);
                API.Event.Remove(EventDefine.ArmyInfoDataView_Change, UpdateArmy);
                Helper.GUI.HidePanel<SingularityArmySurePanel>();

                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                // Removes the handlers added in Create.
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_ARMY_MGT, OnArmyHandler);
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_MAP, OnSceneHandler);

                Helper.GUI.DestroyPanel<SingularityArmySurePanel>();
                mPanel = null;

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
