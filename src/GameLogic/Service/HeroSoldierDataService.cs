/*
 * Keeps one soldier record per general position and answers questions about which generals hold a
 * given soldier type. Records are created or re-queried through QueryHeroSoldiersRecordData.
 * QueryAllHeroSoldiersRecordData can limit its requests to positions with missing or empty data. A
 * general-change event queries that general, and on an add event it also schedules a full pass one
 * second later. The lookup methods map each record's realType through the soldier evolution table
 * before comparing it. The listener spans Create to Destroy, while Stop unregisters and destroys
 * every record.
 */
using UnityEngine;
using Civilization.GameLogic.UI;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Delegate;
using Civilization.Core.Net;
using Civilization.Core;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.ServerData;
using Civilization.Core.Timer;
using Civilization.GameLogic.Net;
using Civilization.Core.Helpers;



namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// 英雄兵种数据服务器数据
    /// </summary>
    public class HeroSoldierDataService : BaseService
    {

        /// <summary>
        /// 英雄兵种数据集合
        /// </summary>
        private Dictionary<int, HeroSoldiersRecord> _HeroSoldiersRecordDic;

        public HeroSoldierDataService()
            : base()
        {

        }

        /// <summary>
        /// Creates the dictionary on first access and rebuilds it empty after ClearEquipRecordDic
        /// sets the field to null.
        /// </summary>
        public Dictionary<int, HeroSoldiersRecord> HeroSoldiersRecordDic
        {
            get
            {
                if (_HeroSoldiersRecordDic == null)
                {
                    _HeroSoldiersRecordDic = new Dictionary<int, HeroSoldiersRecord>();
                }
                return _HeroSoldiersRecordDic;
            }
        }

        public override bool Create()
        {
            if (base.Create() == false)
                return false;

            // Registered in Create and removed in Destroy, so the listener outlives Stop and
            // Start.
            API.Event.Add(EventDefine.GeneralInfoDataView_Change, OnGeneralInfoChange);

            return true;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore) == false)
                return false;



            return true;
        }

        /// <summary>
        /// 请求武将兵种数据 一次
        /// </summary>
        /// <param name="bfilterRequery">是否采用空值重拉策略</param>
        public void QueryAllHeroSoldiersRecordData(bool bfilterRequery = true)
        {
            // With bfilterRequery true, only positions with no record, null Data or an empty Data
            // list are requested. With false, every non-null general is requested again.
            GeneralInfoService generalSvr = API.DataService.Get<GeneralInfoService>();
            if (generalSvr != null)
            {
                General general = null;
                List<General> list = generalSvr.GetGeneralAll();
                if (list != null)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        general = list[i];
                        if (general != null)
                        {
                            if (bfilterRequery)
                            {
                                // The checks are short-circuit ORs, so the Data of a key is read
                                // only after the key is known to exist.
                                if (HeroSoldiersRecordDic == null || HeroSoldiersRecordDic.ContainsKey(general.objIndex) == false
                                || HeroSoldiersRecordDic[general.objIndex].Data == null
                                || HeroSoldiersRecordDic[general.objIndex].Data.Count == 0)
                                {
                                    QueryHeroSoldiersRecordData(general.objIndex);
                                }
                            }
                            else
                            {
                                QueryHeroSoldiersRecordData(general.objIndex);
                            }

                        }
                    }
                }
            }

        }
        /// <summary>
        /// 请求某武将兵种数据 增量
        /// </summary>
        /// <param name="objIndex">武将站位 1-12</param>
        public void QueryHeroSoldiersRecordData(int objIndex)
        {
            // A missing key gets a new record that is added, registered and queried. An existing
            // record is only queried again. A stored null is replaced, so RegistCallBack runs once
            // per record.
            if (HeroSoldiersRecordDic.ContainsKey(objIndex) == false)
            {
                HeroSoldiersRecord record = new HeroSoldiersRecord(objIndex);
                HeroSoldiersRecordDic.Add(objIndex, record);
                record.RegistCallBack();
                record.QueryData();
            }
            else
            {
                HeroSoldiersRecord record = HeroSoldiersRecordDic[objIndex];
                if (record != null)
                {
                    record.QueryData();
                }
                else
                {
                    //创建兵种数据
                    record = new HeroSoldiersRecord(objIndex);
                    HeroSoldiersRecordDic[objIndex] = record;
                    record.RegistCallBack();
                    record.QueryData();
                }
            }
        }

        /// <summary>
        /// 获取英雄兵种记录
        /// </summary>
        /// <param name="objIndex">武将站位</param>
        public HeroSoldiersRecord GetRecord(int objIndex)
        {
            // Returns null for a position never queried or cleared by Stop.
            if (HeroSoldiersRecordDic != null && HeroSoldiersRecordDic.ContainsKey(objIndex))
            {
                return HeroSoldiersRecordDic[objIndex];
            }
            return null;
        }

        /// <summary>
        /// Returns the levelType of every non-null entry at that position, in list order. An
        /// unknown position or a record with no data gives an empty list, never null.
        /// </summary>
        public List<int> GetSoldierTypeByHeropos(int heroPos)
        {
            List<int> soldierTypeList = new List<int>();
            if (HeroSoldiersRecordDic != null && HeroSoldiersRecordDic.ContainsKey(heroPos))
            {
                HeroSoldiersRecord soldierRecord = HeroSoldiersRecordDic[heroPos];
                if (soldierRecord != null && soldierRecord.Data != null)
                {
                    for (int i = 0; i < soldierRecord.Data.Count; i++)
                    {
                        if (soldierRecord.Data[i] == null)
                            continue;
                        soldierTypeList.Add(soldierRecord.Data[i].levelType);
                    }

                }
            }

            return soldierTypeList;
        }

        /// <summary>
        /// 根据武将身上兵种的真实类型获取武将列表（该方法证明了为什么不能修改heroSoldierRecordInfo中的兵种类型数据）
        /// </summary>
        /// <param name="soldierRealType"></param>
        public List<General> GetGeneralListBySoldierRealType(int soldierRealType)
        {
            // Returns an empty list when no general matches, and null only when GeneralInfoService
            // is unavailable.
            GeneralInfoService generalSvr = API.DataService.Get<GeneralInfoService>();
            if (HeroSoldiersRecordDic != null && generalSvr != null)
            {
                List<HeroSoldiersRecordInfo> heroSoldiersInfos = null;
                List<General> generalList = new List<General>();
                General tmpG = null;
                int tmpRealType = 0;
                DSoldierEvoInfo tmpDoubleSoInfo = null;

                foreach (KeyValuePair<int, HeroSoldiersRecord> item in HeroSoldiersRecordDic)
                {
                    if (item.Value != null && item.Value.Data != null)
                    {
                        heroSoldiersInfos = item.Value.Data;
                        for (int i = 0; i < heroSoldiersInfos.Count; i++)
                        {
                            tmpRealType = heroSoldiersInfos[i].realType;
                            if (DSerMgr.Ins != null && DSerMgr.Ins.DSoEvoSer != null)
                            {
                                // The key looked up is realType*100+7. If an evolution entry
                                // targets that key, its SoldierLvType/100 replaces the type:
                                // realType 3 looks up 307, and an entry with SoldierLvType 205
                                // makes the compared type 2. If no entry is found, realType is
                                // compared unchanged.
                                tmpDoubleSoInfo = DSerMgr.Ins.DSoEvoSer.GetByTargetSoldierLvType(tmpRealType * 100 + 7);
                                if (tmpDoubleSoInfo != null)
                                {
                                    tmpRealType = tmpDoubleSoInfo.SoldierLvType / 100;
                                }
                            }  
                            if (tmpRealType == soldierRealType)
                            {
                                tmpG = generalSvr.GetGeneralByPos(item.Key);
                                if (tmpG != null)
                                {
                                    generalList.Add(tmpG);
                                }
                                // The loop stops at the first matching entry, so each general is
                                // added at most once.
                                break;
                            }
                        }
                    }
                }

                return generalList;
            }

            return null;

        }

        /// <summary>
        /// 获取已学习兵种(天赋)类型的武将列表
        /// </summary>
        public List<General> GetGeneralListBySoldierLearnedType(int soldierLearnedRealType)
        {
            // Same matching as GetGeneralListBySoldierRealType, but a general is kept only when
            // the hero definition's ChangeType list does not contain the requested type.
            HeroSerializer heroSerializer = API.Serial.GetSerializer<HeroSerializer>();
            GeneralInfoService generalSvr = API.DataService.Get<GeneralInfoService>();
            if (heroSerializer != null && HeroSoldiersRecordDic != null && generalSvr != null)
            {
                List<HeroSoldiersRecordInfo> heroSoldiersInfos = null;
                List<General> generalList = new List<General>();
                General tmpG = null;
                HeroInfo tmpHeroInfo = null;
                bool isExsited = false;
                int tmpRealType = 0;
                DSoldierEvoInfo tmpDoubleSoInfo = null;

                foreach (KeyValuePair<int, HeroSoldiersRecord> item in HeroSoldiersRecordDic)
                {
                    if (item.Value != null && item.Value.Data != null)
                    {
                        heroSoldiersInfos = item.Value.Data;
                        for (int i = 0; i < heroSoldiersInfos.Count; i++)
                        {
                            tmpRealType = heroSoldiersInfos[i].realType;
                            if (DSerMgr.Ins != null && DSerMgr.Ins.DSoEvoSer != null)
                            {
                                tmpDoubleSoInfo = DSerMgr.Ins.DSoEvoSer.GetByTargetSoldierLvType(tmpRealType * 100 + 7);
                                if (tmpDoubleSoInfo != null)
                                {
                                    tmpRealType = tmpDoubleSoInfo.SoldierLvType / 100;
                                }
                            }
                            if (tmpRealType == soldierLearnedRealType)
                            {
                                tmpG = generalSvr.GetGeneralByPos(item.Key);
                                if (tmpG != null)
                                {
                                    tmpHeroInfo = heroSerializer.GetHeroInfoByHeroId(tmpG.strID);
                                    // A general with no hero definition or no ChangeType list is
                                    // skipped with continue. That moves on to the next soldier
                                    // entry of the same position rather than to the next position.
                                    if (tmpHeroInfo == null || tmpHeroInfo.ChangeType == null)
                                        continue;
                                    
                                    isExsited = false;
                                    for (int m = 0; m < tmpHeroInfo.ChangeType.Length; m++)
                                    {
                                        // Each ChangeType value is divided by 100 before
                                        // comparing: 305 gives 3, so a request for type 3 excludes
                                        // this general.
                                        int tmpSoType = tmpHeroInfo.ChangeType[m] / 100;
                                        if (tmpSoType == soldierLearnedRealType)
                                        {
                                            isExsited = true;
                                            break;
                                        }
                                    }

                                    if (!isExsited)
                                    {
                                        generalList.Add(tmpG);
                                    }
                                }
                                // After the first matching entry the position is finished, whether
                                // or not the general was added.
                                break;
                            }
                        }
                    }
                }

                return generalList;
            }

            return null;

        }


        public override bool Stop()
        {
            if (base.Stop() == false)
                return false;

            // Unregisters and destroys every soldier record; data has to be queried again after
            // the next Start.
            ClearEquipRecordDic();

            return true;

        }

        public override bool Destroy()
        {

            if (base.Destroy() == false)
                return false;

            API.Event.Remove(EventDefine.GeneralInfoDataView_Change, OnGeneralInfoChange);

            return true;
        }

        private void OnGeneralInfoChange(ObjectEvent oEvent)
        {
            VarStore data = oEvent.data;
            if (data != null)
            {
                // Index 0 holds the view mode and index 1 the General; the mode is checked even
                // when the General is missing.
                ViewMode mode = (ViewMode)data.GetInt(0);
                General general = data.GetObject(1) as General;

                if (general != null)
                {
                    //请求新增英雄兵种数据
                    QueryHeroSoldiersRecordData(general.objIndex);
                }

                //延时拉取一次
                if (mode == ViewMode.ADDVIEWOBJ)
                {
                    // Any pending timer with this name is destroyed before a new one is created,
                    // so at most one timer with this name exists after repeated add events.
                    if (Helper.Timer.IsHaveTimer("QueryAllHeroSoldiersRecordDataTimer"))
                        Helper.Timer.DestroyTimer("QueryAllHeroSoldiersRecordDataTimer");
                    // After one second the timer runs QueryAllHeroSoldiersRecordData with its
                    // default filter, so only positions still missing or empty are requested
                    // again.
                    Helper.Timer.CreateNormalTimer("QueryAllHeroSoldiersRecordDataTimer", 1f, (VarStore timerArgs) => { QueryAllHeroSoldiersRecordData(); }, null);
                }
            }


        }


        public override bool Reset()
        {
            if (base.Reset() == false)
                return false;

            // Stop clears all records and Start creates none, so the dictionary stays empty until
            // a query or a general-change event.
            Stop();
            Start(null);

            return true;
        }

        private void ClearEquipRecordDic()
        {
            if (HeroSoldiersRecordDic != null)
            {
                foreach (KeyValuePair<int, HeroSoldiersRecord> item in HeroSoldiersRecordDic)
                {
                    if (item.Value != null)
                    {
                        // Each record is unregistered, then cleared and destroyed; null entries
                        // are skipped.
                        item.Value.UnregistCallBack();
                        item.Value.Clear();
                        item.Value.Destory();
                    }
                }
                HeroSoldiersRecordDic.Clear();
                // Setting the field to null makes the property create a new empty dictionary on
                // its next access.
                _HeroSoldiersRecordDic = null;
            }
        }

    }
}
