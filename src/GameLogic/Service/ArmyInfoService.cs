/*
 * Client-side cache and query layer for the player's armies: an army data view and an auto-army
 * record are built in Create, filled by QueryData in Start, cleared in Stop and released in
 * Destroy, and each change to them is rebroadcast as a game event. Query methods scan the view's
 * dictionary linearly, and most treat an army with an empty generalUID as free and one with a
 * general as in use. Other methods join armies to generals through GeneralInfoService by matching
 * strArmyID. They use this join to compute stamina, soldier and siege totals and recruitment cost,
 * and to decide whether property or experience gains from a tile are capped. Reachability checks
 * combine straight-line distance with WorldMapManager path finding, and SendRecruitTroopsToFull
 * builds and sends an army-management message after checking resources and city reserves.
 */
namespace Civilization.GameLogic.Service
{
    using Civilization.Core;
    using Civilization.Core.Helpers;
    using Civilization.Core.Net;
    using Civilization.Core.Var;
    using Civilization.GameLogic.Scene.World;
    using Civilization.GameLogic.ServerData;
    using Civilization.Launch.Event;
    using Civilization.Lanuch.Serializer;
    using Civilization.Lanuch.Utils;
    using Civilization.Launch.Helpers;
    using Civilization.GameLogic.Xml.Serializer;
    using ClientNet.VirtualObejct;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using UnityEngine;

    /// <summary>
    /// Methods that read mArmyDataView.Data without a null check require Create to have run and
    /// Destroy not yet, and their results reflect only what QueryData has delivered since Start.
    /// </summary>
    public class ArmyInfoService : BaseService
    {
        public const int CITYARMYMAXCOUNT = 5;
        /// <summary>
        /// Result of PathFind: holds Init (the enum default) until PathFind finishes and overwrites
        /// it with Yes or No.
        /// </summary>
        public ArmyInfoService.eCanAttack canAttack;
        /// <summary>
        /// Per-army automation state looked up by army UID; its change callback is attached once in
        /// Create and removed in Destroy.
        /// </summary>
        private Civilization.GameLogic.ServerData.AutoArmyRecord mAutoArmyRecord;
        /// <summary>
        /// Army records keyed by int; its change callback is attached in Start and removed in Stop,
        /// so change events are forwarded only while the service runs.
        /// </summary>
        private Civilization.GameLogic.ServerData.ArmyInfoDataView mArmyDataView;
        /// <summary>
        /// Target tile coordinates that PathFind reads as its destination.
        /// </summary>
        private int tgrX;
        private int tgrY;

        /// <summary>
        /// Returns the first army whose strCityUID matches. When none matches, it falls back to the
        /// first free army (no general), and returns null only when there is neither. Equals is
        /// called on cityUID, so a null argument throws.
        /// </summary>
        public Civilization.GameLogic.ServerData.ArmyInfo GetArmyByCityUID(string cityUID)
        {
            foreach (KeyValuePair<int, Civilization.GameLogic.ServerData.ArmyInfo> pair in this.mArmyDataView.Data)
            {
                if (cityUID.Equals(pair.Value.strCityUID))
                {
                    return pair.Value;
                }
            }
            List<Civilization.GameLogic.ServerData.ArmyInfo> freeArmy = this.GetFreeArmy();
            if (freeArmy.Count > 0)
            {
                return freeArmy[0];
            }
            return null;
        }

        /// <summary>
        /// Collects every army whose current position lies in the same map area as (x, y), as
        /// WorldMapManager.GetAreaId reports it; returns null rather than an empty list when the
        /// map manager does not exist.
        /// </summary>
        public List<Civilization.GameLogic.ServerData.ArmyInfo> GetArmyBySeaborneTradePos(int x, int y)
        {
            if (WorldMapManager.Instance == null)
            {
                return null;
            }
            List<Civilization.GameLogic.ServerData.ArmyInfo> list = new List<Civilization.GameLogic.ServerData.ArmyInfo>();
            int areaId = WorldMapManager.Instance.GetAreaId(x, y);
            foreach (KeyValuePair<int, Civilization.GameLogic.ServerData.ArmyInfo> pair in this.mArmyDataView.Data)
            {
                // Null entries are skipped here before their position is read.
                if (pair.Value != null)
                {
                    int armyAreaId = WorldMapManager.Instance.GetAreaId(pair.Value.nCurPosX, pair.Value.nCurPosY);
                    if (areaId == armyAreaId)
                    {
                        list.Add(pair.Value);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// For each army, adds every army in the same area as it, itself included. With armies A
        /// and B in one area and C alone in another, the result is A, B, A, B, C, so an army
        /// appears once per army sharing its area. Returns null when the map manager is absent.
        /// </summary>
        public List<Civilization.GameLogic.ServerData.ArmyInfo> GetArmyNearbySeaborneTrade()
        {
            if (WorldMapManager.Instance == null)
            {
                return null;
            }
            List<Civilization.GameLogic.ServerData.ArmyInfo> list = new List<Civilization.GameLogic.ServerData.ArmyInfo>();
            // While the view exists, ArmyList returns mArmyDataView.Data itself, so both loops
            // walk the same dictionary.
            DictionaryEx<int, Civilization.GameLogic.ServerData.ArmyInfo> armyList = this.ArmyList;
            foreach (KeyValuePair<int, Civilization.GameLogic.ServerData.ArmyInfo> pair in armyList)
            {
                int areaId = WorldMapManager.Instance.GetAreaId(pair.Value.nCurPosX, pair.Value.nCurPosY);
                foreach (KeyValuePair<int, Civilization.GameLogic.ServerData.ArmyInfo> other in this.mArmyDataView.Data)
                {
                    if (other.Value != null)
                    {
                        int otherAreaId = WorldMapManager.Instance.GetAreaId(other.Value.nCurPosX, other.Value.nCurPosY);
                        if (areaId == otherAreaId)
                        {
                            list.Add(other.Value);
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Filters by the movement status that ArmyInfo.GetMoveStatus reports; always returns a
        /// list, empty when nothing matches.
        /// </summary>
        public List<Civilization.GameLogic.ServerData.ArmyInfo> GetArmyByDynamicState(ARMY_DYNAMIC_STATUS status)
        {
            List<Civilization.GameLogic.ServerData.ArmyInfo> list = new List<Civilization.GameLogic.ServerData.ArmyInfo>();
            DictionaryEx<int, Civilization.GameLogic.ServerData.ArmyInfo> armyList = this.ArmyList;
            if (armyList != null)
            {
                foreach (KeyValuePair<int, Civilization.GameLogic.ServerData.ArmyInfo> pair in armyList)
                {
                    if ((pair.Value != null) && (pair.Value.GetMoveStatus() == status))
                    {
                        list.Add(pair.Value);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Returns the army records that have a general assigned, not the general UIDs; order
        /// follows the dictionary's enumeration.
        /// </summary>
        public List<Civilization.GameLogic.ServerData.ArmyInfo> GetArmyGeneralsUID()
        {
            List<Civilization.GameLogic.ServerData.ArmyInfo> list = new List<Civilization.GameLogic.ServerData.ArmyInfo>();
            foreach (KeyValuePair<int, Civilization.GameLogic.ServerData.ArmyInfo> pair in this.mArmyDataView.Data)
            {
                if (!string.IsNullOrEmpty(pair.Value.generalUID))
                {
                    list.Add(pair.Value);
                }
            }
            return list;
        }

        /// <summary>
        /// Falls back to AS_NONE both when the record is missing and when it holds no entry for
        /// armyUID, so callers cannot tell those cases apart.
        /// </summary>
        public Civilization.GameLogic.ServerData.AutoArmyState GetArmyAutoState(string armyUID)
        {
            if (this.mAutoArmyRecord != null)
            {
                AutoArmyData autoArmyData = this.mAutoArmyRecord.GetAutoArmyData(armyUID);
                if (autoArmyData != null)
                {
                    return autoArmyData.eState;
                }
            }
            return Civilization.GameLogic.ServerData.AutoArmyState.AS_NONE;
        }

        /// <summary>
        /// The first army with a matching strUID decides the result; an unknown UID yields
        /// ARMY_DYNAMIC_STATUS_NULL.
        /// </summary>
        public Civilization.GameLogic.ServerData.ARMY_DYNAMIC_STATUS GetArmyDynamicStatus(string UID)
        {
            foreach (KeyValuePair<int, Civilization.GameLogic.ServerData.ArmyInfo> pair in this.mArmyDataView.Data)
            {
                if (pair.Value.strUID.Equals(UID))
                {
                    return pair.Value.GetMoveStatus();
                }
            }
            return ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_NULL;
        }

        /// <summary>
        /// Finds the army led by the given general, or null when the view is gone or no army
        /// matches. Equals is called on each army's generalUID, so every entry the scan reaches
        /// must have a non-null generalUID.
        /// </summary>
        public Civilization.GameLogic.ServerData.ArmyInfo GetArmyInfoByGeneralUID(string id)
        {
            if (this.mArmyDataView == null)
            {
                return null;
            }
            foreach (KeyValuePair<int, Civilization.GameLogic.ServerData.ArmyInfo> pair in this.mArmyDataView.Data)
            {
                if (pair.Value.generalUID.Equals(id))
                {
                    return pair.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Same linear scan by strUID, returning the whole record; null covers both a missing view
        /// and an unknown UID.
        /// </summary>
        public Civilization.GameLogic.ServerData.ArmyInfo GetArmyInfoByUID(string UID)
        {
            if (this.mArmyDataView == null)
            {
                return null;
            }
            foreach (KeyValuePair<int, Civilization.GameLogic.ServerData.ArmyInfo> pair in this.mArmyDataView.Data)
            {
                if (pair.Value.strUID.Equals(UID))
                {
                    return pair.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the stored Status field, or ARMY_STATIC_STATUS_NULL when no army matches.
        /// </summary>
        public Civilization.GameLogic.ServerData.ARMY_STATIC_STATUS GetArmyStaticStatus(string UID)
        {
            foreach (KeyValuePair<int, Civilization.GameLogic.ServerData.ArmyInfo> pair in this.mArmyDataView.Data)
            {
                if (pair.Value.strUID.Equals(UID))
                {
                    return pair.Value.Status;
                }
            }
            return ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_NULL;
        }

        /// <summary>
        /// Both outputs are zeroed first, so they remain 0 only when either data service is
        /// unavailable. Otherwise the list overload overwrites them, and -1 then means the army has
        /// no generals.
        /// </summary>
        public void GetArmyStamina(string strArmyUID, ref float nStamina, ref int nMinStaminaLimit)
        {
            nStamina = nMinStaminaLimit = 0;
            // Looks the army service up through API.DataService rather than using this instance,
            // then resolves the army's generals by strArmyID.
            ArmyInfoService service = API.DataService.Get<ArmyInfoService>();
            GeneralInfoService generalService = API.DataService.Get<GeneralInfoService>();
            if ((service != null) && (generalService != null))
            {
                List<Civilization.GameLogic.ServerData.General> generalsByArmy = service.GetGeneralsByArmy(strArmyUID);
                this.GetArmyStamina(generalsByArmy, ref nStamina, ref nMinStaminaLimit);
            }
        }

        /// <summary>
        /// Computes the lowest current stamina and the lowest maximum stamina across the generals,
        /// using -1 to mark that no general has been seen yet; for stamina 80, 50 and 120 the first
        /// output is 50. Null generals are skipped, and a null or empty list leaves both outputs at
        /// -1.
        /// </summary>
        public void GetArmyStamina(List<Civilization.GameLogic.ServerData.General> listGeneral, ref float minStamina, ref int nMinStaminaLimit)
        {
            minStamina = -1f;
            nMinStaminaLimit = -1;
            if (listGeneral != null)
            {
                Civilization.GameLogic.ServerData.General general = null;
                for (int i = 0; i < listGeneral.Count; i++)
                {
                    general = listGeneral[i];
                    if (general != null)
                    {
                        if (minStamina == -1f)
                        {
                            minStamina = general.nStamina;
                        }
                        else if (general.nStamina < minStamina)
                        {
                            minStamina = general.nStamina;
                        }
                        if (nMinStaminaLimit == -1)
                        {
                            nMinStaminaLimit = general.nMaxStamina;
                        }
                        else if (general.nMaxStamina < nMinStaminaLimit)
                        {
                            nMinStaminaLimit = general.nMaxStamina;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true as soon as the target is more than 100 units in straight-line distance from
        /// any staffed army's return point or from the main city, without any path finding.
        /// Otherwise it tries a fight path from each distinct start. Example: a return point at (0,
        /// 0) and target (60, 80) are exactly 100 apart, which is not over the limit, so that start
        /// goes on to path finding.
        /// </summary>
        public bool GetCanAttackByPos(int x, int y)
        {
            if (WorldMapManager.Instance == null)
            {
                return false;
            }
            // Distinct start points for path finding; the Contains check means each location is
            // searched only once.
            List<IntVector2> list = new List<IntVector2>();
            IntVector2 item = new IntVector2(x, y);
            float distance = 0f;
            foreach (KeyValuePair<int, Civilization.GameLogic.ServerData.ArmyInfo> pair in this.mArmyDataView.Data)
            {
                if (!string.IsNullOrEmpty(pair.Value.generalUID))
                {
                    IntVector2 returnPos = new IntVector2(pair.Value.nReturnX, pair.Value.nReturnY);
                    distance = Vector2.Distance(new Vector2((float) returnPos.x, (float) returnPos.y), new Vector2((float) item.x, (float) item.y));
                    if (distance > 100f)
                    {
                        return true;
                    }
                    if (!list.Contains(returnPos))
                    {
                        list.Add(returnPos);
                    }
                }
            }
            // The main city is checked and added after the armies, so it is a candidate start even
            // when no army has a general.
            distance = Vector2.Distance(new Vector2((float) API.Role.MainCityPos.x, (float) API.Role.MainCityPos.y), new Vector2((float) item.x, (float) item.y));
            if (distance > 100f)
            {
                return true;
            }
            if (!list.Contains(API.Role.MainCityPos))
            {
                list.Add(API.Role.MainCityPos);
            }
            // One complete path is enough; false means the search from every start failed to reach
            // the target tile.
            for (int i = 0; i < list.Count; i++)
            {
                List<IntVector2> path = WorldMapManager.Instance.FindPath(list[i], item, MarchType.PURPOSE_TYPE_FIGHT);
                if (WorldMapManager.Instance.PathComplete(path, item))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sums nSoldiers over staffed armies only, accumulating in a long.
        /// </summary>
        public long GetCurrentSoldierCount()
        {
            long soldierCount = 0L;
            foreach (KeyValuePair<int, Civilization.GameLogic.ServerData.ArmyInfo> pair in this.mArmyDataView.Data)
            {
                if ((pair.Value != null) && !string.IsNullOrEmpty(pair.Value.generalUID))
                {
                    soldierCount += pair.Value.nSoldiers;
                }
            }
            return soldierCount;
        }

        /// <summary>
        /// Returns null only when the view or its data is missing; an existing view with no staffed
        /// army in the city gives an empty list. Armies without a general are left out even when
        /// their strCityUID matches.
        /// </summary>
        public List<Civilization.GameLogic.ServerData.ArmyInfo> GetCityArmys(string CityUID)
        {
            if ((this.mArmyDataView != null) && (this.mArmyDataView.Data != null))
            {
                List<Civilization.GameLogic.ServerData.ArmyInfo> list = new List<Civilization.GameLogic.ServerData.ArmyInfo>();
                foreach (KeyValuePair<int, Civilization.GameLogic.ServerData.ArmyInfo> pair in this.mArmyDataView.Data)
                {
                    if (pair.Value.strCityUID.Equals(CityUID) && !string.IsNullOrEmpty(pair.Value.generalUID))
                    {
                        list.Add(pair.Value);
                    }
                }
                return list;
            }
            return null;
        }

        /// <summary>
        /// Counts with the same filter as GetCityArmys, but reports 0 instead of null when there is
        /// no data.
        /// </summary>
        public int GetCityArmyCount(string CityUID)
        {
            int count = 0;
            if ((this.mArmyDataView != null) && (this.mArmyDataView.Data != null))
            {
                foreach (KeyValuePair<int, Civilization.GameLogic.ServerData.ArmyInfo> pair in this.mArmyDataView.Data)
                {
                    if (pair.Value.strCityUID.Equals(CityUID) && !string.IsNullOrEmpty(pair.Value.generalUID))
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// First army without a general in enumeration order, or null when every army is staffed or
        /// no data exists.
        /// </summary>
        public Civilization.GameLogic.ServerData.ArmyInfo GetEmptyArmy()
        {
            if ((this.mArmyDataView != null) && (this.mArmyDataView.Data != null))
            {
                foreach (KeyValuePair<int, Civilization.GameLogic.ServerData.ArmyInfo> pair in this.mArmyDataView.Data)
                {
                    if (string.IsNullOrEmpty(pair.Value.generalUID))
                    {
                        return pair.Value;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// True when at least one army has a general; an empty dictionary gives false.
        /// </summary>
        public bool HasUseArmy()
        {
            foreach (KeyValuePair<int, Civilization.GameLogic.ServerData.ArmyInfo> pair in this.mArmyDataView.Data)
            {
                if (!string.IsNullOrEmpty(pair.Value.generalUID))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Counts staffed armies stationed at a guild barracks or guild fort whose return
        /// coordinates equal (PosX, PosY); staffed armies elsewhere with the same return point are
        /// not counted.
        /// </summary>
        public int GetFortArmyCount(int PosX, int PosY)
        {
            int count = 0;
            if ((this.mArmyDataView != null) && (this.mArmyDataView.Data != null))
            {
                foreach (KeyValuePair<int, Civilization.GameLogic.ServerData.ArmyInfo> pair in this.mArmyDataView.Data)
                {
                    if ((!string.IsNullOrEmpty(pair.Value.generalUID) && ((pair.Value.ArmyPos == ARMY_POS.GUILD_BARRACKS) || (pair.Value.ArmyPos == ARMY_POS.GUILD_FORT))) && (pair.Value.nReturnX.Equals(PosX) && pair.Value.nReturnY.Equals(PosY)))
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Builds the list that GetArmyByCityUID falls back on; membership depends only on a null
        /// or empty generalUID.
        /// </summary>
        public List<Civilization.GameLogic.ServerData.ArmyInfo> GetFreeArmy()
        {
            List<Civilization.GameLogic.ServerData.ArmyInfo> list = new List<Civilization.GameLogic.ServerData.ArmyInfo>();
            foreach (KeyValuePair<int, Civilization.GameLogic.ServerData.ArmyInfo> pair in this.mArmyDataView.Data)
            {
                if (string.IsNullOrEmpty(pair.Value.generalUID))
                {
                    list.Add(pair.Value);
                }
            }
            return list;
        }

        /// <summary>
        /// Matches each general's strArmyID to armyUID and skips generals with no army ID. Returns
        /// an empty list, never null, when the general service is not running.
        /// </summary>
        public List<Civilization.GameLogic.ServerData.General> GetGeneralsByArmy(string armyUID)
        {
            List<Civilization.GameLogic.ServerData.General> list = new List<Civilization.GameLogic.ServerData.General>();
            if (API.DataService.StateRunning<GeneralInfoService>())
            {
                GeneralInfoService service = API.DataService.Get<GeneralInfoService>();
                Civilization.GameLogic.ServerData.General general = null;
                for (int i = 0; i < service.GetGenerals.Count; i++)
                {
                    general = service.GetGenerals[i];
                    if ((general != null) && (!string.IsNullOrEmpty(general.strArmyID) && general.strArmyID.Equals(armyUID)))
                    {
                        list.Add(general);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Same filter as GetCurrentSoldierCount, counting armies instead of summing soldiers.
        /// </summary>
        public int GetHasGeneralCount()
        {
            int count = 0;
            foreach (KeyValuePair<int, Civilization.GameLogic.ServerData.ArmyInfo> pair in this.mArmyDataView.Data)
            {
                if ((pair.Value != null) && !string.IsNullOrEmpty(pair.Value.generalUID))
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Sums nMaxSoldiers over the army's generals. Through the ref parameters it adds siege
        /// power to SiegeRatio and reports the lowest stamina and the lowest maximum stamina.
        /// SiegeRatio is added to and never reset, so the caller sets its starting value.
        /// nMinStaminaLimit starts at 200, so the reported limit never exceeds 200. nStamina is -1
        /// when the army has no generals or the general service is not running.
        /// </summary>
        public int GetMaxMaxSoldiers(string ArmyUID, int attackPosX, int attackPosY, ref int SiegeRatio, ref float nStamina, ref int nMinStaminaLimit)
        {
            bool hasSiegeBonus = false;
            // WorldTile is read without a null check on WorldMapManager.Instance, so the world map
            // must already exist when this is called.
            TileInfo info = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort) attackPosX, (ushort) attackPosY);
            // The extra siege bonus applies only to tiles that are not our own, our alliance's or
            // no one's, and only when the region service reports bGoTchroughS for the target.
            if ((((info != null) && (info.Adscription != TileAds.GRID_BELONG_ALLIANCE)) && ((info.Adscription != TileAds.GRID_BELONG_SELF) && (info.Adscription != TileAds.GRID_BELONG_NULL))) && (API.DataService.StateRunning<WorldRegionService>() && API.DataService.Get<WorldRegionService>().bGoTchroughS(attackPosX, attackPosY)))
            {
                hasSiegeBonus = true;
            }
            int maxSoldiers = 0;
            float minStamina = -1f;
            nMinStaminaLimit = 200;
            if (API.DataService.StateRunning<GeneralInfoService>())
            {
                GeneralInfoService service = API.DataService.Get<GeneralInfoService>();
                Civilization.GameLogic.ServerData.General general = null;
                for (int i = 0; i < service.GetGenerals.Count; i++)
                {
                    general = service.GetGenerals[i];
                    if ((general != null) && (!string.IsNullOrEmpty(general.strArmyID) && general.strArmyID.Equals(ArmyUID)))
                    {
                        maxSoldiers += general.nMaxSoldiers;
                        int siegeBonus = 0;
                        if (hasSiegeBonus)
                        {
                            // Extra siege power for this general. SiegeRatioMul2 is scaled by
                            // 1/10000, so a value of 5000 halves the product of current soldiers
                            // and SiegeRatioInit, and the result is truncated to int.
                            siegeBonus = (int) ((general.nCurSoldiers * general.SiegeRatioInit) * (general.SiegeRatioMul2 / 10000f));
                        }
                        // Base siege power is rounded up per general before it is added, so a
                        // product of 33.3 contributes 34.
                        SiegeRatio += (int) Math.Ceiling((double) (general.nCurSoldiers * general.SiegeRatio));
                        SiegeRatio += siegeBonus;
                        if (minStamina == -1f)
                        {
                            minStamina = general.nStamina;
                        }
                        else if (general.nStamina < minStamina)
                        {
                            minStamina = general.nStamina;
                        }
                        // No -1 marker is needed here, because the starting cap of 200 already
                        // serves as the initial minimum.
                        if (general.nMaxStamina < nMinStaminaLimit)
                        {
                            nMinStaminaLimit = general.nMaxStamina;
                        }
                    }
                }
            }
            nStamina = minStamina;
            return maxSoldiers;
        }

        /// <summary>
        /// Rebroadcasts a view change as ArmyInfoDataView_Change. Listeners must read the store in
        /// the order it is written: the mode as an int, the changed item, then its index (-1 when
        /// none is given).
        /// </summary>
        private void OnArmyDataViewChange(ViewMode mode, DataView<Civilization.GameLogic.ServerData.ArmyInfo> view, Civilization.GameLogic.ServerData.ArmyInfo item, int obj_index = -1)
        {
            VarStore store = VarStore.CreateVarStore();
            store.AddInt((int) mode);
            store.AddObject(item);
            store.AddInt(obj_index);
            API.Event.Send(EventDefine.ArmyInfoDataView_Change, store);
        }

        /// <summary>
        /// Same pattern for the auto-army record under Reserved_Message_Define_18: the mode, the
        /// changed row data, then the row index.
        /// </summary>
        private void OnAutoArmyRecordChange(RecordMode mode, Record<AutoArmyData> record, AutoArmyData item, int row)
        {
            VarStore store = VarStore.CreateVarStore();
            store.AddInt((int) mode);
            store.AddObject(item);
            store.AddInt(row);
            API.Event.Send(EventDefine.Reserved_Message_Define_18, store);
        }

        /// <summary>
        /// Returns true only when every general in the army is already at or above the cap for the
        /// tile's resource property. Returns false when any general is below the cap, when any
        /// serializer, service, tile or table lookup is missing, or when the army has no generals.
        /// </summary>
        public bool PropScrollLimit(string armyUID, IntVector2 tilePos)
        {
            ResourcesBlockSerializer serializer = API.Serial.GetSerializer<ResourcesBlockSerializer>();
            PropLimitByLevelSerializer xmlSerializer = API.Serial.GetXmlSerializer<PropLimitByLevelSerializer>(string.Empty);
            PropTopLimitSerializer serializer3 = API.Serial.GetSerializer<PropTopLimitSerializer>();
            WorldTrendDataService service = API.DataService.Get<WorldTrendDataService>();
            DynamicResHeroSerializer serializer4 = API.Serial.GetSerializer<DynamicResHeroSerializer>();
            if (((serializer == null) || (xmlSerializer == null)) || ((serializer3 == null) || (service == null)) || (serializer4 == null))
            {
                return false;
            }
            if (WorldMapManager.Instance == null)
            {
                return false;
            }
            if (WorldMapManager.Instance.TileMap == null)
            {
                return false;
            }
            int tileX = 0;
            int tileY = 0;
            // Converts the data coordinates to tile-map coordinates before fetching the Tile.
            WorldMapManager.Instance.TileMap.GetTileCoordByData(tilePos.x, tilePos.y, ref tileX, ref tileY);
            Tile tile = Tile.Get(tileX, tileY);
            if (tile == null)
            {
                return false;
            }
            // Packs resource id and level as id*100+level, so id 3 at level 5 gives 305; dividing
            // by 100 recovers 3, which holds while the level stays within 0 to 99.
            int resID = (tile.resId * 100) + tile.resLevel;
            DynamicResHeroInfo resourceInfoByType = serializer4.GetResourceInfoByType(resID / 100);
            if (resourceInfoByType == null)
            {
                return false;
            }
            // The default cap comes from the current age reported by WorldTrendDataService.
            PropTopLimitInfo topLimitInfo = serializer3.Get((int) service.CurAgeId);
            if (topLimitInfo == null)
            {
                LogHelper.LogError(new object[] { "PropTopLimitInfo is nil! " });
                return false;
            }
            int propLimit = topLimitInfo.PropLimit;
            string resProp = resourceInfoByType.ResProp;
            ResType none = ResType.None;
            if (tile != null)
            {
                int resourceID = (tile.resId * 100) + tile.resLevel;
                if (serializer != null)
                {
                    ResourcesblockInfo resourcesBlock = serializer.GetResourcesblockInfo(resourceID);
                    if (resourcesBlock != null)
                    {
                        none = (ResType) resourcesBlock.ResType;
                        // For these four resource block types the cap comes from the per-level
                        // table instead, and the age cap is kept when the level has no entry.
                        if ((((resourcesBlock.ResType == 0xa3) || (resourcesBlock.ResType == 0xa4)) || (resourcesBlock.ResType == 0xa5)) || (resourcesBlock.ResType == 0xa6))
                        {
                            if (xmlSerializer != null)
                            {
                                PropLimitByLevelInfo levelLimitInfo = xmlSerializer.GetPropLimitByLevelInfoByLevel(resourcesBlock.ResLevel);
                                if (levelLimitInfo != null)
                                {
                                    propLimit = levelLimitInfo.PropLimit;
                                }
                            }
                        }
                    }
                }
            }
            bool flag = false;
            List<Civilization.GameLogic.ServerData.General> generalsByArmy = this.GetGeneralsByArmy(armyUID);
            if ((generalsByArmy != null) && (generalsByArmy.Count > 0))
            {
                for (int i = 0; i < generalsByArmy.Count; i++)
                {
                    // resProp names the general property compared with the cap. An unrecognised
                    // name logs an error and leaves flag unchanged, so the method still returns
                    // true in that case.
                    switch (resProp)
                    {
                        case "AtkResAdd":
                            if (generalsByArmy[i].AtkResAdd < propLimit)
                            {
                                flag = true;
                            }
                            break;

                        case "DefResAdd":
                            if (generalsByArmy[i].DefResAdd < propLimit)
                            {
                                flag = true;
                            }
                            break;

                        case "DevelopResAdd":
                            if (generalsByArmy[i].DevelopResAdd < propLimit)
                            {
                                flag = true;
                            }
                            break;

                        case "PolicyResAdd":
                            if (generalsByArmy[i].PolicyResAdd < propLimit)
                            {
                                flag = true;
                            }
                            break;

                        default:
                            LogHelper.LogError(new object[] { "mPropLimitType is error" });
                            break;
                    }
                }
                // flag records that some general is under the cap, so its negation is true only
                // when all of them are at or above it.
                return !flag;
            }
            LogHelper.LogError(new object[] { API.StringHelper.StringBuilder(new object[] { "ArmyInfoService.GetGeneralsByArmy doesnt ContainsKey( ", armyUID, " )" }) });
            return false;
        }

        /// <summary>
        /// Tries a fight path from each distinct return point of a staffed army to (tgrX, tgrY),
        /// storing Yes on the first complete path and No otherwise. Unlike GetCanAttackByPos, it
        /// neither adds the main city nor applies the distance shortcut.
        /// </summary>
        private void PathFind()
        {
            List<IntVector2> list = new List<IntVector2>();
            IntVector2 target = new IntVector2(this.tgrX, this.tgrY);
            foreach (KeyValuePair<int, Civilization.GameLogic.ServerData.ArmyInfo> pair in this.mArmyDataView.Data)
            {
                if (!string.IsNullOrEmpty(pair.Value.generalUID))
                {
                    IntVector2 item = new IntVector2(pair.Value.nReturnX, pair.Value.nReturnY);
                    if (!list.Contains(item))
                    {
                        list.Add(item);
                    }
                }
            }
            for (int i = 0; i < list.Count; i++)
            {
                List<IntVector2> path = WorldMapManager.Instance.FindPath(list[i], target, MarchType.PURPOSE_TYPE_FIGHT);
                if (WorldMapManager.Instance.PathComplete(path, target))
                {
                    this.canAttack = ArmyInfoService.eCanAttack.Yes;
                    return;
                }
                // Blocks the calling thread for 50 ms after each failed search, so N failing
                // starts take at least N×50 ms before No is stored.
                Thread.Sleep(50);
            }
            this.canAttack = ArmyInfoService.eCanAttack.No;
        }

        /// <summary>
        /// Forwards to SendRecruitTroopsToFull only when the AutoRecruitWhenLoadArmy setting is on;
        /// otherwise it does nothing.
        /// </summary>
        public void SendAutoRecruitTroopsToFull(string cityUID, string strArmyId, List<string> strGeneralList)
        {
            if (API.Setting.AutoRecruitWhenLoadArmy)
            {
                this.SendRecruitTroopsToFull(cityUID, strArmyId, strGeneralList);
            }
        }

        /// <summary>
        /// Asks the server to fill each listed general of strArmyId to nMaxSoldiers. It sends
        /// nothing if a needed service or serializer is missing, if crop, wood, metal or stone
        /// falls short of the summed cost, or if the city's reserve of any soldier type is below
        /// what the generals need. Unknown general UIDs are dropped before costing.
        /// </summary>
        public void SendRecruitTroopsToFull(string cityUID, string strArmyId, List<string> strGeneralList)
        {
            GeneralInfoService service = API.DataService.Get<GeneralInfoService>();
            ResourceInfoService resourceService = API.DataService.Get<ResourceInfoService>();
            CityInfoService cityService = API.DataService.Get<CityInfoService>();
            CorpsCostSerializer serializer = API.Serial.GetSerializer<CorpsCostSerializer>();
            if (((null == serializer) || (resourceService == null)) || (cityService == null))
            {
                return;
            }
            if ((strGeneralList == null) || (service == null))
            {
                return;
            }
            long mcrop = 0L;
            long mwood = 0L;
            long mmetal = 0L;
            long mstone = 0L;
            long mContribute = 0L;
            long footmanRedif = 0L;
            long cavalryRedif = 0L;
            long archerRedif = 0L;
            List<Civilization.GameLogic.ServerData.General> list = new List<Civilization.GameLogic.ServerData.General>();
            for (int i = 0; i < strGeneralList.Count; i++)
            {
                Civilization.GameLogic.ServerData.General generalByUID = service.GetGeneralByUID(strGeneralList[i]);
                if (generalByUID != null)
                {
                    list.Add(generalByUID);
                }
            }
            // Message layout: int 4, the army ID, int 0, then one general UID and target soldier
            // count per resolved general.
            VarStore store = VarStore.CreateVarStore();
            store.AddInt(4);
            store.AddString(strArmyId);
            int val = 0;
            store.AddInt(val);
            for (int j = 0; j < list.Count; j++)
            {
                Civilization.GameLogic.ServerData.General general = list[j];
                if (general != null)
                {
                    // GetCost takes archer before cavalry, so the arguments are passed in that
                    // order; the totals accumulate across all generals.
                    this.GetCost(general, ref mcrop, ref mwood, ref mmetal, ref mstone, ref mContribute, ref footmanRedif, ref archerRedif, ref cavalryRedif);
                    store.AddString(general.strUID);
                    store.AddInt(general.nMaxSoldiers);
                }
            }
            if (((resourceService.Wood < mwood) || (resourceService.Crop < mcrop)) || ((resourceService.Metal < mmetal) || (resourceService.Stone < mstone)))
            {
                return;
            }
            // The reserve check runs only when the city is found in mCityVODic; an unknown city
            // skips it, and the message is still sent if resources suffice.
            if ((cityService.mCityVODic != null) && cityService.mCityVODic.ContainsKey(cityUID))
            {
                VirtualCityObject cityObject = cityService.mCityVODic[cityUID];
                if ((cityObject != null) && ((cityObject.RedifInfantry < footmanRedif) || (cityObject.RedifCavalry < cavalryRedif) || (cityObject.RedifArcher < archerRedif)))
                {
                    return;
                }
            }
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_MGT, store);
        }

        /// <summary>
        /// Returns true when the army can no longer gain experience from the tile's small-treasure
        /// resource. That is the case when no general can take more experience before its breach
        /// level, or when every general is already at or above the table's MaxLevel for that
        /// resource type and level. Returns false when a lookup fails or the table has no entry.
        /// </summary>
        public bool EXPLimit(string armyUID, IntVector2 tilePos)
        {
            ResourcesBlockSerializer serializer = API.Serial.GetSerializer<ResourcesBlockSerializer>();
            WorldTrendDataService service = API.DataService.Get<WorldTrendDataService>();
            DynamicResHeroSerializer serializer2 = API.Serial.GetSerializer<DynamicResHeroSerializer>();
            DResMaxLevelSer xmlSerializer = API.Serial.GetXmlSerializer<DResMaxLevelSer>(string.Empty);
            if (((serializer == null) || (xmlSerializer == null)) || ((service == null) || (serializer2 == null)))
            {
                return false;
            }
            if ((WorldMapManager.Instance == null) || (WorldMapManager.Instance.TileMap == null))
            {
                return false;
            }
            int tileX = 0;
            int tileY = 0;
            WorldMapManager.Instance.TileMap.GetTileCoordByData(tilePos.x, tilePos.y, ref tileX, ref tileY);
            // The tile info is looked up with tilePos directly, not with the converted tile
            // coordinates.
            TileInfo info = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort) tilePos.x, (ushort) tilePos.y);
            if (info == null)
            {
                return false;
            }
            List<Civilization.GameLogic.ServerData.General> generalsByArmy = this.GetGeneralsByArmy(armyUID);
            DResMaxLevelInfo maxLevelInfo = xmlSerializer.GetByResTypeAndResLv(info.SmallTreasureResID, info.SmallTreasureLevel);
            if (maxLevelInfo != null)
            {
                if ((generalsByArmy != null) && (generalsByArmy.Count > 0))
                {
                    bool canGainExp = false;
                    for (int j = 0; j < generalsByArmy.Count; j++)
                    {
                        // A general below its BreachLevel can still gain, and one at it can gain
                        // only while more than 5 points short of lMaxExp. With lMaxExp 1000, an
                        // lExp of 996 counts as capped while 994 does not. Generals above
                        // BreachLevel count as capped.
                        if (generalsByArmy[j].nLevel <= generalsByArmy[j].BreachLevel)
                        {
                            if (generalsByArmy[j].nLevel == generalsByArmy[j].BreachLevel)
                            {
                                if (generalsByArmy[j].lExp < (generalsByArmy[j].lMaxExp - 5L))
                                {
                                    canGainExp = true;
                                    break;
                                }
                            }
                            else
                            {
                                canGainExp = true;
                                break;
                            }
                        }
                    }
                    if (!canGainExp)
                    {
                        return true;
                    }
                }
                // Reached only when some general can still gain. Any general below MaxLevel then
                // gives false, and an army with no generals gives true.
                if ((generalsByArmy != null) && (generalsByArmy.Count > 0))
                {
                    for (int k = 0; k < generalsByArmy.Count; k++)
                    {
                        if (generalsByArmy[k].nLevel < maxLevelInfo.MaxLevel)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the record and the view. The record's callback is attached here once, while the
        /// view's callback is left to Start and Stop.
        /// </summary>
        public override bool Create()
        {
            if (!base.Create())
            {
                return false;
            }
            this.mAutoArmyRecord = new Civilization.GameLogic.ServerData.AutoArmyRecord();
            this.mAutoArmyRecord.RegistCallback(new Civilization.Core.Net.DelegateFunction<AutoArmyData>(this.OnAutoArmyRecordChange));
            this.mArmyDataView = new Civilization.GameLogic.ServerData.ArmyInfoDataView();
            return true;
        }

        /// <summary>
        /// Releases the record before unregistering its callback, then releases the view.
        /// mArmyDataView is used without a null check, so Destroy must follow a successful Create,
        /// and any later call that reads the view needs a new Create.
        /// </summary>
        public override bool Destroy()
        {
            if (!base.Destroy())
            {
                return false;
            }
            if (this.mAutoArmyRecord != null)
            {
                this.mAutoArmyRecord.Destory();
                this.mAutoArmyRecord.UnRegistCallback(new Civilization.Core.Net.DelegateFunction<AutoArmyData>(this.OnAutoArmyRecordChange));
                this.mAutoArmyRecord = null;
            }
            this.mArmyDataView.Destory();
            this.mArmyDataView = null;
            return true;
        }

        /// <summary>
        /// Adds to the running totals rather than resetting them. Crop, wood, metal and stone are
        /// the per-soldier cost for the general's soldier level type times nMaxSoldiers, so a crop
        /// cost of 2 with 500 soldiers adds 1000. Contribution is the RecruitCoefficient config
        /// value times the soldier count, rounded up.
        /// </summary>
        public void GetCost(Civilization.GameLogic.ServerData.General general, ref long mcrop, ref long mwood, ref long mmetal, ref long mstone, ref long mContribute, ref long footmanRedif, ref long archerRedif, ref long cavalryRedif)
        {
            CorpsCostSerializer serializer = API.Serial.GetSerializer<CorpsCostSerializer>();
            if ((general != null) && (null != serializer))
            {
                int nMaxSoldiers = general.nMaxSoldiers;
                if (nMaxSoldiers > 0)
                {
                    CorpsCostInfo corpsCostInfo = serializer.GetCorpsCostInfo(general.nSoldierLvType);
                    if (corpsCostInfo != null)
                    {
                        mcrop += corpsCostInfo.CostRes.Crop * nMaxSoldiers;
                        mwood += corpsCostInfo.CostRes.Wood * nMaxSoldiers;
                        mmetal += corpsCostInfo.CostRes.Metal * nMaxSoldiers;
                        mstone += corpsCostInfo.CostRes.Stone * nMaxSoldiers;
                    }
                    mContribute += (long) Mathf.Ceil(API.StringHelper.FloatParse(API.Text.GetGameConfigString("RecruitCoefficient"), 0f) * nMaxSoldiers);
                }
                // Reserve demand by soldier type is added even when nMaxSoldiers is not positive.
                // nSoldier 0 maps to footman, 1 to cavalry and 2 to archer, and any other value
                // adds nothing.
                switch ((general.nSoldier + 1))
                {
                    case 1:
                        footmanRedif += general.nMaxSoldiers;
                        break;

                    case 2:
                        cavalryRedif += general.nMaxSoldiers;
                        break;

                    case 3:
                        archerRedif += general.nMaxSoldiers;
                        break;
                }
            }
        }

        /// <summary>
        /// Stop then Start clears the cached data and queries it again; the results of Stop and
        /// Start are ignored, so Reset returns true once the base Reset succeeds.
        /// </summary>
        public override bool Reset()
        {
            if (!base.Reset())
            {
                return false;
            }
            this.Stop();
            this.Start(null);
            return true;
        }

        /// <summary>
        /// Re-queries the auto-army record and the army view; the view callback is attached before
        /// QueryData, and Stop detaches it.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (!base.Start(varStore))
            {
                return false;
            }
            if (this.mAutoArmyRecord != null)
            {
                this.mAutoArmyRecord.QueryData();
            }
            this.mArmyDataView.RegistCallback(new ViewFunction<Civilization.GameLogic.ServerData.ArmyInfo>(this.OnArmyDataViewChange));
            this.mArmyDataView.QueryData();
            return true;
        }

        /// <summary>
        /// Clears the cached data of both sources but keeps the objects, so a later Start can
        /// refill them; only Destroy releases them.
        /// </summary>
        public override bool Stop()
        {
            if (!base.Stop())
            {
                return false;
            }
            if (this.mAutoArmyRecord != null)
            {
                this.mAutoArmyRecord.Clear();
            }
            this.mArmyDataView.UnRegistCallback(new ViewFunction<Civilization.GameLogic.ServerData.ArmyInfo>(this.OnArmyDataViewChange));
            this.mArmyDataView.Clear();
            return true;
        }

        /// <summary>
        /// Never null: returns a new empty dictionary when the view is gone, so callers can
        /// enumerate without a check, but anything added to that dictionary is not kept.
        /// </summary>
        public Civilization.Lanuch.Utils.DictionaryEx<int, Civilization.GameLogic.ServerData.ArmyInfo> ArmyList
        {
            get
            {
                if (this.mArmyDataView != null)
                {
                    return this.mArmyDataView.Data;
                }
                return new DictionaryEx<int, Civilization.GameLogic.ServerData.ArmyInfo>();
            }
        }

        /// <summary>
        /// Outcome of PathFind; Init means no result has been stored yet.
        /// </summary>
        public enum eCanAttack
        {
            Init,
            Yes,
            No
        }
    }
}
