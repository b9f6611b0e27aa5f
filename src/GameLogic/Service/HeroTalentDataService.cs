/*
 * Keeps, per hero object index, a talent-tree record and a free-talent-tree record, plus a count
 * of how often each free-talent book has been learnt. Start registers a server callback for
 * free-talent info and schedules QueryLearntAmount through API.NextFrame; the reply handler fills
 * the learnt-count dictionary. The Query methods create and register a record on first use and
 * re-query it afterwards. The Get methods read a record's Data list and regroup it by tree or
 * node, and the two prop methods turn learnt nodes or books into summed property values through
 * the prop-pack serializers. Stop unregisters the callback, clears learnt counts and tears down
 * only the talent-tree records, and Reset runs Stop and then Start.
 */
using System;
using System.Collections.Generic;

using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using Civilization.Core.Helpers;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Xml.Serializer;

using UnityEngine;

namespace Civilization.GameLogic.Service
{
    public class HeroTalentDataService : BaseService
    {
        /// <summary>
        /// Backing field, created lazily by HeroTalentTreeRecordDic. ClearTalentRecordDic sets it
        /// to null, so the next access builds a fresh empty dictionary and the property never
        /// returns null.
        /// </summary>
        private Dictionary<int, HeroTalentTreeRecord> _heroTalentTreeRecordDic;
        private Dictionary<int, HeroTalentTreeRecord> HeroTalentTreeRecordDic
        {
            get
            {
                if (null == _heroTalentTreeRecordDic)
                {
                    _heroTalentTreeRecordDic = new Dictionary<int, HeroTalentTreeRecord>();
                }
                return _heroTalentTreeRecordDic;
            }
        }

        /// <summary>
        /// Hero ID string mapped to property name and value. Start creates it, SetTalentProps fills
        /// it, and Destroy empties and nulls it.
        /// </summary>
        private Dictionary<string, Dictionary<string, float>> mTalentProps;
        /// <summary>
        /// Free-talent records keyed by hero object index, created lazily in the same way; Stop
        /// does not clear these.
        /// </summary>
        private Dictionary<int, HeroFreeTalentTreeRecord> _HeroFreeTalentTreeRecordDic;
        private Dictionary<int, HeroFreeTalentTreeRecord> HeroFreeTalentTreeRecordDic
        {
            get
            {
                if (null == _HeroFreeTalentTreeRecordDic)
                {
                    _HeroFreeTalentTreeRecordDic = new Dictionary<int, HeroFreeTalentTreeRecord>();
                }

                return _HeroFreeTalentTreeRecordDic;
            }
        }


        /// <summary>
        /// Free-talent book ID mapped to its learnt count. OnFreeTalentTreeInfoHandler fills it and
        /// Stop clears it.
        /// </summary>
        private Dictionary<string, int> _learntDic;
        public Dictionary<string, int> FreeTalentLearntDic
        {
            get
            {
                if (null == _learntDic)
                {
                    _learntDic = new Dictionary<string, int>();
                }

                return _learntDic;
            }
        }

        /// <summary>
        /// Unknown book IDs give 0. A null ID makes Dictionary.ContainsKey throw
        /// ArgumentNullException.
        /// </summary>
        public int GetFreeTalentLearntAmount(string strTalentID)
        {
            if (FreeTalentLearntDic.ContainsKey(strTalentID))
                return FreeTalentLearntDic[strTalentID];
            return 0;

        }

        public HeroTalentDataService()
        {

        }

        public override bool Create()
        {
            if (base.Create())
            {
                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // Each Start replaces the dictionary, so after Reset any props stored earlier
                // through SetTalentProps are gone.
                mTalentProps = new Dictionary<string, Dictionary<string, float>>();

                // Stop removes this registration, and Reset relies on that before it calls Start
                // again, so the handler is not registered twice.
                API.Recived.RegistCustomCallback((int)AServerCommand.SERVER_QUERY_GETTALENTFREEINFO, OnFreeTalentTreeInfoHandler);

                // The learnt-amount query is deferred; QueryLearntAmount checks that the service
                // is still running when it fires.
                API.NextFrame.Add(150, (varstore) =>
                {
                    QueryLearntAmount();
                });

                return true;
            }
            return false;
        }

        /// <summary>
        /// Requests both record kinds for every general that GeneralInfoService returns. Null
        /// entries are skipped, and nothing happens when the service or its list is missing.
        /// </summary>
        public void QueryAllHeroTalentRecordData()
        {
            var generalInfoService = API.DataService.Get<GeneralInfoService>();
            if (null != generalInfoService)
            {
                List<Civilization.GameLogic.ServerData.General> data = generalInfoService.GetGeneralAll();
                if (null != data)
                {
                    for (int i = 0; i < data.Count; i++)
                    {
                        if (null != data[i])
                        {
                            QueryHeroTalentRecordData(data[i].objIndex);
                            QueryHeroFreeTalentRecordData(data[i].objIndex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The first call for an objIndex creates the record, registers its callback and then
        /// queries, so the callback is in place before the request goes out. Later calls only
        /// re-query, so each record registers once. A null value stored under the key is replaced
        /// by a new registered record.
        /// </summary>
        public void QueryHeroTalentRecordData(int objIndex)
        {
            if (!HeroTalentTreeRecordDic.ContainsKey(objIndex))
            {
                var v = new HeroTalentTreeRecord(objIndex);
                HeroTalentTreeRecordDic.Add(objIndex, v);

                v.RegistCallBack();
                v.QueryData();
            }
            else
            {
                var v = HeroTalentTreeRecordDic[objIndex];
                if (null != v)
                {
                    v.QueryData();
                }
                else
                {
                    v = new HeroTalentTreeRecord(objIndex);
                    HeroTalentTreeRecordDic[objIndex] = v;

                    v.RegistCallBack();
                    v.QueryData();
                }
            }
        }

        /// <summary>
        /// Same create-register-query or re-query logic as QueryHeroTalentRecordData, applied to
        /// free-talent records.
        /// </summary>
        public void QueryHeroFreeTalentRecordData(int objIndex)
        {
            if (!HeroFreeTalentTreeRecordDic.ContainsKey(objIndex))
            {
                var v = new HeroFreeTalentTreeRecord(objIndex);
                HeroFreeTalentTreeRecordDic.Add(objIndex, v);

                v.RegistCallBack();
                v.QueryData();
            }
            else
            {
                var v = HeroFreeTalentTreeRecordDic[objIndex];
                if (null != v)
                {
                    v.QueryData();
                }
                else
                {
                    v = new HeroFreeTalentTreeRecord(objIndex);
                    HeroFreeTalentTreeRecordDic[objIndex] = v;

                    v.RegistCallBack();
                    v.QueryData();
                }
            }
        }

        /// <summary>
        /// Returns the record's Data as it is, or null when no record exists for objIndex.
        /// </summary>
        public List<HeroTalentTreeRecordInfo> GetTalentData(int objIndex)
        {
            if (null != HeroTalentTreeRecordDic && HeroTalentTreeRecordDic.ContainsKey(objIndex))
            {
                return HeroTalentTreeRecordDic[objIndex].Data;
            }
            return null;
        }

        /// <summary>
        /// Filters the hero's nodes to one tree, keyed by nodeID. It returns an empty dictionary
        /// when the hero has data but none in that tree, and null when the hero has no data. A
        /// nodeID repeated within the tree makes Dictionary.Add throw.
        /// </summary>
        public Dictionary<int, HeroTalentTreeRecordInfo> GetTalentData(int objIndex, int treeId)
        {
            List<HeroTalentTreeRecordInfo> listInfo = GetTalentData(objIndex);
            Dictionary<int, HeroTalentTreeRecordInfo> treeDic = new Dictionary<int, HeroTalentTreeRecordInfo>();
            if (null != listInfo)
            {
                for (int i = 0; i < listInfo.Count; i++)
                {
                    if (listInfo[i].treeID == treeId)
                    {
                        treeDic.Add(listInfo[i].nodeID, listInfo[i]);
                    }
                }
                return treeDic;
            }

            return null;
        }

        /// <summary>
        /// Groups the hero's nodes by treeID and keeps list order within each group. Null entries
        /// are skipped, and the method returns null when the hero has no data.
        /// </summary>
        public Dictionary<int, List<HeroTalentTreeRecordInfo>> GetTalentData2(int objIndex)
        {
            List<HeroTalentTreeRecordInfo> listInfo = GetTalentData(objIndex);
            Dictionary<int, List<HeroTalentTreeRecordInfo>> infoDic = new Dictionary<int, List<HeroTalentTreeRecordInfo>>();

            if (null != listInfo)
            {
                HeroTalentTreeRecordInfo info = null;
                for (int i = 0; i < listInfo.Count; i++)
                {
                    info = listInfo[i];
                    if (null == info)
                        continue;

                    if (!infoDic.ContainsKey(info.treeID))
                    {
                        infoDic.Add(info.treeID, new List<HeroTalentTreeRecordInfo>());
                    }

                    var v = infoDic[info.treeID];
                    v.Add(info);
                }

                return infoDic;
            }

            return null;
        }

        /// <summary>
        /// Picks the tree whose node levels add up highest and skips negative tree IDs. Example:
        /// tree 1 with levels 2 and 3 sums to 5, tree 2 with level 4 sums to 4, so it returns 1.
        /// Because the comparison is strict, a tie keeps the tree enumerated first. With no data,
        /// or when every sum is 0, it returns the default 1.
        /// </summary>
        public int GetTalentTreeIDByMaxNodeCount(int objIndex)
        {
            Dictionary<int, List<HeroTalentTreeRecordInfo>> listInfo = GetTalentData2(objIndex);
            int tID = 1;
            if (null != listInfo && listInfo.Count > 0)
            {
                int nodeCount = 0;
                foreach (KeyValuePair<int, List<HeroTalentTreeRecordInfo>> pair in listInfo)
                {
                    if (null == pair.Value || pair.Key < 0)
                        continue;

                    int count = 0;
                    for (int i = 0; i < pair.Value.Count; i++)
                    {
                        count += pair.Value[i].nodeLv;
                    }
                    if (count > nodeCount)
                    {
                        tID = pair.Key;
                        nodeCount = count;
                    }
                }
            }

            return tID;
        }

        public List<HeroFreeTalentTreeRecordInfo> GetFreeTalentData(int objIndex)
        {
            if (null != HeroFreeTalentTreeRecordDic && HeroFreeTalentTreeRecordDic.ContainsKey(objIndex))
            {
                return HeroFreeTalentTreeRecordDic[objIndex].Data;
            }
            return null;
        }

        /// <summary>
        /// True when the hero may learn another free talent. The config value "HeroTalentCusume"
        /// must read "type:cost", the player must hold at least cost of that capital, and the hero
        /// needs TalentPoint above 0. The hero also needs a free slot: up to 3 learnt at level 70
        /// or higher, 2 at 60, 1 at 50. Example: a level 65 hero with 1 learnt, a copper cost of
        /// 100, 150 copper and 2 talent points passes because 1 &lt; 2.
        /// </summary>
        public bool TheFreeTalentHeroDoesntLearn(General general)
        {
            bool bEnable = false;

            CapitalService capitalSrv = API.DataService.Get<CapitalService>();
            var GameRes = API.Serial.GetSerializer<GameConfigSerializer>();
            if (null != GameRes && null != capitalSrv)
            {
                string gameConfig = GameRes.GetGameConfigById("HeroTalentCusume");
                string[] splits = gameConfig.Split(':');
                // A value without exactly one colon, or a capital type other than copper or
                // silver, leaves bEnable false.
                if (splits.Length == 2)
                {
                    int freeCost = API.Tools.IntParse(splits[1], 0);
                    switch ((Civilization.GameLogic.ServerData.CapitalType)API.Tools.IntParse(splits[0], 0))
                    {
                        case Civilization.GameLogic.ServerData.CapitalType.CAPITAL_COPPRE:
                            {
                                // general is checked for null here as well as further down.
                                bEnable = (capitalSrv.Copprer >= freeCost && null != general && general.TalentPoint > 0);
                            }
                            break;
                        case Civilization.GameLogic.ServerData.CapitalType.CAPITAL_SILVER:
                            {
                                bEnable = (capitalSrv.Silver >= freeCost && null != general && general.TalentPoint > 0);
                            }
                            break;
                    }
                }
            }

            // Below level 50, or with no free-talent record, the method falls through to false
            // whatever the currency check gave.
            if (null != general)
            {
                List<HeroFreeTalentTreeRecordInfo> listInfo = GetFreeTalentData(general.objIndex);
                if (null != listInfo)
                {
                    if (general.nLevel >= 70)
                    {
                        return (bEnable && listInfo.Count < 3);
                    }
                    else if (general.nLevel >= 60)
                    {
                        return (bEnable && listInfo.Count < 2);
                    }
                    else if (general.nLevel >= 50)
                    {
                        return (bEnable && listInfo.Count < 1);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Each learnt free-talent book maps to a DFreeTalentItemInfo. Its TalentEffect names a
        /// prop pack, and the pack's props are summed by name. Example: two books whose packs each
        /// give Attack 10 yield Attack 20. The method returns an empty dictionary when data or a
        /// required serializer is missing.
        /// </summary>
        public Dictionary<string, float> GetFreeTalentProp(int objIndex)
        {
            var serializer = API.Serial.GetSerializer<HeroPropPackSerializer>();
            var pPointPropSerializer = API.Serial.GetSerializer<PointPropSerializer>();
            var freeTalentSerializer = API.Serial.GetXmlSerializer<DFreeTalentItemSer>(string.Empty);
            List<HeroFreeTalentTreeRecordInfo> listInfo = GetFreeTalentData(objIndex);
            List<PropInfo> proInfoList = new List<PropInfo>();
            Dictionary<string, float> propDic = new Dictionary<string, float>();
            if (null != listInfo && null != pPointPropSerializer && null != serializer)
            {
                foreach (var _it in listInfo)
                {
                    if (null == _it)
                        continue;

                    DFreeTalentItemInfo itemInfo = freeTalentSerializer.GetByID(_it.talentBookID);
                    if (null != itemInfo)
                    {
                        HeroPropPackInfo info = serializer.GetPackInfo(itemInfo.TalentEffect);
                        if (null != info && null != info.PropList)
                        {
                            proInfoList.AddRange(info.PropList);
                        }
                    }
                }

                // Repeated property names accumulate instead of overwriting.
                for (int i = 0; i < proInfoList.Count; i++)
                {
                    if (propDic.ContainsKey(proInfoList[i].PropName))
                    {
                        propDic[proInfoList[i].PropName] += proInfoList[i].PropVaule;
                    }
                    else
                    {
                        propDic.Add(proInfoList[i].PropName, proInfoList[i].PropVaule);
                    }
                }
            }

            return propDic;
        }

        /// <summary>
        /// For each learnt node, it finds the PointPropInfo row whose PointID and CurLevel match
        /// the node's ID and level, and counts how many nodes land on each Effect. CollectProps
        /// then scales each effect's pack by that count. Example: node 101 at level 2 and node 102
        /// at level 1 both resolve to effect 7, giving {7: 2}. The result is never null.
        /// </summary>
        public Dictionary<string, float> GetTalentProp(int objIndex)
        {
            var pPointPropSerializer = API.Serial.GetSerializer<PointPropSerializer>();
            Dictionary<string, float> talentPropDic = null;

            Dictionary<int, int> effectAndMultiDic = new Dictionary<int, int>();//Key:effect ID , multiCount

            List<HeroTalentTreeRecordInfo> listInfo = GetTalentData(objIndex);
            if (null != listInfo && null != pPointPropSerializer)
            {
                foreach (var _it in listInfo)
                {
                    if (null == _it)
                        continue;

                    List<PointPropInfo> infoList = pPointPropSerializer.GetPointPropInfoByID(_it.nodeID);
                    if (null == infoList || infoList.Count == 0)
                        continue;

                    for (int i = 0; i < infoList.Count; i++)
                    {
                        // Only the first matching row per node counts, because of the break; a
                        // node whose level matches no row adds nothing.
                        if (infoList[i].PointID == _it.nodeID && _it.nodeLv == infoList[i].CurLevel)
                        {
                            if (effectAndMultiDic.ContainsKey(infoList[i].Effect))
                            {
                                effectAndMultiDic[infoList[i].Effect]++;
                            }
                            else
                            {
                                effectAndMultiDic.Add(infoList[i].Effect, 1);
                            }
                            break;
                        }
                    }
                }
            }

            talentPropDic = CollectProps(effectAndMultiDic);

            return talentPropDic;
        }

        /// <summary>
        /// Looks up each effect's prop pack and adds each prop value multiplied by its count.
        /// Example: effect 7 counted twice with Attack 5 adds Attack 10. Effects with no pack are
        /// skipped.
        /// </summary>
        private Dictionary<string, float> CollectProps(Dictionary<int, int> effectAndMultiDic)
        {
            Dictionary<string, float> propDic = new Dictionary<string, float>();

            var serializer = API.Serial.GetSerializer<HeroPropPackSerializer>();

            if (null != effectAndMultiDic && null != serializer)
            {
                foreach (var __it in effectAndMultiDic.Keys)
                {
                    HeroPropPackInfo packInfo = serializer.GetProppackInfoById(__it);
                    if (null == packInfo)
                        continue;

                    int value = effectAndMultiDic[__it];
                    for (int k = 0; k < packInfo.PropList.Count; k++)
                    {
                        PropInfo propInfo = packInfo.PropList[k];
                        if (propDic.ContainsKey(propInfo.PropName))
                        {
                            propDic[propInfo.PropName] += (propInfo.PropVaule * value);
                        }
                        else
                        {
                            propDic.Add(propInfo.PropName, propInfo.PropVaule * value);
                        }
                    }

                }
            }

            serializer = null;

            return propDic;
        }

        /// <summary>
        /// Clears learnt counts and talent-tree records so that a later Start re-queries from
        /// scratch.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                API.Recived.UnRegistCustomCallback((int)AServerCommand.SERVER_QUERY_GETTALENTFREEINFO, OnFreeTalentTreeInfoHandler);

                if (null != FreeTalentLearntDic)
                    FreeTalentLearntDic.Clear();

                ClearTalentRecordDic();

                return true;
            }
            return false;
        }

        /// <summary>
        /// Empties each inner prop dictionary before dropping the outer one; SetTalentProps
        /// recreates the outer dictionary if called afterwards.
        /// </summary>
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                if (null != mTalentProps)
                {
                    foreach (KeyValuePair<string, Dictionary<string, float>> pair in mTalentProps)
                    {
                        pair.Value.Clear();
                    }
                    mTalentProps.Clear();
                    mTalentProps = null;
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Stores the caller's dictionary reference under heroID and replaces any earlier entry.
        /// </summary>
        public void SetTalentProps(string heroID, Dictionary<string, float> talentProps)
        {
            if (null == mTalentProps)
            {
                mTalentProps = new Dictionary<string, Dictionary<string, float>>();
            }
            if (mTalentProps.ContainsKey(heroID))
            {
                mTalentProps[heroID] = talentProps;
            }
            else
            {
                mTalentProps.Add(heroID, talentProps);
            }
        }

        /// <summary>
        /// Start is called without a VarStore.
        /// </summary>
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

        /// <summary>
        /// Each record is unregistered, cleared and destroyed in that order. The backing field is
        /// then nulled so the lazy property rebuilds an empty dictionary.
        /// </summary>
        private void ClearTalentRecordDic()
        {
            if (null != HeroTalentTreeRecordDic)
            {
                foreach (KeyValuePair<int, HeroTalentTreeRecord> pair in HeroTalentTreeRecordDic)
                {
                    if (null != pair.Value)
                    {
                        pair.Value.UnregistCallBack();
                        pair.Value.Clear();
                        pair.Value.Destory();
                    }
                }

                HeroTalentTreeRecordDic.Clear();
                _heroTalentTreeRecordDic = null;
            }
        }

        /// <summary>
        /// Sends CLIENT_QUERY_INNERTALENTLVCHANGE with one int, FREETALENT_GET_LEARN_AMOUNT, only
        /// while this service is running. The reply arrives in OnFreeTalentTreeInfoHandler.
        /// </summary>
        private void QueryLearntAmount()
        {
            bool bStateRunning = false;

            if (API.DataService.StateRunning<HeroTalentDataService>())
            {
                bStateRunning = true;
            }

            if (bStateRunning)
            {
                VarStore msgStore = VarStore.CreateVarStore();
                msgStore.AddInt((int)FREETALENT_INFO_TYPE.FREETALENT_GET_LEARN_AMOUNT);

                Helper.Net.SendCustom((int)AClientCommand.CLIENT_QUERY_INNERTALENTLVCHANGE, msgStore);
            }
        }

        #region -Net Msg Handler-

        /// <summary>
        /// Reading starts at position 2 with a type int, and only learn-amount replies are handled.
        /// A count follows, then that many pairs of book ID string and learnt int. Each pair adds
        /// or overwrites an entry, so books absent from a reply keep their earlier counts.
        /// </summary>
        private void OnFreeTalentTreeInfoHandler(VarStore args)
        {
            args.Position = 2;

            var type = args.GetInt();
            if (type != (int)FREETALENT_INFO_TYPE.FREETALENT_GET_LEARN_AMOUNT)
                return;

            int amount = args.GetInt();
            for (int i = 0; i < amount; i++)
            {
                string bookID = args.GetString();
                int learnt = args.GetInt();

                if (!FreeTalentLearntDic.ContainsKey(bookID))
                {
                    FreeTalentLearntDic.Add(bookID, learnt);
                }
                else
                {
                    FreeTalentLearntDic[bookID] = learnt;
                }
            }
        }

        #endregion
    }
}
