/*
 * Caches per-map-cell singularity details and the player's army study details for a singularity,
 * both filled from server custom messages. Start registers OnSingularityMsgHandler for the
 * singularity server message and Stop removes it. The handler switches on a sub-message type,
 * decodes fields in a fixed order from the VarStore, and caches the result in one of two
 * dictionaries keyed by the cell coordinates. It then pushes the result to the matching panel if
 * that panel is running. SendQuerySingularity and SendQuerySingularityArmy send the requests whose
 * replies come back through the handler. Create builds the dictionaries and Destroy drops them;
 * outside that window Set stores nothing and Get returns null.
 */
using UnityEngine;
using System.Collections.Generic;
using Civilization.Core.Var;
using Var = Civilization.Core.Var;
using Civilization.Core.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Launch = Civilization.Launch;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Net;
using Civilization.Launch.Tools;
using Scene = Civilization.GameLogic.Service.WorldMapPanelService;

namespace Civilization.GameLogic.Service
{
    public class SingularityDataService : BaseService
    {
        /// <summary>
        /// 客户端到服务器
        /// </summary>
        public enum SingularityC2S
        {
            /// <summary>
            /// 查询奇点信息
            /// </summary>
            CS_SINGULARITY_SUB_MSG_QUERY_INFO = 0,

            /// <summary>
            /// 部队学习
            /// </summary>
            CS_SINGULARITY_SUB_MSG_SINGULARTY_ARMY_STUDY = 1,
        }

        /// <summary>
        /// 服务器到客户端
        /// </summary>
        public enum SingularityS2C
        {
            /// <summary>
            /// 查询奇点信息
            /// </summary>
            SC_SINGULARITY_SUB_MSG_QUERY_INFO_RET = 0,

            /// <summary>
            /// 部队学习信息
            /// </summary>
            SC_SINGULARITY_SUB_MSG_SINGULARTY_ARMY_STUDY = 1,
        }

        /// <summary>
        /// 奇点信息
        /// </summary>
        public class SingularityInfo
        {
            /// <summary>
            /// The x and y coordinates also form the cache key, through SetSingularityInfo.
            /// </summary>
            public int x;
            public int y;
            public int singularityID;
            public string nickName;
            public int subType;
            public int lv;
            public float policy;
            public int skillCount;
            /// <summary>
            /// Filled by reading skillCount int pairs from the message; the first int of each pair
            /// is the key and the second is the value.
            /// </summary>
            public Dictionary<int, int> skillIDList;
            public int curPeople;
            public int maxPeople;
            public float curStudyValue;
            public float maxStudyValue;
            public float totalStudyValuePerMin;
            public long remainSec;
            /// <summary>
            /// Not sent by the server; the handler derives it as remainSec plus the server
            /// timestamp at the moment the message is handled.
            /// </summary>
            public long finishTimeStamp;
            public int studyPercent;
        }

        /// <summary>
        /// 单个玩家奇点军队信息
        /// </summary>
        public class SingularityArmyInfo
        {
            public int x;
            public int y;
            public int allAddValue;
            public float curStudyValue;
            public float maxStudyValue;
            public int costStamina;
            public float allStamina;
        }

        /// <summary>
        /// Both caches are keyed by MathTools.SpellInt of the ushort-cast coordinates and hold one
        /// entry per key. A later message for the same cell replaces the earlier entry.
        /// </summary>
        protected Dictionary<uint, SingularityInfo> singuInfoDic;
        protected Dictionary<uint, SingularityArmyInfo> singuArmyInfoDic;

        override public bool Create()
        {
            if (!base.Create())
                return false;

            singuInfoDic = new Dictionary<uint, SingularityInfo>();
            singuArmyInfoDic = new Dictionary<uint, SingularityArmyInfo>();
            return true;
        }

        override public bool Start(VarStore varStore = null)
        {
            if (!base.Start(varStore))
                return false;

            // The same method is passed to UnRegistCustomCallback in Stop, so the delegates match
            // and the removal succeeds.
            API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_SINGULARITY, OnSingularityMsgHandler);

            return true;
        }

        override public bool Stop()
        {
            if (!base.Stop())
                return false;
            API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_SINGULARITY, OnSingularityMsgHandler);
            return true;
        }

        override public bool Destroy()
        {
            if (!base.Destroy())
                return false;

            // After Destroy both dictionaries are null, so Set calls do nothing and Get calls
            // return null.
            if (singuInfoDic != null)
            {
                singuInfoDic.Clear();
                singuInfoDic = null;
            }

            if (singuArmyInfoDic != null)
            {
                singuArmyInfoDic.Clear();
                singuArmyInfoDic = null;
            }

            return true;
        }

        override public bool Reset()
        {
            if (!base.Reset())
                return false;

            // Reset re-registers the message handler by running Stop and then Start. The cached
            // dictionaries are not cleared here.
            Stop();
            Start();

            return true;
        }

        private void OnSingularityMsgHandler(VarStore args)
        {
            WorldSceneService scene = API.SceneService.Get<WorldSceneService>();
            // This handler does not read positions 0 and 1. Position 2 holds the sub-message type,
            // and the values after it depend on that type.
            int index = 2;
            SingularityS2C msgType = (SingularityS2C)args.GetInt(index++);
            switch (msgType)
            {
                case SingularityS2C.SC_SINGULARITY_SUB_MSG_QUERY_INFO_RET:
                    {
                        var sinInfo = new SingularityInfo();
                        // Each read advances index, so the field order here must match the order
                        // in which the server writes them exactly.
                        sinInfo.x = args.GetInt(index++);
                        sinInfo.y = args.GetInt(index++);
                        sinInfo.nickName = args.GetWideStr(index++);
                        sinInfo.subType = args.GetInt(index++);
                        sinInfo.lv = args.GetInt(index++);
                        sinInfo.policy = args.GetFloat(index++);
                        sinInfo.skillCount = args.GetInt(index++);
                        sinInfo.skillIDList = new Dictionary<int, int>();
                        // Arguments are evaluated left to right, so the first GetInt of each pair
                        // is the key and the second is the value. For example, skillCount 2
                        // consumes four ints. Dictionary.Add throws if a key repeats within one
                        // message.
                        for (int i = 0; i < sinInfo.skillCount; i++)
                        {
                            sinInfo.skillIDList.Add(args.GetInt(index++), args.GetInt(index++));
                        }
                        sinInfo.curPeople = args.GetInt(index++);
                        sinInfo.maxPeople = args.GetInt(index++);
                        sinInfo.curStudyValue = args.GetFloat(index++);
                        sinInfo.maxStudyValue = args.GetFloat(index++);
                        sinInfo.totalStudyValuePerMin = args.GetFloat(index++);
                        sinInfo.remainSec = args.GetInt64(index++);
                        sinInfo.studyPercent = args.GetInt(index++);
                        // For example, remainSec 120 with a server timestamp of 1000 gives a
                        // finishTimeStamp of 1120.
                        sinInfo.finishTimeStamp = sinInfo.remainSec + API.GameTime.GetServerTimestamp;// 剩余时间 + 当前时间
                        // The info is cached before the panel update, so the panel and later
                        // GetSingularityInfo calls see the same object.
                        this.SetSingularityInfo(sinInfo.x, sinInfo.y, sinInfo);
                        // The panel is updated only while it is running. The event carrying the
                        // info is sent in either case.
                        if (API.UIService.StateRunning<SingularityPanelService>())
                        {
                            API.UIService.Get<SingularityPanelService>().Update(sinInfo);
                        }
                        var varStore = VarStore.CreateVarStore();
                        varStore.AddObject(sinInfo);
                        API.Event.Send(Civilization.Launch.Event.EventDefine.Reserved_Message_Define_10, varStore);
                    }
                    break;
                case SingularityS2C.SC_SINGULARITY_SUB_MSG_SINGULARTY_ARMY_STUDY:
                    {
                        // The army reply follows the same decode-then-cache pattern, but it only
                        // updates the confirm panel and sends no event.
                        var sinArmyInfo = new SingularityArmyInfo();
                        sinArmyInfo.x = args.GetInt(index++);
                        sinArmyInfo.y = args.GetInt(index++);
                        sinArmyInfo.allAddValue = args.GetInt(index++);
                        sinArmyInfo.curStudyValue = args.GetInt64(index++);
                        sinArmyInfo.maxStudyValue = args.GetInt64(index++);
                        sinArmyInfo.costStamina = args.GetInt(index++);
                        sinArmyInfo.allStamina = args.GetInt(index++);
                        this.SetSingularityArmyInfo(sinArmyInfo.x, sinArmyInfo.y, sinArmyInfo);
                        if (API.UIService.StateRunning<SingularityArmySurePanelService>())
                        {
                            API.UIService.Get<SingularityArmySurePanelService>().Update(sinArmyInfo);
                        }
                    }
                    break;
            }
        }

        public void SendQuerySingularity(int x, int y)
        {
            VarStore arg = Var.VarStore.CreateVarStore();
            // Request layout is the sub-type, then x, then y; the reply arrives through
            // OnSingularityMsgHandler as a QUERY_INFO_RET.
            arg.AddInt((int)SingularityC2S.CS_SINGULARITY_SUB_MSG_QUERY_INFO);
            arg.AddInt(x);
            arg.AddInt(y);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_SINGULARITY, arg);
        }

        public void SendQuerySingularityArmy(int x, int y)
        {
            VarStore arg = Var.VarStore.CreateVarStore();
            // Same layout as SendQuerySingularity with the army-study sub-type; the reply is
            // decoded by the army branch of the handler.
            arg.AddInt((int)SingularityC2S.CS_SINGULARITY_SUB_MSG_SINGULARTY_ARMY_STUDY);
            arg.AddInt(x);
            arg.AddInt(y);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_SINGULARITY, arg);
        }

        public SingularityInfo SetSingularityInfo(int x, int y, SingularityInfo singularityInfo)
        {
            // The ushort casts keep only the low 16 bits. For example, x = -1 becomes 65535 and x
            // = 70000 becomes 4464, so coordinates that differ by 65536 produce the same key.
            uint hashKey = MathTools.SpellInt((ushort)x, (ushort)y);
            if (singuInfoDic != null)
            {
                if (singuInfoDic.ContainsKey(hashKey))
                {
                    // An existing entry is replaced, so the cache always holds the most recent
                    // message for that cell.
                    singuInfoDic[hashKey] = singularityInfo;
                }
                else
                {
                    singuInfoDic.Add(hashKey, singularityInfo);
                }
            }
            // Returns null on every path; the stored object is reached through GetSingularityInfo.
            return null;
        }

        public SingularityInfo SetSingularityArmyInfo(int x, int y, SingularityArmyInfo sinArmyInfo)
        {
            uint hashKey = MathTools.SpellInt((ushort)x, (ushort)y);
            if (singuArmyInfoDic != null)
            {
                if (singuArmyInfoDic.ContainsKey(hashKey))
                {
                    singuArmyInfoDic[hashKey] = sinArmyInfo;
                }
                else
                {
                    singuArmyInfoDic.Add(hashKey, sinArmyInfo);
                }
            }
            return null;
        }

        public SingularityInfo GetSingularityInfo(int x, int y)
        {
            // The key is derived the same way as in SetSingularityInfo, so a lookup must use the x
            // and y that the server message carried.
            uint hashKey = MathTools.SpellInt((ushort)x, (ushort)y);
            if (singuInfoDic != null)
            {
                if (singuInfoDic.ContainsKey(hashKey))
                {
                    return singuInfoDic[hashKey];
                }
            }
            return null;
        }

        public SingularityArmyInfo GetSingularityArmyInfo(int x, int y)
        {
            uint hashKey = MathTools.SpellInt((ushort)x, (ushort)y);
            if (singuArmyInfoDic != null)
            {
                if (singuArmyInfoDic.ContainsKey(hashKey))
                {
                    return singuArmyInfoDic[hashKey];
                }
            }
            return null;
        }
    }
}
