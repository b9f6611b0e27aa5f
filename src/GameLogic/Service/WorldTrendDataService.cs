/*
 * Holds the world-trend state the server reports: the current era and when it began, the days it
 * has run, the build and member level caps, city count and per-state guild counts. Start queries
 * the reward record, registers OnServerHandler for the world-trend server message and sends a
 * query. OnServerHandler reads the reply into the properties, refreshes the trend panel if it is
 * running and raises OnWorldTrendChange. Stop and Destroy reset the values to defaults. Trend
 * names are looked up through the XML serializer and the UI text table.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using System.Collections.Generic;

namespace Civilization.GameLogic.Service
{
    public class WorldTrendDataService : BaseService
    {
        // record
        private WorldTrendRewardRecord mWorldTrendRewardRecord = null;

        // 阶段ID
        public WorldTrendHelper.EraIndex CurAgeId
        {
            get;
            private set;
        }

        // 阶段开始时间
        public long CurAgeBeginTime
        {
            get;
            private set;
        }


        // 阶段天数 已经过了多少天
        public int CurAgeDay
        {
            get;
            private set;
        }


        // 主城等级上限 --- 公设等级
        private int mMaxBuildLevelLimit = 0;
        public int MaxBuildLevelLimit
        {
            get
            {
                return mMaxBuildLevelLimit;
            }
            private set
            {
                mMaxBuildLevelLimit = value;
            }
        }

        // 成员等级上限
        public int MaxPlayerLevelLimit
        {
            get;
            private set;
        }

        // 主公城数量
        public int CurCityNums
        {
            get;
            private set;
        }

        // 功城略地 军团数量
        private List<WorldTrendHelper.GuildSumsInfo> mCuildSumsInfoList = new List<WorldTrendHelper.GuildSumsInfo>();
        /// <summary>
        /// The same list instance is cleared and refilled on each query reply, so a caller that
        /// keeps this reference sees later replies.
        /// </summary>
        public List<WorldTrendHelper.GuildSumsInfo> GetCuildSumsInfoList
        {
            get
            {
                return mCuildSumsInfoList;
            }
        }


        private WorldTrendSer tempSerializer;
        /// <summary>
        /// Fetched from the serializer service on every access; tempSerializer only holds the most
        /// recent fetch.
        /// </summary>
        public WorldTrendSer GetSerializer
        {
            get
            {
                tempSerializer = API.Serial.GetXmlSerializer<WorldTrendSer>(string.Empty);
                return tempSerializer;
            }
        }



        public List<WorldTrendRewardData> GetRewardList()
        {
            if (mWorldTrendRewardRecord != null)
            {
                return mWorldTrendRewardRecord.Data;
            }

            return null;
        }

        public override bool Create()
        {
            if (base.Create())
            {
                mWorldTrendRewardRecord = new WorldTrendRewardRecord();
                return true;
            }

            return false;
        }

        /// <summary>
        /// The server handler is registered before Init sends the query, so the reply to that query
        /// finds a callback.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                LogHelper.Log("WorldTrendDataService Start");
                mWorldTrendRewardRecord.QueryData();
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_WORLD_TREND, OnServerHandler);


                Init();
                return true;
            }

            return false;
        }

        public void Init()
        {
            QueryTrendInfo();
        }

        private void QueryTrendInfo()
        {
             LogHelper.LogWarning("QueryTrendInfo");
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(1);
            // The send result and the callback check are only logged; neither changes any state.
            bool suc = Core.Helpers.Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_WORLD_TREND, varStore);

            bool cbb = API.Recived.ContainsCustomCallBack(213);
            
            LogHelper.Log("QueryTrendInfo   Result= " + suc + " HasCallBack=" + cbb);
        }


        private void OnServerHandler(VarStore args)
        {
            // Reading starts at slot 2, where the sub-message type sits, and each later field is
            // read in a fixed order, with index advanced after every read.
            int index = 2;
            int sub = args.GetInt(index++);
            LogHelper.Log("OnServerHandler " + (WorldTrendHelper.SC_SUB_Info)sub);
            switch ((WorldTrendHelper.SC_SUB_Info)sub)
            {
                case WorldTrendHelper.SC_SUB_Info.SC_SUB_MSG_QUERY_DATA:
                    // The query reply holds era, begin time, build cap, member cap and city count
                    // in slots 3 to 7, so the guild pairs start at slot 8.
                    CurAgeId = (WorldTrendHelper.EraIndex)args.GetInt(index++);
                    CurAgeBeginTime = args.GetInt64(index++);
                    MaxBuildLevelLimit = args.GetInt(index++);
                    // A zero build cap is treated as unexpected and logged with the current call
                    // stack, but it is still stored.
                    if (mMaxBuildLevelLimit == 0)
                    {
                        string info = new System.Diagnostics.StackTrace().ToString();
                        LogHelper.LogError("Stack Info", info);
                    }
                    MaxPlayerLevelLimit = args.GetInt(index++);
                    CurCityNums = args.GetInt(index++);

                    // Clearing first makes each reply replace the guild counts rather than add to
                    // them.
                    mCuildSumsInfoList.Clear();
                    // The rest of the store holds state/count pairs; for example, a count of 12
                    // yields entries from slots 8–9 and 10–11.
                    while (index < args.GetCount())
                    {
                        WorldTrendHelper.GuildSumsInfo item = new WorldTrendHelper.GuildSumsInfo();
                        item.mGuildState = ((WorldTrendHelper.GuildState)args.GetInt(index++));
                        item.mNums = args.GetInt(index++); ;
                        mCuildSumsInfoList.Add(item);
                    }


                    // The panel is refreshed only while its service is running; a closed panel
                    // reads the list when it next opens.
                    if (API.UIService.StateRunning<WorldTrendPanelService>())
                    {
                        WorldTrendPanelService service = API.UIService.Get<WorldTrendPanelService>();
                        if (service != null)
                        {
                            service.InitGuildSumsInfo();
                        }
                    }

                    LogHelper.Log(API.StringHelper.StringBuilder("Get TrendInfo mMaxBuildLevelLimit=", mMaxBuildLevelLimit, "MaxPlayerLevelLimit=", MaxPlayerLevelLimit));

                    // The change event is sent only after every field from the reply is set, so
                    // listeners see a complete snapshot.
                    API.Event.Send(EventDefine.OnWorldTrendChange, null);
                    break;
                case WorldTrendHelper.SC_SUB_Info.SC_SUB_MSG_RECEIVE_REWARD:
                    // The reward reply stores nothing here; the index it carries is only passed to
                    // the open panel's RefreshItem.
                    int index2 = args.GetInt(index++);
                    if (API.UIService.StateRunning<WorldTrendPanelService>())
                    {
                        WorldTrendPanelService service = API.UIService.Get<WorldTrendPanelService>();
                        if (service != null)
                        {
                            service.RefreshItem(index2);
                        }
                    }
                    break;
                case WorldTrendHelper.SC_SUB_Info.SC_SUB_MSG_QUERY_DAYS:
                    // CurAgeDay comes from its own sub-message and is set nowhere else in this
                    // class.
                    CurAgeDay = args.GetInt(index++);
                    break;

                default:
                    LogHelper.LogWarning("WorldTrendHelper.SC_SUB_Info error type!!!!");
                    break;
            }

        }

        /// <summary>
        /// Stop and Destroy reset CurAgeId to the peace era, so this also returns true after either
        /// of them.
        /// </summary>
        public bool InPeaceWorld()
        {
            return CurAgeId == WorldTrendHelper.EraIndex.ERA_INDEX_PEACE;
        }

        // 当前天命趋势的名称
        public string GetTrendName()
        {
            return GetTrendName((int)CurAgeId);
        }

        public string GetTrendName(int ageId)
        {
            // Returns an empty string when no serializer is available; otherwise the serializer's
            // key for the era is turned into UI text.
            if (GetSerializer != null)
            {
                return API.Text.GetUIString(GetSerializer.GetTrendName(ageId));
            }
            return string.Empty;
        }

        public string GetNextTrendName()
        {
            // The next era is the numeric successor of the current era id, passed to the same
            // lookup.
            return GetTrendName((int)CurAgeId + 1);
        }

        /// <summary>
        /// Reset runs a full Stop then Start: the handler is unregistered and re-registered, the
        /// record is cleared and re-queried, and a fresh query is sent.
        /// </summary>
        public override bool Reset()
        {
            if (base.Reset())
            {
                Stop();
                Start(null);

                LogHelper.Log("WorldTrendDataService Reset");

                return true;
            }

            return false;
        }

        public override bool Stop()
        {
            // All reported values return to their defaults so nothing from the previous session
            // lingers until the next reply arrives.
            if (base.Stop())
            {
                LogHelper.Log("WorldTrendDataService Stop");

                CurAgeId = WorldTrendHelper.EraIndex.ERA_INDEX_PEACE;
                CurAgeBeginTime = 0;
                MaxBuildLevelLimit = 0;
                MaxPlayerLevelLimit = 0;
                CurCityNums = 0;

                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_WORLD_TREND, OnServerHandler);

                if (mWorldTrendRewardRecord != null)
                {
                    mWorldTrendRewardRecord.Clear();
                }

                QueryTrendInfo();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Unlike the other overrides, the fields are reset and the record is destroyed before the
        /// base check, and the base result is what is returned.
        /// </summary>
        public override bool Destroy()
        {
            CurAgeId = WorldTrendHelper.EraIndex.ERA_INDEX_PEACE;
            CurAgeBeginTime = 0;
            MaxBuildLevelLimit = 0;
            MaxPlayerLevelLimit = 0;
            CurCityNums = 0;
            if (mWorldTrendRewardRecord != null)
            {
                mWorldTrendRewardRecord.Destory();
                mWorldTrendRewardRecord = null;
            }
            QueryTrendInfo();

            return base.Destroy();
        }
    }
}
