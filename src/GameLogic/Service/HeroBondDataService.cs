/*
 * Manages bond records per general and works out whether a general's bonds can be activated or
 * upgraded. Records are created lazily per objIndex, either on request or when a
 * GeneralInfoDataView_Change event carries a General at slot 1, and Stop destroys them all.
 * GetBondActiveState combines the stored bond level with level configuration from HeroManager. For
 * each level it checks that every required general is owned at a high enough stage.
 * CanActiveOrUpgradeBond applies that check to each bond listed for a general.
 * SendActiveOrUpgradeBond sends the client bond message with a UID, bond ID and level.
 */
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;
using System.Collections.Generic;
using Civilization.GameLogic.Delegate;
using Civilization.Core.Helpers;
using Civilization.Core.Var;


namespace Civilization.GameLogic.Service
{
    public class HeroBondDataService : BaseService
    {
        /// <summary>
        /// 武将羁绊C2S
        /// </summary>
        public enum HeroBondC2S
        {
            CS_SUB_BOND_ACTIVATION = 0,       
        }

        public enum HeroBondComoundC2S
        {
            SC_SUB_BOND_ACTIVATION = 0,
        }

        /// <summary>
        /// 武将羁绊S2C
        /// </summary>
        public enum HeroBondS2C
        {
            SC_SUB_BOND_ACTIVATION = 0,         
        }

        /// <summary>
        /// Keyed by objIndex. HeroBondRecordDic creates it on first access, including after
        /// ClearEquipRecordDic has set it to null.
        /// </summary>
        private Dictionary<int, HeroBondRecord> _HeroBondRecordDic;
        
        public Dictionary<int, HeroBondRecord> HeroBondRecordDic
        {
            get
            {
                if (_HeroBondRecordDic == null)
                {
                    _HeroBondRecordDic = new Dictionary<int, HeroBondRecord>();
                }
                return _HeroBondRecordDic;
            }
        }
      
        public override bool Create()
        {
            if (base.Create())
            {
                // This listener lives from Create to Destroy, independent of Start and Stop. A
                // change that arrives after Stop therefore recreates records.
                API.Event.Add(EventDefine.GeneralInfoDataView_Change, OnGeneralInfoChange);
                return true;
            }

            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 请求所有武将知己信息
        /// </summary>
        public void QueryAllHeroBondRecordData()
        {
            // Null entries are skipped. Every other general's bond record is created or re-queried
            // through QueryHeroBondRecordData.
            GeneralInfoService geneS = API.DataService.Get<GeneralInfoService>();
            if (geneS != null)
            {
                List<General> genes = geneS.GetGeneralAll();
                if (genes != null)
                {
                    for (int i = 0; i < genes.Count; i++)
                    {
                        if (genes[i] != null)
                        {
                            QueryHeroBondRecordData(genes[i].objIndex);
                        }
                    }
                }
            }

        }
        /// <summary>
        /// 请求武将的信息
        /// </summary>
        public void QueryHeroBondRecordData(int objIndex)
        {
            // Three cases. With no entry, a record is created, stored, given its callback and
            // queried. With a stored record, it is only re-queried, so its callback is registered
            // once. With a stored null, the slot is refilled as in the first case.
            if (!HeroBondRecordDic.ContainsKey(objIndex))
            {
                HeroBondRecord eRecord = new HeroBondRecord(objIndex);
                HeroBondRecordDic.Add(objIndex, eRecord);
                eRecord.RegistCallBack();
                eRecord.QueryData();
            }
            else
            {
                HeroBondRecord tmp = HeroBondRecordDic[objIndex];
                if (tmp != null)
                {
                    tmp.QueryData();
                }
                else
                {
                    tmp = new HeroBondRecord(objIndex);
                    HeroBondRecordDic[objIndex] = tmp;
                    tmp.RegistCallBack();
                    tmp.QueryData();
                }
            }
        }

        /// <summary>
        /// 获取武将的羁绊记录
        /// </summary>
        /// <param name="strGenID"></param>
        public HeroBondRecord GetBondRecord(string strGenID)
        {
            // Resolves the ID to a general and then to its objIndex. Returns null when the service
            // is missing, the ID is unknown, or the general's record was never queried.
            GeneralInfoService geneS = API.DataService.Get<GeneralInfoService>();
            if (geneS != null)
            {
                General gen = geneS.GetGeneralByID(strGenID);
                if (gen != null)
                {
                    return GetBondRecord(gen.objIndex);
                }
            }
            return null;
        }

        /// <summary>
        /// 获取武将的羁绊记录
        /// </summary>
        /// <param name="objIndex"></param>
        public HeroBondRecord GetBondRecord(int objIndex)
        {
            // The null check always passes, because the getter creates the dictionary.
            if (HeroBondRecordDic != null && HeroBondRecordDic.ContainsKey(objIndex))
            {
                return HeroBondRecordDic[objIndex];
            }
            return null;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // Every bond record is released, and the map is recreated on its next access.
                ClearEquipRecordDic();
                return true;
            }

            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                API.Event.Remove(EventDefine.GeneralInfoDataView_Change, OnGeneralInfoChange);
                return true;
            }

            return false;
        }

        /// <summary>
        /// OnGeneralInfoChange
        /// </summary>
        /// <param name="oEvent"></param>
        private void OnGeneralInfoChange(ObjectEvent oEvent)
        {
            // Only a General object at slot 1 of the event data triggers a query. Other payloads
            // are ignored.
            VarStore var = oEvent.data;
            if (var != null)
            {
                General general = var.GetObject(1) as General;
                if (general != null)
                {
                    QueryHeroBondRecordData(general.objIndex);
                }
            }
        }


        public override bool Reset()
        {
            if (base.Reset())
            {
                Stop();
                Start();
                return true;
            }

            return false;
        }

        private void ClearEquipRecordDic()
        {
            if (HeroBondRecordDic != null)
            {
                // Each record has its callback removed, then is cleared and destroyed, before the
                // map is emptied and its field nulled.
                foreach (KeyValuePair<int, HeroBondRecord> item in  HeroBondRecordDic)
                {
                    if(item.Value != null)
                    {
                        item.Value.UnregistCallBack();
                        item.Value.Clear();
                        item.Value.Destory();
                    }
                }

                HeroBondRecordDic.Clear();
                _HeroBondRecordDic = null;
            }
        }

        public void SendActiveOrUpgradeBond(General gen, int bondID, int bondLv)
        {
            // Nothing is sent if the serializer, GeneralInfoService or gen is missing, if the bond
            // has no configuration, or if it has no level-1 entry.
            GeneralInfoService genInfoService = API.DataService.Get<GeneralInfoService>();
            DHeroBondLevelSer heroBondSer = API.Serial.GetXmlSerializer<DHeroBondLevelSer>(string.Empty);
            if (heroBondSer == null
                || genInfoService == null
                || gen == null) return;

            Dictionary<int, DHeroBondLevelInfo> heroBondInfoDic = heroBondSer.GetByBondID(bondID);
            if (heroBondInfoDic == null) 
                return;

            // strUID becomes gen.strUID on the first pass of the loop. It therefore stays empty
            // only when the level-1 entry lists no generals.
            string strUID = string.Empty;
            if (!heroBondInfoDic.ContainsKey(1)) return;
            DHeroBondLevelInfo heroBondLevelInfo = heroBondInfoDic[1];
            if (heroBondLevelInfo == null) return;

            for (int i = 0; i < heroBondLevelInfo.HeroInfo.Count; i++)
            {
                // 获取该羁绊下的武将
                General otherGen = genInfoService.GetGeneralByID(heroBondLevelInfo.HeroInfo[i].ItemName);
                if (gen != null)
                {
                    strUID = gen.strUID;
                    break;
                }
            }

            // Payload order: the int 0, the UID string, the bond ID and the bond level.
            VarStore vs = VarStore.CreateVarStore();
            vs.AddInt(0);

            vs.AddString(strUID);

            vs.AddInt(bondID);
            vs.AddInt(bondLv);

            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_BOND, vs);
        }

        public enum BondActiveState
        {
            None = 0,                               // 初始化
            CantActive = 1,                        // 无法激活
            CanActive = 2,                          // 可以激活
            Actived = 3,                              // 已激活
            CanUpgrade = 4,                       // 可升级
            Limit = 5,                                     // 达到限制
        }

        /// <summary>
        /// Returns the bond's state for genID and sets two levels through the refs.
        /// currentBondLevel is the stored level once the bond is active, or the lowest configured
        /// level while inactive. nextBondLevel is the level whose requirements are checked. The two
        /// early CantActive returns set only nextBondLevel, to 0.
        /// </summary>
        public BondActiveState GetBondActiveState(string genID, int bondID, 
            ref int nextBondLevel, ref int currentBondLevel)
        {
            nextBondLevel = 0;

            int nCurrentBondLevel = 0;
            int nActivableLv = 0;

            GeneralInfoService geneService = API.DataService.Get<GeneralInfoService>();
            HeroBondDataService heroBondService = API.DataService.Get<HeroBondDataService>();

            if (geneService == null || heroBondService == null)
                return BondActiveState.CantActive;

            // The current general's color is compared with each required general's color in the
            // checks below.
            var curGeneral = geneService.GetCard(genID);
            if (curGeneral == null)
                return BondActiveState.CantActive;

            // 1. 判断当前武将是否可激活羁绊
            BondActiveState bondActiveState = BondActiveState.CantActive;

            //判断羁绊是否已经激活
            HeroBondRecord heroBondRd = heroBondService.GetBondRecord(genID);
            // nCurrentBondLevel stays 0 when there is no record or no entry for this bond ID,
            // which marks the bond as inactive.
            if (heroBondRd != null)
            {
                HeroBondRecordInfo bondInfo = heroBondRd.GetDataByBondID(bondID);
                if (bondInfo != null)
                {
                    // 已激活
                    nCurrentBondLevel = bondInfo.BondLv;                    
                }
                else
                {
                    // 未激活
                }
            }
            else
            {
                // 未激活
            }

            // Examples. A bond never activated whose lowest configured level for this general is 1
            // gives current 1 and next 1. A bond stored at level 2 gives current 2 and next 3. An
            // inactive bond with no minimum configuration gives current 0 and next 1.
            DHeroBondLevelInfo bondInfoData = HeroManager.Instance.GetHeroMinBondInfoByBondID(bondID, genID);
            if (bondInfoData != null && bondInfoData.Level > nCurrentBondLevel)
            {
                if (nCurrentBondLevel > 0)
                {
                    nActivableLv = currentBondLevel = nCurrentBondLevel;
                    nextBondLevel = currentBondLevel + 1;
                }
                else
                {
                    nActivableLv = bondInfoData.Level;
                    currentBondLevel = nActivableLv;
                    nextBondLevel = nActivableLv;
                }
            }
            else
            {
                nActivableLv = nCurrentBondLevel;
                currentBondLevel = nCurrentBondLevel;
                nextBondLevel = nCurrentBondLevel + 1;
            }

            if (nCurrentBondLevel > 0)
            {
                bondActiveState = BondActiveState.Actived;

                // 获取下一等级的激活信息
                DHeroBondLevelInfo nextHeroBondLevelInfo = HeroManager.Instance.GetHeroBondConfig(bondID, nextBondLevel);
                // The state is Limit when the next level has no configuration or lists no
                // generals. Otherwise it is CanUpgrade only if every listed general passes the
                // check below.
                if(nextHeroBondLevelInfo != null
                    && nextHeroBondLevelInfo.HeroInfo != null
                    && nextHeroBondLevelInfo.HeroInfo.Count > 0)
                {
                    bool bEqu = true;
                    General cardTemp = null;
                    for (int j = 0; j < nextHeroBondLevelInfo.HeroInfo.Count; ++j)
                    {
                        // 1.1 该羁绊武将是否拥有
                        if (!geneService.HasGenOrOrEvoByID(nextHeroBondLevelInfo.HeroInfo[j].ItemName, ref cardTemp, true, true, false, false))
                        {
                            bEqu = false;
                            break;
                        }
                        else
                        {
                            // A required general fails if no card is found, or if it has
                            // curGeneral's color and a stage below ItemVaule. A card of a
                            // different color passes whatever its stage.
                            if (cardTemp == null
                                || (cardTemp.nColor == curGeneral.nColor && cardTemp.nStage < nextHeroBondLevelInfo.HeroInfo[j].ItemVaule))
                            {
                                bEqu = false;
                                break;
                            }
                        }
                    }

                    // 1.2 条件符合 可激活
                    if (bEqu)
                        bondActiveState = BondActiveState.CanUpgrade;
                }
                else
                {
                    // 这个人已经被全部升满了
                    bondActiveState = BondActiveState.Limit;
                }
            }
            else
            {
                // 1.3 获取当前武将可激活的羁绊列表
                DHeroBondLevelInfo nextHeroBondLevelInfo = HeroManager.Instance.GetHeroBondConfig(bondID, nextBondLevel);
                // Missing configuration leaves CantActive. A present but empty general list passes
                // the loop and gives CanActive.
                if (nextHeroBondLevelInfo != null && nextHeroBondLevelInfo.HeroInfo != null) 
                {
                    bool bEqu = true;
                    General cardTemp = null;
                    for (int j = 0; j < nextHeroBondLevelInfo.HeroInfo.Count; ++j) 
                    {
                        // 1.1 该羁绊武将是否拥有
                        if (!geneService.HasGenOrOrEvoByID(nextHeroBondLevelInfo.HeroInfo[j].ItemName, ref cardTemp, true, true, false, false)) 
                        {
                            bEqu = false;
                            break;
                        }
                        else 
                        {
                            if (cardTemp == null 
                                || (cardTemp.nColor == curGeneral.nColor && cardTemp.nStage < nextHeroBondLevelInfo.HeroInfo[j].ItemVaule)) 
                            {
                                bEqu = false;
                                break;
                            }
                        }
                    }

                    // 1.2 条件符合 可激活
                    if (bEqu)
                        bondActiveState = BondActiveState.CanActive;
                    else
                        bondActiveState = BondActiveState.CantActive;
                }
            }

            // Looks ahead from nextBondLevel + 1 up to 9 for the first configured level whose
            // generals are all owned at a stage of at least ItemVaule. No color rule applies here.
            // That level becomes nextBondLevel, and for CanActive also currentBondLevel. Example:
            // CanUpgrade with next 3, level 4 unmet and level 5 met gives next 5. If no level
            // qualifies, the levels stay as computed above.
            if(bondActiveState == BondActiveState.CanActive || bondActiveState == BondActiveState.CanUpgrade)
            {
                bool bActive = true;            
                General cardTemp = null;
                for (int i = nextBondLevel + 1; i < 10; ++i)
                {
                    DHeroBondLevelInfo nextHeroBondLevelInfo = HeroManager.Instance.GetHeroBondConfig(bondID, i);
                    if (nextHeroBondLevelInfo != null && nextHeroBondLevelInfo.HeroInfo != null 
                        && nextHeroBondLevelInfo.HeroInfo.Count > 0)
                    {
                        bActive = true;
                        for (int j = 0; j < nextHeroBondLevelInfo.HeroInfo.Count; ++j)
                        {
                            // 1.1 该羁绊武将是否拥有
                            if (!geneService.HasGenOrOrEvoByID(nextHeroBondLevelInfo.HeroInfo[j].ItemName, ref cardTemp, true, true, false, false))
                            {
                                bActive = false;
                                break;
                            }
                            else
                            {
                                if (cardTemp == null || cardTemp.nStage < nextHeroBondLevelInfo.HeroInfo[j].ItemVaule)
                                {
                                    bActive = false;
                                    break;
                                }
                            }
                        }

                        // 1.2 符合升级条件
                        if (bActive)
                        {
                            nextBondLevel = i;

                            if (bondActiveState == BondActiveState.CanActive)
                                currentBondLevel = i;
                            break;
                        }
                    }
                }
            }

            return bondActiveState;
        }

        /// <summary>
        /// 计算武将是否有可激活或可升级的羁绊
        /// </summary>
        public bool CanActiveOrUpgradeBond(General gen, ref List<int> canActiveOrUpgradeBondIDList)
        {
            // Returns false without touching the list when gen or the serializer is missing or the
            // general has no bonds. Otherwise the list is created or cleared, then filled.
            DHeroBondLevelSer heroBondSer = API.Serial.GetXmlSerializer<DHeroBondLevelSer>(string.Empty);
            if (gen == null || heroBondSer == null) return false;

            List<int> lstBondID = heroBondSer.GetBondIDByHeroID(gen.strID);
            if (lstBondID == null || lstBondID.Count <= 0) return false;

            if (canActiveOrUpgradeBondIDList == null)
                canActiveOrUpgradeBondIDList = new List<int>();
            else
                canActiveOrUpgradeBondIDList.Clear();

            int nextLevel = 0;
            int currentLevel = 0;

            for (int i = 0; i < lstBondID.Count; ++i) 
            {
                // The same two level variables are reused for every bond. Only the returned state
                // decides whether the bond ID is added.
                var ret = GetBondActiveState(gen.strID, lstBondID[i], ref nextLevel, ref currentLevel);
                if (ret == BondActiveState.CanActive
                    || ret == BondActiveState.CanUpgrade) 
                {
                    canActiveOrUpgradeBondIDList.Add(lstBondID[i]);
                }
            }

            // True when at least one bond is CanActive or CanUpgrade, in the order the serializer
            // listed them.
            return canActiveOrUpgradeBondIDList.Count > 0;
        }
    }
}
