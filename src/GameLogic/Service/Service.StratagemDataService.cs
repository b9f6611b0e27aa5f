/*
 * Holds the war stratagem record and a cache of stratagem states sent by the server, and sends
 * rate-limited state queries. Create builds the record. Start then queries it, hooks an empty
 * change handler and registers OnStratagem for the stratagem server message. Other code can add
 * its own record callbacks through RegisterStratagemHandler. AskStratagemState sends a query for a
 * cell at most once every seven seconds, and each reply rebuilds mStateDic grouped by stratagem
 * ID, which getStratagemStateData reads.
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

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// 据点数据服务
    /// </summary>
    public class StratagemDataService : BaseService
    {
        /// <summary>
        /// Created in Create and released in Destroy. While it is null, Start, Stop and the handler
        /// registration methods skip all record work.
        /// </summary>
        private WarStratagemRecord mStratagemRecord;
        /// <summary>
        /// Rebuilt from scratch by each OnStratagem message; maps a stratagem ID to every state
        /// entry with that ID in the latest reply.
        /// </summary>
        private Dictionary<int, List<StratagemStateData>> mStateDic;
        /// <summary>
        /// Last send time, from Unity's Time.time, for each coordinate key. It is created on first
        /// use, and entries stay until Destroy.
        /// </summary>
        private Dictionary<string, float> askStateDic;

        /// <summary>
        /// 构造函数
        /// </summary>
        public StratagemDataService()
        {

        }

        /// <summary>
        /// 序列化对象
        /// </summary>
        public List<WarStratagemRecordData> WarStratagemRecordData
        {
            get
            {
                if (mStratagemRecord == null)
                {
                    return null;
                }
                return mStratagemRecord.Data;
            }
        }

        /// <summary>
        /// 注册据点效果处理函数
        /// </summary>
        /// <param name="callback"></param>
        public void RegisterStratagemHandler(DelegateFunction<WarStratagemRecordData> callback)
        {
            // Does nothing before Create or after Destroy, because the record is null then.
            if (mStratagemRecord != null)
            {
                mStratagemRecord.RegistCallback(callback);
            }
        }

        /// <summary>
        /// 注销据点效果处理函数
        /// </summary>
        /// <param name="callback"></param>
        public void UnregisterStratagemHandler(DelegateFunction<WarStratagemRecordData> callback)
        {
            if (mStratagemRecord != null)
            {
                mStratagemRecord.UnRegistCallback(callback);
            }
        }

        /// <summary>
        /// 管理开始
        /// </summary>
        /// <param name="varStore"></param>
        /// <returns></returns>
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore) == false)
            {
                return false;
            }
            // Querying, the record hook and the server message registration all happen only if
            // Create has already built the record.
            if (mStratagemRecord != null)
            {
                mStratagemRecord.QueryData();
                mStratagemRecord.RegistCallback(this.OnStratagemRecordChange);
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_WAR_STRATAGEM, OnStratagem);
            }

            return true;
        }

        /// <summary>
        /// 请求获取据点状态
        /// </summary>
        public void AskStratagemState(int x,int y)
        {
            if (askStateDic == null)
            {
                askStateDic = new Dictionary<string, float>();
            }
            string k = API.StringHelper.StringBuilder(x, y);
            if (!askStateDic.ContainsKey(k))
            {
                askStateDic.Add(k,Time.time);
            }
            else
            {
                // 7s内不能请求相同位置据点状态
                if (Time.time < (askStateDic[k] + 7f))
                {
                    return;
                }
                // The timestamp moves only when a request is actually sent. For example, a first
                // call at 10s is sent, a call at 15s is dropped, and a call at 17s is sent and
                // stores 17.
                askStateDic[k] = Time.time;
            }
                
            
            // Request layout is the query code, then x, then y; the reply is handled by
            // OnStratagem.
            VarStore varStore = Var.VarStore.CreateVarStore();
            varStore.AddInt(2);//查询
            varStore.AddInt(x);
            varStore.AddInt(y);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_WAR_STRATAGEM, varStore);
        }

        /// <summary>
        /// 管理结束
        /// </summary>
        /// <returns></returns>
        public override bool Stop()
        {
            if (base.Stop() == false)
            {
                return false;
            }
            if (mStratagemRecord != null)
            {
                // Stop clears the record and unhooks OnStratagemRecordChange.
                mStratagemRecord.Clear();
                mStratagemRecord.UnRegistCallback(this.OnStratagemRecordChange);
            }

            return true;
        }

        /// <summary>
        /// 管理创建
        /// </summary>
        /// <returns></returns>
        public override bool Create()
        {
            if (base.Create() == false)
            {
                return false;
            }
            mStratagemRecord = new WarStratagemRecord();
            return true;
        }

        /// <summary>
        /// 管理销毁
        /// </summary>
        /// <returns></returns>
        public override bool Destroy()
        {
            if (base.Destroy() == false)
            {
                return false;
            }
            if (mStratagemRecord != null)
            {
                // After this, WarStratagemRecordData returns null and the handler registration
                // methods do nothing.
                mStratagemRecord.Destory();
                mStratagemRecord = null;
            }

            if(mStateDic != null)
            {
                mStateDic.Clear();
                mStateDic = null;
            }

            if(askStateDic != null)
            {
                askStateDic.Clear();
                askStateDic = null;
            }
            
            return true;
        }

        /// <summary>
        /// 重置
        /// </summary>
        /// <returns></returns>
        public override bool Reset()
        {
            if (base.Reset() == false)
            {
                return false;
            }
            Stop();
            Start();
            return true;
        }

        private void OnStratagemRecordChange(RecordMode mode, Record<WarStratagemRecordData> record, WarStratagemRecordData item, int row)
        {

        }

        private void OnStratagem(VarStore args)
        {
            // A message with fewer than three values has no count at position 2, so it is ignored
            // and the existing cache is kept.
            if (args == null || args.GetCount() < 3)
            {
                return;
            }
            // The cache is cleared so that only the entries from the latest reply remain.
            if (mStateDic != null)
            {
                mStateDic.Clear();
            }
            else
            {
                mStateDic = new Dictionary<int, List<StratagemStateData>>();
            }
            int count = args.GetInt(2);//数量
            // Each entry consumes four values (int, wide string, int, int64), read left to right
            // into the constructor. For example, a count of 2 reads positions 3 through 10.
            int i = 3;
            for (int n = 0; n < count; n++)
            {
                StratagemStateData tmpt = new StratagemStateData(args.GetInt(i++), args.GetWideStr(i++), args.GetInt(i++),args.GetInt64(i++));
                // Entries that share a stratagem ID accumulate in one list, in message order.
                if (mStateDic.ContainsKey(tmpt.stragemID))
                {
                    mStateDic[tmpt.stragemID].Add(tmpt);
                }
                else
                {
                    var lt = new List<StratagemStateData>();
                    lt.Add(tmpt);
                    mStateDic.Add(tmpt.stragemID, lt);
                }
            }
        }

        /// <summary>
        /// Returns null if no reply has arrived yet, after Destroy, or if the ID was absent from
        /// the latest reply.
        /// </summary>
        public List<StratagemStateData> getStratagemStateData(int stragemID)
        {
            if (mStateDic == null || !mStateDic.ContainsKey(stragemID))
            {
                return null;
            }
            return mStateDic[stragemID];
        }
    }

    // 缓存据点状态
    public class StratagemStateData
    {
        public int stragemID;//据点ID
        public string allianceName;//联盟名称
        public int state;//状态
        public long beginTime; //时间戳，开启时计算，-1为永久，0没开启

        public StratagemStateData(int i, string a, int s, long b)
        {
            stragemID = i;
            allianceName = a;
            state = s;
            beginTime = b;
        }
    }
}
