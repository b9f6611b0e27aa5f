/*
 * Requests a hero's talent book from the server and turns the reply into two UI events.
 * OnQueryFreeTalentInfo sends the request. The reply comes back through a custom-message callback
 * that is registered in Start and removed in Stop. OnFreeTalentTreeInfoHandler reads the learnt
 * talent entries, wraps each one in a FreeTalentPointCellData, and dispatches them. It then totals
 * the property bonuses of the same talents through the two GetBuffAddProp overloads and dispatches
 * the totals as a second event. Talent definitions, property packs, buffers and effect types are
 * all looked up through serializers at the moment the reply is handled.
 */
using UnityEngine;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.Core.Event;
using Civilization.GameLogic.Net;
using Civilization.Core.Helpers;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.Serializer;


namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// 英雄天赋书buff信息服务器数据
    /// </summary>
    public class HeroBuffDataSvr : BaseService
    {
        
        /// <summary>
        /// Event id for the learnt talent cells. Its payload is the entry count followed by one
        /// FreeTalentPointCellData object per entry, in reply order.
        /// </summary>
        public const int OnRecSC_TALENT_BOOK_QUERYEventId = 10001;

        /// <summary>
        /// Event id for the talent bonuses. Its payload holds a single object, the name-to-value
        /// dictionary built by GetBuffAddProp; it is dispatched right after the cell event for the
        /// same reply.
        /// </summary>
        public const int OnRecTalentBookBuffEventId = 10002;

        public HeroBuffDataSvr()
            : base()
        {

        }

        public override bool Create()
        {
            if (base.Create() == false)
                return false;

            return true;

        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore) == false)
                return false;

            // The reply handler is active only between Start and Stop, because Stop removes this
            // same registration.
            API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_TALENT_BOOK, OnFreeTalentTreeInfoHandler);

            return true;
        }

        public override bool Stop()
        {
            if (base.Stop() == false)
                return false;

            API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_TALENT_BOOK, OnFreeTalentTreeInfoHandler);

            return true;

        }

        public override bool Destroy()
        {

            if (base.Destroy() == false)
                return false;

            return true;
        }

        public override bool Reset()
        {
            if (base.Reset() == false)
                return false;
            // Stop and then Start removes the reply callback and adds it again, so after a reset
            // the handler is registered exactly as after a plain Start.
            Stop();
            Start(null);

            return true;
        }

        public void OnQueryFreeTalentInfo(string generalUID)
        {
            VarStore query = VarStore.CreateVarStore();
            // The request carries the int 1 first and then the general's UID; nothing else is
            // sent.
            query.AddInt(1);
            query.AddString(generalUID);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_TALENT_BOOK, query);

        }


        //自由天赋树
        private void OnFreeTalentTreeInfoHandler(VarStore args)
        {

            // The definition serializer is fetched before the reply is read, but a null result is
            // acted on only after the success flag, so a failed lookup ends handling with no
            // event.
            DFreeTalentItemSer service = API.Serial.GetXmlSerializer<DFreeTalentItemSer>(string.Empty);
            // Reading starts at index 2, skipping the first two entries of the message before the
            // success flag.
            args.Position = 2;
            // Any flag other than 1 returns at once, so listeners get neither event for that
            // reply.
            int _suc = args.GetInt();
            if (_suc != 1)
            {
                return;
            }
  

            if (service == null)
                return;
            VarStore varStoreTree = VarStore.CreateVarStore();

            // The entry count is copied first into the outgoing payload so listeners can read the
            // cells that follow; a count of 0 still dispatches both events, with no cells and an
            // empty bonus dictionary.
            int _num = args.GetInt();
            List<DFreeTalentItemInfo> talentItemInfoList = new List<DFreeTalentItemInfo>();
            varStoreTree.AddInt(_num);
            for (int index = 0; index < _num; index++)
            {
                // Each entry is read as an int and then a string; this order has to match the
                // reply or every later read shifts.
                int _type = args.GetInt();
                string talendID = args.GetString();
                FreeTalentPointCellData data = new FreeTalentPointCellData();
                data.type = FreeTalentPointCellData.FreeTalentPointCellDataType.Group;
                data.learnt = true;
                data.pointIndex = _type;

                // Whatever GetByID returns, including null, goes into both the cell and the list;
                // the single-item GetBuffAddProp returns an empty dictionary for null, so such an
                // entry adds nothing to the totals.
                data.dfreeItemInfo = service.GetByID(talendID);
                talentItemInfoList.Add(data.dfreeItemInfo);
                varStoreTree.AddObject(data);

            }

            // The cell event is dispatched before the bonuses are computed, so its listeners run
            // before the bonus event exists.
            DispatchEvent(new UIEvent(OnRecSC_TALENT_BOOK_QUERYEventId, varStoreTree));

            //天赋buff
            Dictionary<string, float> buffAddProp = GetBuffAddProp(talentItemInfoList);

            VarStore varStoreBuff = VarStore.CreateVarStore();
            varStoreBuff.AddObject(buffAddProp);

            DispatchEvent(new UIEvent(OnRecTalentBookBuffEventId, varStoreBuff));
        }

        /// <summary>
        /// 获取天赋的增益属性
        /// </summary>
        private Dictionary<string, float> GetBuffAddProp(List<DFreeTalentItemInfo> talentItemInfoList)
        {
            // Merges the per-talent dictionaries by adding values under the same key: {atk:10} and
            // {atk:5, def:3} give {atk:15, def:3}. A null list gives an empty dictionary.
            Dictionary<string, float> ret = new Dictionary<string, float>();
            if (talentItemInfoList == null)
                return ret;
            for (int i = 0; i < talentItemInfoList.Count; i++)
            {
                Dictionary<string, float> tempRet = GetBuffAddProp(talentItemInfoList[i]);
                foreach (KeyValuePair<string, float> ite in tempRet)
                {
                    if (ret.ContainsKey(ite.Key))
                    {
                        ret[ite.Key] = ret[ite.Key] + ite.Value;
                    }
                    else
                    {
                        ret[ite.Key] = ite.Value;
                    }
                }
            }

            return ret;

        }
        /// <summary>
        /// 获取天赋的增益属性
        /// </summary>
        private Dictionary<string, float> GetBuffAddProp(DFreeTalentItemInfo talentItemInfo)
        {
            // Returns one talent's property totals, summed by PropName. A type 1 talent reads a
            // property pack directly; a type 2 talent goes through a buffer, its effect ids and
            // their packs.
            Dictionary<string, float> ret = new Dictionary<string, float>();
            HeroPropPackSerializer propSerializer = API.Serial.GetSerializer<HeroPropPackSerializer>();
            EffectTypeSerializer effectTypSerializer = API.Serial.GetSerializer<EffectTypeSerializer>();
            BufferSerializer bufferSerializer = API.Serial.GetSerializer<BufferSerializer>();
            // A null talent or a missing prop or buffer serializer yields an empty dictionary
            // rather than null, so callers can always enumerate the result.
            if (propSerializer == null || bufferSerializer == null || talentItemInfo == null)
                return ret;
            // For type 1, TalentEffect is used directly as the pack id, and repeated PropName
            // entries in the pack are added together.
            if (talentItemInfo.TalentType == 1)
            {
                HeroPropPackInfo propPackInfo = propSerializer.GetPackInfo(talentItemInfo.TalentEffect);
                if (propPackInfo != null && propPackInfo.PropList != null)
                {
                    for (int j = 0; j < propPackInfo.PropList.Count; j++)
                    {
                        if (ret.ContainsKey(propPackInfo.PropList[j].PropName))
                        {
                            ret[propPackInfo.PropList[j].PropName] = ret[propPackInfo.PropList[j].PropName] + propPackInfo.PropList[j].PropVaule;
                        }
                        else
                        {
                            ret[propPackInfo.PropList[j].PropName] = propPackInfo.PropList[j].PropVaule;
                        }
                    }
                }
            }
            else if (talentItemInfo.TalentType == 2)
            {
                // For type 2, TalentEffect is turned into a string and used as the buffer id.
                BufferInfo bufInfo = bufferSerializer.GetBufferInfo(talentItemInfo.TalentEffect.ToString());
                if (bufInfo != null)
                {
                    // EffectID is a comma-separated list, and empty pieces are dropped: "12,,15"
                    // gives ["12","15"]; each id is resolved in turn and all packs add into the
                    // same totals.
                    string[] effectIdArrStr = API.StringHelper.Split(bufInfo.EffectID, ',', System.StringSplitOptions.RemoveEmptyEntries);
                    if (effectIdArrStr != null && effectIdArrStr.Length > 0)
                    {
                        for (int abc = 0; abc < effectIdArrStr.Length; abc++)
                        {
                            // An id that does not parse becomes 0, and its lookup result is then
                            // treated like any other.
                            EffectTypeInfo effectInfo = effectTypSerializer.GetEffectTypeInfo(API.StringHelper.IntParse(effectIdArrStr[abc], 0));
                            if (effectInfo != null)
                            {
                                // Packages holds the pack id as text; text that does not parse
                                // becomes pack id 0.
                                HeroPropPackInfo propPackInfo = propSerializer.GetPackInfo(API.Tools.IntParse(effectInfo.Packages, 0));
                                if (propPackInfo != null && propPackInfo.PropList != null)
                                {
                                    for (int j = 0; j < propPackInfo.PropList.Count; j++)
                                    {
                                        if (ret.ContainsKey(propPackInfo.PropList[j].PropName))
                                        {
                                            ret[propPackInfo.PropList[j].PropName] = ret[propPackInfo.PropList[j].PropName] + propPackInfo.PropList[j].PropVaule;
                                        }
                                        else
                                        {
                                            ret[propPackInfo.PropList[j].PropName] = propPackInfo.PropList[j].PropVaule;
                                        }
                                    }
                                }
                            }
                        }

                    }

                }
            }

            // Any TalentType other than 1 or 2 returns the empty dictionary.
            return ret;
        }



    }
}
