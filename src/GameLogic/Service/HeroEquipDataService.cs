/*
 * Keeps one equipment record per general position and sends the equip, unequip and compose
 * requests. Records are created on demand by QueryHeroEquipRecordData, which
 * QueryAllHeroEquipRecordData calls for every general and OnGeneralInfoChange calls for a changed
 * one. Each record registers its own callbacks and fills its Data list. HeroEquipCount and
 * GetGeneralListByEquip read across all records. The general-change listener lives from Create to
 * Destroy, while Stop unregisters and destroys every record and drops the dictionary, so data must
 * be queried again after Start.
 */
using UnityEngine;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch;
using Civilization.Core.Net;
using Civilization.Core.Event;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.UI;
using Civilization.Core.Helpers;



namespace Civilization.GameLogic.Service
{
    public class HeroEquipDataService : BaseService
    {

        #region 协议命令编号
        /// <summary>
        /// 英雄装备客户端请求命令字
        /// </summary>
        public enum HeroEquipC2S
        {
            /// <summary>
            /// 英雄装备
            /// </summary>
            CS_SUB_MSG_EQUIPMENT_ADD = 0,
            /// <summary>
            /// 英雄卸下装备
            /// </summary>
            CS_SUB_MSG_EQUIPMENT_REMOVE,
            /// <summary>
            /// 英雄替换装备
            /// </summary>
            CS_SUB_MSG_EQUIPMENT_REPLACE
        }

        /// <summary>
        /// 英雄装备s2c命令字
        /// </summary>
        public enum HeroEquipS2C
        {
            /// <summary>
            /// 英雄合成装备
            /// </summary>
            CS_SUB_MSG_EQUIPMENT_MERGE = 0,

        }

        /// <summary>
        /// 英雄装备合成c2s模块
        /// </summary>
        public enum HeroEquipComoundC2S
        {
            /// <summary>
            /// 英雄合成装备
            /// </summary>
            CS_SUB_MSG_EQUIPMENT_COMPOSE = 0,
            /// <summary>
            /// 请求合成并穿戴
            /// </summary>
            CS_SUB_MSG_EQUIPMENT_COMPOSE_WEAR,

        }

        #endregion

        /// <summary>
        /// 英雄装备数据记录集合
        /// </summary>
        private Dictionary<int, HeroEquipRecord> _HeroEquipRecordDic;

        public HeroEquipDataService()
            : base()
        {

        }

        /// <summary>
        /// Creates the dictionary on first access. It is rebuilt empty here after
        /// ClearEquipRecordDic sets the field to null.
        /// </summary>
        public Dictionary<int, HeroEquipRecord> HeroEquipRecordDic
        {
            get
            {
                if (_HeroEquipRecordDic == null)
                {
                    _HeroEquipRecordDic = new Dictionary<int, HeroEquipRecord>();
                }
                return _HeroEquipRecordDic;
            }
        }

        /// <summary>
        /// 全部装备数量
        /// </summary>
        public Dictionary<string, int> HeroEquipCount
        {
            get
            {
                if (HeroEquipRecordDic == null)
                    return null;
                List<HeroEquipRecordInfo> infos = null;
                HeroEquipRecordInfo tmpR = null;
                // Counts how many times each EquipID appears across all positions' Data lists. Two
                // generals wearing the same equip id give a count of 2 for that id; null entries
                // are skipped.
                Dictionary<string, int> counts = new Dictionary<string, int>();
                foreach (KeyValuePair<int, HeroEquipRecord> item in HeroEquipRecordDic)
                {
                    infos = item.Value.Data;
                    if (infos != null)
                    {
                        for (int i = 0; i < infos.Count; i++)
                        {
                            tmpR = infos[i];
                            if (tmpR != null)
                            {
                                if (counts.ContainsKey(tmpR.EquipID))
                                {
                                    counts[tmpR.EquipID]++;

                                }
                                else
                                {
                                    counts.Add(tmpR.EquipID, 1);
                                }
                            }
                        }
                    }
                }
                
                return counts;
            }
        }

        public override bool Create()
        {
            if (base.Create() == false)
                return false;

            // Registered in Create and removed only in Destroy, so general changes keep creating
            // records even between Stop and Start.
            API.Event.Add(EventDefine.GeneralInfoDataView_Change,OnGeneralInfoChange);

            return true;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore) == false)
                return false;

           
 
            // Start adds nothing; records appear only when a query method or the general-change
            // event runs.
            return true;
        }

        /// <summary>
        /// 请求武将装备数据 一次
        /// </summary>
        public void QueryAllHeroEquipRecordData()
        {
            // Calls the per-position query for every non-null general, so positions that already
            // have a record are asked for their data again.
            GeneralInfoService generalSvr = API.DataService.Get<GeneralInfoService>();
            if (generalSvr != null)
            {
                List<General> list = generalSvr.GetGeneralAll();
                if (list != null)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i] != null)
                        {
                            //请求数据
                            QueryHeroEquipRecordData(list[i].objIndex);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 请求某武将装备数据 增量
        /// </summary>
        /// <param name="objIndex">武将站位 1-12</param>
        public void QueryHeroEquipRecordData(int objIndex)
        {
            // Three cases are handled. A missing position gets a new record that is added,
            // registered and queried. An existing record is only queried again. A null stored
            // under the key is replaced by a new record.
            if (HeroEquipRecordDic.ContainsKey(objIndex) == false)
            {
                HeroEquipRecord record = new HeroEquipRecord(objIndex);
                HeroEquipRecordDic.Add(objIndex, record);
                // RegistCallBack runs only when a record is created, so repeated queries for the
                // same position never register a record twice.
                record.RegistCallBack();
                record.QueryData();
            }
            else
            {
                HeroEquipRecord record = HeroEquipRecordDic[objIndex];
                if (record != null)
                {
                    record.QueryData();
                }
                else
                {
                    //创建装备数据
                    record = new HeroEquipRecord(objIndex);
                    // The indexer is used instead of Add because the key already exists with a
                    // null value.
                    HeroEquipRecordDic[objIndex] = record;
                    record.RegistCallBack();
                    record.QueryData();
                }
            }
        }

        /// <summary>
        /// 获取英雄装备记录
        /// </summary>
        /// <param name="objIndex">武将站位</param>
        public HeroEquipRecord GetEquipRecord(int objIndex)
        {
            // Returns null for a position that has never been queried or that was cleared by Stop.
            if (HeroEquipRecordDic != null && HeroEquipRecordDic.ContainsKey(objIndex))
            {
                return HeroEquipRecordDic[objIndex];
            }
            return null;
        }

        /// <summary>
        /// 根据装备ID 获取已装备该装备的武将
        /// </summary>
        public List<General> GetGeneralListByEquip(string equipID)
        {
            GeneralInfoService generalSvr = API.DataService.Get<GeneralInfoService>();
            if (HeroEquipRecordDic != null && generalSvr != null)
            {
                   List<HeroEquipRecordInfo> heroEquipInfo = null;
                   List<General> generalList = new List<General>();
                   General tmpG = null;
                   // Walks every record and matches the id by exact string comparison; the result
                   // is ordered by dictionary enumeration, not by position.
                   foreach (KeyValuePair<int, HeroEquipRecord> item in HeroEquipRecordDic)
                    {
                        if (item.Value != null && item.Value.Data != null)
                        {
                            heroEquipInfo = item.Value.Data;
                            for (int i = 0; i < heroEquipInfo.Count; i++)
                            {
                                if (heroEquipInfo[i].EquipID == equipID)
                                {
                                    tmpG = generalSvr.GetGeneralByPos(item.Key);
                                    if (tmpG != null)
                                    {
                                        generalList.Add(tmpG);
                                    }
                                    // The loop stops at the first matching slot, so a general is
                                    // listed at most once even if several slots hold the same
                                    // equip id.
                                    break;
                                }
                            }
                        }
                    }

                    // An empty list means no general has that equip id; null is returned only when
                    // GeneralInfoService is unavailable.
                    return generalList;
            }

            return null;
        }


        public override bool Stop()
        {
            if (base.Stop() == false)
                return false;

            // Unregisters and destroys every record, so equipment data from before the stop is not
            // kept.
            ClearEquipRecordDic();

            return true;

        }

        public override bool Destroy()
        {

            if (base.Destroy() == false)
                return false;

            // Paired with the registration in Create.
            API.Event.Remove(EventDefine.GeneralInfoDataView_Change, OnGeneralInfoChange);

            return true;
        }

        private void OnGeneralInfoChange(ObjectEvent oEvent)
        {
            VarStore data = oEvent.data;
            if (data != null)
            {
                // Index 0 of the event data holds the view mode and index 1 the General; a missing
                // or non-General object skips the query.
                ViewMode mode = (ViewMode)data.GetInt(0);
                General general = data.GetObject(1) as General;

                if (general != null)
                {
                    //请求新增英雄装备数据
                    QueryHeroEquipRecordData(general.objIndex);
                }
            }
        }


        public override bool Reset()
        {
            if (base.Reset() == false)
                return false;

            // Stop clears all records and Start adds nothing, so after a reset the dictionary
            // stays empty until the next query.
            Stop();
            Start(null);

            return true;
        }

        private void ClearEquipRecordDic()
        {
            if (HeroEquipRecordDic != null)
            {
                foreach (KeyValuePair<int, HeroEquipRecord> item in HeroEquipRecordDic)
                { 
                    if(item.Value != null)
                    {
                        // Each record is unregistered first, then cleared and destroyed; null
                        // entries are skipped.
                        item.Value.UnregistCallBack();
                        item.Value.Clear();
                        item.Value.Destory();
                    }
                }
                HeroEquipRecordDic.Clear();
                // Setting the field to null lets the property create a fresh dictionary on its
                // next access.
                _HeroEquipRecordDic = null;
            }
        }



        /// <summary>
        /// 装备武将接口
        /// </summary>
        public void SendEquipAddMsg(string heroUID, string itemID)
        {
            VarStore var = VarStore.CreateVarStore();
            // The first int is the sub-command from HeroEquipC2S, followed by the hero UID and the
            // item id; remove uses the same layout with the remove sub-command.
            var.AddInt((int)HeroEquipC2S.CS_SUB_MSG_EQUIPMENT_ADD);
            var.AddString(heroUID);
            var.AddString(itemID);

            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_HERO_EQUIPMENT, var);
        }

        /// <summary>
        /// 卸载武将装备接口
        /// </summary>
        public void SendEquipRemoveMsg(string heroUID, string itemID)
        {
            VarStore var = VarStore.CreateVarStore();
            var.AddInt((int)HeroEquipC2S.CS_SUB_MSG_EQUIPMENT_REMOVE);
            var.AddString(heroUID);
            var.AddString(itemID);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_HERO_EQUIPMENT, var);
        }

        /// <summary>
        /// 合成装备接口
        /// </summary>
        public void SendEquipCompoundMsg(int comID, string targetEquipID)
        {
            VarStore var = VarStore.CreateVarStore();
            // Compose sends the sub-command, the composition id and the target equip id on the
            // merge message.
            var.AddInt((int)HeroEquipComoundC2S.CS_SUB_MSG_EQUIPMENT_COMPOSE);
            var.AddInt(comID);
            var.AddString(targetEquipID);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_EQUIPMENT_MERGE, var);
        }

        /// <summary>
        /// 合成并穿装备
        /// </summary>
        /// <param name="targetEquipID">合成的目标装备id</param>
        /// <param name="targetHeroUID">将装备穿到的武将uid</param>
        /// <param name="srcEquipID">摘下的原装备id</param>
        public void SendEquipCompoundMsg(int comID,string targetEquipID, string targetHeroUID,string srcEquipID)
        {
            VarStore var = VarStore.CreateVarStore();
            // The compose-and-wear variant appends the hero UID and the equip id being taken off,
            // in that order, after the same first three values.
            var.AddInt((int)HeroEquipComoundC2S.CS_SUB_MSG_EQUIPMENT_COMPOSE_WEAR);
            var.AddInt(comID);
            var.AddString(targetEquipID);
            var.AddString(targetHeroUID);
            var.AddString(srcEquipID);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_EQUIPMENT_MERGE, var);
        }
    }
}
