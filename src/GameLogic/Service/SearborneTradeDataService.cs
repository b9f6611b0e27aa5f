/*
 * Client-side service for the trade-house (sea trade) feature. It sends requests on one custom
 * message ID and decodes the replies that arrive on another, keeping the last decoded state for UI
 * panels to read. Create allocates the source-keyed trade dictionary and four record objects;
 * Start subscribes to scene switches, registers the receive callback and asks each record to query
 * its data; Stop and Destroy undo those steps. Every outgoing request is a VarStore whose first
 * int is a sub-type, followed by that request's arguments. Every reply is dispatched in
 * OnTradeMsgHandler on the sub-type at index 2 and then parsed field by field with a running
 * offset. Parsed results are cached in tradeInfoDic or mInnerTradeData and passed to whichever
 * panels the UI service returns.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.SystemText;
using Civilization.Launch.Event;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace Civilization.GameLogic.Service
{
    public class SearborneTradeDataService : BaseService
    {
        /// <summary>
        /// Start routes replies on this custom message ID to OnTradeMsgHandler, and Stop
        /// unregisters it. All requests go out on CUSTOM_SEABORNE_TRADE_SEND instead, so the two
        /// IDs are not interchangeable.
        /// </summary>
        private const int CUSTOM_SEABORNE_TRADE_RECV = 239;
        /// <summary>
        /// Passed to Helper.Net.SendCustom by every Send and Query method below.
        /// </summary>
        private const int CUSTOM_SEABORNE_TRADE_SEND = 140;

        /// <summary>
        /// Decoded form of one SC_TRADE_HOUSE_SUB_MSG_QUERY_INFO reply for a single source trade
        /// house. OnTradeMsgHandler builds a fresh instance per reply and stores it in tradeInfoDic
        /// under srcTradeID.
        /// </summary>
        public class TradeInfoArrData
        {
            /// <summary>
            /// One destination offer. Its fields come from the wire or, for an offer rebuilt
            /// locally, from the task record. srcTradeID is always copied from the enclosing
            /// reply's header rather than read per offer.
            /// </summary>
            public class TradeInfo
            {
                public string taskUID = string.Empty;
                public int targetTradeID;
                public int srcTradeID;
                public int buyPrice;
                public int purchasePrice;
                public int capacity;
                public int remainCount;
                public int completedCount;
                public ColorType colorType;
                public bool othersCantReceive;
            }
            /// <summary>
            /// Cast directly from an int in each offer. Members are 0 to 3 in declaration order; a
            /// number outside that range still casts without error but matches no named member.
            /// </summary>
            public enum ColorType
            {
                White,
                Green,
                Blue,
                Purple,
            }
            /// <summary>
            /// dailyTradeCount through dstTradeInfoCount are the five header ints of the reply,
            /// read in field order.
            /// </summary>
            public int dailyTradeCount;
            public int maxTradeCount;
            public int srcTradeID;
            public int srcPurchasePrice;
            /// <summary>
            /// Count of offers the server sent. tradeInfoList can hold one more than this when a
            /// recorded task's target was missing from the reply and was appended locally.
            /// </summary>
            public int dstTradeInfoCount;
            // 事件任务
            public long taskBeginTime;
            public List<TradeInfo> tradeInfoList = new List<TradeInfo>();
            /// <summary>
            /// armyUID, taskBeginTime and taskState are filled only when the reply's trailing flag
            /// equals 1. Otherwise they keep the empty string, 0 and TH_TASK_STATE_NULL.
            /// </summary>
            public string armyUID = string.Empty;
            public TaskState taskState;
        }

        /// <summary>
        /// Decoded form of the domestic (inner city) trade reply. A single instance lives in
        /// mInnerTradeData, and later replies update it in place rather than rebuilding it.
        /// </summary>
        public class InnerTradeData
        {
            /// <summary>
            /// 国内贸易信仰道具类型
            /// </summary>
            public enum PubPropType
            {
                /// <summary>
                /// Cast from the fourth-from-last reply entry; members are 0 to 3 in order.
                /// </summary>
                One,
                Two,
                Three,
                Four
            }
            /// <summary>
            /// completeCount, maxCount, syncCount and tradeCount come from the first four payload
            /// ints after the sub-type, in that order. tradeCount also fixes how many per-trade
            /// triples follow and the final length of perDataList.
            /// </summary>
            public int completeCount;
            public int maxCount;
            public int syncCount;
            public int tradeCount;
            public List<InnerPerTradeData> perDataList;
            /// <summary>
            /// The pubProp fields and nickName are read from the last four reply entries by
            /// position from the end, not from the running offset. They therefore stay in place
            /// however many per-trade entries precede them.
            /// </summary>
            public PubPropType pubPropType;
            public int pubPropSuperRegionID;
            public int pubPropTradeID;
            public string nickName;
            /// <summary>
            /// Only the constructor sizes perDataList, using tradeCount as its initial capacity.
            /// The list starts empty and OnTradeMsgHandler appends the entries. A negative
            /// tradeCount makes the List constructor throw ArgumentOutOfRangeException.
            /// </summary>
            public InnerTradeData(int compleCount
                , int mCount
                , int synCount
                , int tradCount)
            {
                completeCount = compleCount;
                maxCount = mCount;
                syncCount = synCount;
                tradeCount = tradCount;
                perDataList = new List<InnerPerTradeData>(tradeCount);
            }

            /// <summary>
            /// One domestic trade-house entry. tradeID, remainCount and maxCount come from the
            /// wire. xmlInfo, visible and bHighlight are derived from the trade-house table and the
            /// world map, but only when the table has a row for tradeID.
            /// </summary>
            public class InnerPerTradeData
            {
                public int tradeID;
                public int remainCount;
                public int maxCount;
                public DTradeHouseBaseDataInfo xmlInfo;
                public bool visible;
                public bool bHighlight;
            }
        }

        /// <summary>
        /// Request sub-types, written as the first int of every outgoing VarStore. Unassigned
        /// members continue from the previous value, so ACCECT_TASK through STOP_SELECT_REWARD are
        /// 1 to 6. The explicit values 8, 10 to 12 and 20 to 21 leave gaps between them.
        /// </summary>
        public enum SeaborneTradeC2S : int
        {
            CS_TRADE_HOUSE_SUB_MSG_QUERY_INFO = 0x0,	// 查询交易站信息
            CS_TRADE_HOUSE_SUB_MSG_ACCECT_TASK,				// 接受任务 
            CS_TRADE_HOUSE_SUB_MSG_SUBMIT_TASK,				// 提交任务 
            CS_TRADE_HOUSE_SUB_MSG_BUY_ITEM,					// 转入资源
            CS_TRADE_HOUSE_SUB_MSG_CANEL_BUY,				// 撤销转入 
            CS_TRADE_HOUSE_SUB_MSG_SELECT_REWARD,			// 推荐一个品质更高的奖励
            CS_TRADE_HOUSE_SUB_MSG_STOP_SELECT_REWARD,	// 等待玩家确认推荐 2013-12-08
            CS_TRADE_HOUSE_SUB_MSG_QUERY_INNER_CITY = 0x8,  // 国内贸易查询
            CS_TRADE_HOUSE_SUB_MSG_GET_NEW_TASK_ID = 10,
            CS_TRADE_HOUSE_SUB_MSG_ACCEPT_NEW_TASK_ID = 11,
            CS_TRADE_HOUSE_SUB_MSG_SAVE_NEW_TASK_ID = 12,
            CS_TRADE_HOUSE_SUB_MSG_QUERY_EXCHANGE_INFO = 20, // 兑换信息查询
            CS_TRADE_HOUSE_SUB_MSG_EXCHANGE_ID = 21, // 点数兑换
        };

        /// <summary>
        /// Reply sub-types, read at index 2 of each incoming VarStore. Values 0 to 4 line up name
        /// for name with the request enum. Here 5 and 6 are OBTAIN_REWARD and DEL_TASK, whereas in
        /// SeaborneTradeC2S they are SELECT_REWARD and STOP_SELECT_REWARD.
        /// </summary>
        public enum SeaborneTradeS2C : int
        {
            SC_TRADE_HOUSE_SUB_MSG_QUERY_INFO= 0x0,	// 查询交易站信息
            SC_TRADE_HOUSE_SUB_MSG_ACCECT_TASK,				// 等待玩家确认接受任务
            SC_TRADE_HOUSE_SUB_MSG_SUBMIT_TASK,				// 等待玩家确认提交任务
            SC_TRADE_HOUSE_SUB_MSG_BUY_ITEM,					// 等待玩家确认转入
            SC_TRADE_HOUSE_SUB_MSG_CANEL_BUY,				// 等待玩家确认转出（商铺资源不够就必须撤销全部转入）
            SC_TRADE_HOUSE_SUB_MSG_OBTAIN_REWARD,			// 领取奖励
            SC_TRADE_HOUSE_SUB_MSG_DEL_TASK,					// 删除任务（放弃当前任务，第二天刷新）
            SC_TRADE_HOUSE_SUB_MSG_QUERY_INNER_CITY_RET = 0x8,  // 国内贸易查询
            SC_TRADE_HOUSE_SUB_MSG_GET_NEW_TASK_ID = 10,
            SC_TRADE_HOUSE_SUB_MSG_ACCEPT_NEW_TASK_ID = 11,
            SC_TRADE_HOUSE_SUB_MSG_SAVE_NEW_TASK_ID = 12,
            SC_TRADE_HOUSE_SUB_MSG_QUERY_EXCHANGE_INFO = 20, // 兑换信息查询
            SC_TRADE_HOUSE_SUB_MSG_EXCHANGE_ID = 21, // 点数兑换
        };
        public enum SC_TRADE_HOUSE_SUB_MSG_GET_NEW_TASK_IDState
        {
            Success,
            AcceptOnlyOneTask,
            AllDone
        };

        /// <summary>
        /// The four records are created in Create, queried in Start, cleared in Stop, and destroyed
        /// and nulled in Destroy. Each of those lifecycle methods checks for null first, so Start
        /// or Stop after Destroy skips them.
        /// </summary>
        public TradeHouseExchangeRecord mTradeHouseExchangeRecord { get; private set; }
        public TradeHousePlayerExchangedRecord mTradeHousePlayerExchangedRecord { get; private set; }
        public TradeHouseNewTaskUIDRec mTradeHouseNewTaskUIDRec { get; private set; }
        public TradeHouseTaskRecord tradeHouseTaskRecord { get; private set; }
        //记录了当前可以出发的海贸数据
        public Dictionary<int, TradeInfoArrData> tradeInfoDic { get; private set; }
        //国内海贸
        public InnerTradeData mInnerTradeData { get; private set;}
        /// <summary>
        /// Allocates tradeInfoDic and the four records only when the base service creates
        /// successfully. mInnerTradeData is left null and first appears when an inner-city reply
        /// arrives.
        /// </summary>
        public override bool Create()
        {
            if (base.Create())
            {
                tradeInfoDic = new Dictionary<int, TradeInfoArrData>();
                this.tradeHouseTaskRecord = new TradeHouseTaskRecord();
                this.mTradeHouseNewTaskUIDRec = new TradeHouseNewTaskUIDRec();
                this.mTradeHouseExchangeRecord = new TradeHouseExchangeRecord();
                this.mTradeHousePlayerExchangedRecord = new TradeHousePlayerExchangedRecord();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Subscribes to scene switches and registers OnTradeMsgHandler for
        /// CUSTOM_SEABORNE_TRADE_RECV, then asks each existing record to query its data. No
        /// trade-house request is sent here, so tradeInfoDic only fills once a Query method is
        /// called.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                API.Event.Add(EventDefine.Scene_Switch, OnSwitchScene);
                //海贸相关
                API.Recived.RegistCustomCallback(CUSTOM_SEABORNE_TRADE_RECV, OnTradeMsgHandler);
                if(this.tradeHouseTaskRecord != null)
                {
                    this.tradeHouseTaskRecord.QueryData();
                }
                if (this.mTradeHouseNewTaskUIDRec != null)
                {
                    this.mTradeHouseNewTaskUIDRec.QueryData();
                }
                if (this.mTradeHouseExchangeRecord != null)
                {
                    this.mTradeHouseExchangeRecord.QueryData();
                }
                if (this.mTradeHousePlayerExchangedRecord != null)
                {
                    this.mTradeHousePlayerExchangedRecord.QueryData();
                }

                
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reverses Start by removing the scene handler and the receive callback, then clears the
        /// records. tradeInfoDic and mInnerTradeData are not touched, so cached replies survive a
        /// Stop and a later Start.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                API.Event.Remove(EventDefine.Scene_Switch, OnSwitchScene);

                API.Recived.UnRegistCustomCallback(CUSTOM_SEABORNE_TRADE_RECV, OnTradeMsgHandler);
                if (this.tradeHouseTaskRecord != null)
                {
                    this.tradeHouseTaskRecord.Clear();
                }
                if (this.mTradeHouseNewTaskUIDRec != null)
                {
                    this.mTradeHouseNewTaskUIDRec.Clear();
                }
                if (this.mTradeHouseExchangeRecord != null)
                {
                    this.mTradeHouseExchangeRecord.Clear();
                }
                if (this.mTradeHousePlayerExchangedRecord != null)
                {
                    this.mTradeHousePlayerExchangedRecord.Clear();
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Releases what Create allocated and leaves every field null. It does not remove the scene
        /// handler or the receive callback; only Stop does that.
        /// </summary>
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                if(tradeInfoDic != null)
                {
                    tradeInfoDic.Clear();
                    tradeInfoDic = null;
                }
                if(this.tradeHouseTaskRecord != null)
                {
                    this.tradeHouseTaskRecord.Destory();
                    this.tradeHouseTaskRecord = null;
                }
                if (this.mTradeHouseNewTaskUIDRec != null)
                {
                    this.mTradeHouseNewTaskUIDRec.Destory();
                    this.mTradeHouseNewTaskUIDRec = null;
                }
                if (this.mTradeHouseExchangeRecord != null)
                {
                    this.mTradeHouseExchangeRecord.Destory();
                    this.mTradeHouseExchangeRecord = null;
                }
                if (this.mTradeHousePlayerExchangedRecord != null)
                {
                    this.mTradeHousePlayerExchangedRecord.Destory();
                    this.mTradeHousePlayerExchangedRecord = null;
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Once the base reset succeeds, Stop followed by Start(null) removes and re-adds both
        /// handlers, so neither ends up registered twice. It also clears the records before they
        /// query again.
        /// </summary>
        public override bool Reset()
        {
            if (base.Reset())
            {
                Stop();
                Start(null);
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// The first int in the event data is the new SceneType. Entering the main city may request
        /// inner-trade data. Returning to login, the main scene or character creation drops the
        /// cached inner-trade data.
        /// </summary>
        void OnSwitchScene(ObjectEvent oEvent)
        {
            VarStore Varargs = oEvent.data;
            if (Varargs != null)
            {
                switch ((SceneManager.SceneType)Varargs.GetInt(0))
                {
                    case SceneManager.SceneType.MainCityScene:
                        {
                            // When TradeShipyardLevelUpCap is 300 or below, no request is sent and
                            // mInnerTradeData keeps whatever it held before.
                            if (API.Role.TradeShipyardLevelUpCap > 300)
                            {
                                QueryInnerTrade();
                            }
                        }
                        break;
                    case SceneManager.SceneType.LoginScene:
                    case SceneManager.SceneType.MainScene:
                    case SceneManager.SceneType.CreatScene:
                        {
                            // Nulling mInnerTradeData makes the next inner-city reply go through
                            // the constructor, rebuilding the counts and list instead of updating
                            // the old instance. An instance whose perDataList is already null is
                            // left in place.
                            if (mInnerTradeData != null && mInnerTradeData.perDataList != null)
                            {
                                mInnerTradeData.perDataList.Clear();
                                mInnerTradeData.perDataList = null;
                                mInnerTradeData = null;
                            }
                        }
                        break;
                }
            }  
        }
		
		/// <summary>
        /// 收到服务器回应
        /// </summary>
        /// <param name="args"></param>
        void OnTradeMsgHandler(VarStore args)
        {
            // The handler starts at index 2, where the reply sub-type sits, and skips indices 0
            // and 1. offset then advances by one per field read, so each case must read fields in
            // exactly the order they were written; one read out of order shifts every later field.
            int offset = 2;
            SeaborneTradeS2C subType = (SeaborneTradeS2C)args.GetInt(offset++);
            switch (subType)
            {
                // Inner-city reply layout: four ints (completeCount, maxCount, syncCount,
                // tradeCount), then tradeCount triples of tradeID, remainCount and maxCount, then
                // four trailing entries. For tradeCount 2, the header is at indices 3 to 6 and the
                // triples at 7 to 12.
                case SeaborneTradeS2C.SC_TRADE_HOUSE_SUB_MSG_QUERY_INNER_CITY_RET:
                    // The first reply creates the instance. Later ones overwrite the four counts
                    // in place and keep the existing perDataList so its entries can be reused
                    // below.
                    if (mInnerTradeData == null)
                    {
                        mInnerTradeData = new InnerTradeData(args.GetInt(offset++), args.GetInt(offset++), args.GetInt(offset++), args.GetInt(offset++));
                    }
                    else
                    {
                        mInnerTradeData.completeCount = args.GetInt(offset++);
                        mInnerTradeData.maxCount = args.GetInt(offset++);
                        mInnerTradeData.syncCount = args.GetInt(offset++);
                        mInnerTradeData.tradeCount = args.GetInt(offset++);
                    }
                    // These trailing fields are located from GetCount(), independent of offset.
                    // Count-4 is the prop type, Count-3 the super-region ID, Count-2 the
                    // highlighted trade ID, and Count-1 the nickname, read as a wide string.
                    mInnerTradeData.pubPropType = (InnerTradeData.PubPropType)args.GetInt(args.GetCount() - 4);
                    mInnerTradeData.pubPropSuperRegionID = args.GetInt(args.GetCount() - 3);
                    mInnerTradeData.pubPropTradeID = args.GetInt(args.GetCount() - 2);
                    mInnerTradeData.nickName = args.GetWideStr(args.GetCount() - 1);
                    // The trade-house table supplies a position for each trade ID. If the
                    // serializer is unavailable, the wire fields are still stored but xmlInfo,
                    // visible and bHighlight are not updated.
                    DTradeHouseBaseDataSer baseDataSer = API.Serial.GetXmlSerializer<DTradeHouseBaseDataSer>(string.Empty);
                    InnerTradeData.InnerPerTradeData perTradeData = null;
                    // Entries are reused by index and appended only when the list is shorter than
                    // tradeCount. A reused entry whose trade ID has no table row keeps the
                    // xmlInfo, visible and bHighlight set by an earlier reply.
                    for (int i = 0; i < mInnerTradeData.tradeCount; ++i)
                    {
                        if (i < mInnerTradeData.perDataList.Count)
                        {
                            perTradeData = mInnerTradeData.perDataList[i];
                        }
                        else
                        {
                            perTradeData = new InnerTradeData.InnerPerTradeData();
                            mInnerTradeData.perDataList.Add(perTradeData);
                        }
                        perTradeData.tradeID = args.GetInt(offset++);
                        perTradeData.remainCount = args.GetInt(offset++);
                        perTradeData.maxCount = args.GetInt(offset++);
                        if (baseDataSer != null)
                        {
                            DTradeHouseBaseDataInfo perDataInfo = baseDataSer.GetByTradeID(perTradeData.tradeID);
                            if (perDataInfo != null)
                            {
                                perTradeData.xmlInfo = perDataInfo;
                                // visible takes the result of WorldMapManager.bFogWarTile at the
                                // trade house's PosX/PosZ tile.
                                perTradeData.visible = WorldMapManager.Instance.bFogWarTile(perDataInfo.PosX, perDataInfo.PosZ);
                                bool bHigh = false;
                                // An entry is highlighted if any of three checks passes, tested in
                                // order: its trade ID equals pubPropTradeID, its province matches
                                // pubPropSuperRegionID, or its city name equals nickName.
                                if (mInnerTradeData.pubPropTradeID == perTradeData.tradeID)
                                {
                                    bHigh = true;
                                }
                                else
                                {
                                    // The do/while(false) runs exactly once; it exists so that
                                    // break can skip the nickname check after a province match.
                                    do
                                    {
                                        Area area = WorldMapManager.Instance.GetArea(perDataInfo.PosX, perDataInfo.PosZ);

                                        if (area != null)
                                        {
                                            int provinceID = WorldMapManager.Instance.GetRegionProvinceId(area.index);
                                            // Integer division lets either the full province ID or
                                            // its thousands part match. Province 12034 gives 12034
                                            // / 1000 = 12, so a pubPropSuperRegionID of 12 or
                                            // 12034 both highlight it.
                                            if (provinceID / 1000 == mInnerTradeData.pubPropSuperRegionID || provinceID == mInnerTradeData.pubPropSuperRegionID)
                                            {
                                                bHigh = true;
                                                break;
                                            }
                                        }

                                        // Reached when no area exists at the tile or the province
                                        // did not match. The nickname test applies only when
                                        // nickName has content.
                                        if (string.IsNullOrEmpty(mInnerTradeData.nickName) == false && mInnerTradeData.nickName == WorldMapManager.Instance.GetRegionCityName2(perDataInfo.PosX, perDataInfo.PosZ))
                                        {
                                            bHigh = true;
                                        }
                                    } while (false);
                                }
                                
                                perTradeData.bHighlight = bHigh;
                            }
                        }
                    }
                    // Trims surplus entries left by a longer earlier reply. With five entries and
                    // tradeCount 3, RemoveAt(3) runs twice, leaving three; a tradeCount of 0
                    // empties the list.
                    while (mInnerTradeData.perDataList.Count > mInnerTradeData.tradeCount)
                    {
                        mInnerTradeData.perDataList.RemoveAt(mInnerTradeData.tradeCount);
                    }
                    
                    // The panel is refreshed only when the UI service returns one; the data stays
                    // cached in mInnerTradeData either way.
                    SeaborneTradePanelService sTradePanelService = API.UIService.Get<SeaborneTradePanelService>();
                    if (sTradePanelService != null)
                    {
                        sTradePanelService.UpdateUI();
                    }
                        break;
                // Offer list for one source trade house: five header ints, then dstTradeInfoCount
                // offers, then a flag int. When the flag equals 1, it is followed by an army UID,
                // a 64-bit begin time and a task state.
                case SeaborneTradeS2C.SC_TRADE_HOUSE_SUB_MSG_QUERY_INFO:
                    {
                        // A new object is built for each reply, so the previous tradeInfoDic entry
                        // for this source is replaced, not merged.
                        TradeInfoArrData stResponse = new TradeInfoArrData();
                        
                        stResponse.dailyTradeCount = args.GetInt(offset++);
                        stResponse.maxTradeCount = args.GetInt(offset++);
                        stResponse.srcTradeID = args.GetInt(offset++);
                        stResponse.srcPurchasePrice = args.GetInt(offset++);
                        stResponse.dstTradeInfoCount = args.GetInt(offset++);
                        // Looks up a locally recorded task for this source, so the loop below can
                        // tell whether the server still lists that task's target.
                        TradeHouseTaskData taskData = this.tradeHouseTaskRecord.GetDataBySourceTradeUID(stResponse.srcTradeID);
                        bool foundTaskDatInfo = false;
                        for (int i = 0; i < stResponse.dstTradeInfoCount; ++i)
                        {
                            TradeInfoArrData.TradeInfo tradeInfo = new TradeInfoArrData.TradeInfo();
                            // Each offer is one string followed by seven ints. srcTradeID is not
                            // sent per offer and is taken from the header instead.
                            tradeInfo.taskUID = args.GetString(offset++);
                            tradeInfo.targetTradeID = args.GetInt(offset++);
                            tradeInfo.srcTradeID = stResponse.srcTradeID;
                            tradeInfo.buyPrice = args.GetInt(offset++);
                            tradeInfo.purchasePrice = args.GetInt(offset++);
                            tradeInfo.capacity = args.GetInt(offset++);
                            tradeInfo.remainCount = args.GetInt(offset++);
                            tradeInfo.completedCount = args.GetInt(offset++);
                            tradeInfo.colorType = (TradeInfoArrData.ColorType)args.GetInt(offset++);
                            // This only notes a match; the offer itself is added unchanged either
                            // way.
                            if(taskData != null && taskData.TargetTradeID == tradeInfo.targetTradeID)
                            {
                                foundTaskDatInfo = true;
                            }
                            stResponse.tradeInfoList.Add(tradeInfo);
                        }
                        // When a recorded task exists but no offer has its target, an offer is
                        // rebuilt from the record so the list still shows it. remainCount is set
                        // to 0 and completedCount to 5, and colorType stays White.
                        if (!foundTaskDatInfo && taskData != null)
                        {
                            TradeInfoArrData.TradeInfo tradeInfo = new TradeInfoArrData.TradeInfo();
                            tradeInfo.taskUID = taskData.TaskUID;
                            tradeInfo.targetTradeID = taskData.TargetTradeID;
                            tradeInfo.srcTradeID = stResponse.srcTradeID;
                            tradeInfo.buyPrice = taskData.TaskSrcBuyPrice;
                            tradeInfo.purchasePrice = taskData.TargetSalePrice;
                            tradeInfo.capacity = taskData.TaskShopCap;
                            tradeInfo.remainCount = 0;
                            tradeInfo.completedCount = 5;
                            stResponse.tradeInfoList.Add(tradeInfo);
                        }
                        // Add-or-replace keyed by srcTradeID. The object is stored before the task
                        // tail is parsed, but the dictionary holds the same reference, so the
                        // fields set below are visible through it as well.
                        if (!this.tradeInfoDic.ContainsKey(stResponse.srcTradeID))
                        {
                            this.tradeInfoDic.Add(stResponse.srcTradeID, stResponse);
                        }
                        else
                        {
                            this.tradeInfoDic[stResponse.srcTradeID] = stResponse;
                        }
                        // Any value other than 1 means no task tail follows, and the task fields
                        // keep their defaults.
                        bool bTask = args.GetInt(offset++) == 1 ? true : false;
                        if (bTask)
                        {
                            stResponse.armyUID = args.GetString(offset++);
                            stResponse.taskBeginTime = args.GetInt64(offset++);
                            stResponse.taskState = (TaskState)args.GetInt(offset++);
                        }
                        
                        // Both panels receive the same instance that tradeInfoDic holds, so any
                        // change a panel makes to it also shows in the cache.
                        BoursePanelService boursePanelService = API.UIService.Get<BoursePanelService>();
                        if (boursePanelService != null)
                        {
                            boursePanelService.ReceiveTradeInfo(stResponse);
                        }
                        EquipLotteryPanelService equipLotteryPanelService = API.UIService.Get<EquipLotteryPanelService>();
                        if(equipLotteryPanelService != null)
                        {
                            equipLotteryPanelService.ReceiveTradeInfo(stResponse);
                        }
                    }
                    break;
                // Accept-task reply: a task UID, an army UID and a status int. The march is
                // dispatched only when the status equals 1, the task is in the local record, the
                // army is known to ArmyInfoService and the task's target has a table row. Any
                // failed lookup ends the case with no further action.
                case SeaborneTradeS2C.SC_TRADE_HOUSE_SUB_MSG_ACCECT_TASK:
                    {
                        string taskUID = args.GetString(offset++);
                        string armyUID = args.GetString(offset++);
                        int nError = args.GetInt(offset++);
                        if (nError == 1)
                        {
                            if(this.tradeHouseTaskRecord != null)
                            {
                                DTradeHouseBaseDataSer tradeHouseBaseDataSer = API.Serial.GetXmlSerializer<DTradeHouseBaseDataSer>(string.Empty);
                                TradeHouseTaskData taskData = this.tradeHouseTaskRecord.GetDataByTaskUID(taskUID);
                                ArmyInfoService armyInfoService = API.DataService.Get<ArmyInfoService>();
                                if(armyInfoService != null && taskData != null && tradeHouseBaseDataSer != null)
                                {
                                    DTradeHouseBaseDataInfo tradeHouseBaseDataInfo = tradeHouseBaseDataSer.GetByTradeID(taskData.TargetTradeID);
                                    ArmyInfo armyInfo = armyInfoService.GetArmyInfoByUID(armyUID);
                                    if(armyInfo != null && tradeHouseBaseDataInfo != null)
                                    {
                                        IntVector2 srcPos = new IntVector2(armyInfo.nCurPosX, armyInfo.nCurPosY);
                                        IntVector2 destPos = new IntVector2(tradeHouseBaseDataInfo.PosX, tradeHouseBaseDataInfo.PosZ);
                                        long leftLength = 0;
                                        List<IntVector2> path = new List<IntVector2>();

                                        // Travel time here uses the army's own Speed, whereas
                                        // SendReceiveTaskData checks the route with a fixed speed
                                        // of 100. A result below 1 abandons the dispatch with no
                                        // message to the player.
                                        int remainTime = FighterHelper.Instance.GetReachTime(srcPos, destPos, MarchType.PURPOSE_TYPE_TRADE_SRC_TO_DST, armyInfo.Speed, ref leftLength, ref path);
                                        if(remainTime < 1)
                                        {
                                            return;
                                        }

                                        // Arguments for ChooseArmyLogicWorldMap, in the order 18,
                                        // false, true, target x, target y. The trade house's PosX
                                        // and PosZ serve as the target's x and y.
                                        VarStore varstore = VarStore.CreateVarStore();
                                        varstore.AddInt(18);
                                        varstore.AddBool(false);
                                        varstore.AddBool(true);
                                        varstore.AddInt(destPos.x);
                                        varstore.AddInt(destPos.y);
                                        ChooseArmyLogicWorldMap worldMapChooseArmyLogic = new ChooseArmyLogicWorldMap(varstore);
                                        // The army item carries the travel time, remaining length
                                        // and path just produced by GetReachTime, so the march
                                        // sent follows the route that was checked.
                                        ArmyItem armyItem = new ArmyItem(armyInfo, remainTime, leftLength, path, destPos, worldMapChooseArmyLogic);
                                        VarStore varstore2 = VarStore.CreateVarStore();
                                        varstore2.AddObject(armyItem);
                                        varstore2.AddInt(18);
                                        varstore2.AddInt(1);

                                        // The temporary logic object is created only for this
                                        // single send and is destroyed right after it, before any
                                        // panels close.
                                        worldMapChooseArmyLogic.OnSendChooseArmy(varstore2);

                                        worldMapChooseArmyLogic.Destroy();
                                        // Each panel is closed only if its state is running, so
                                        // this works whichever of them the player had open.
                                        if (API.UIService.StateRunning<BoursePanelService>())
                                        {
                                            API.UIService.Close<BoursePanelService>();
                                        }
                                        if (API.UIService.StateRunning<ChooseArmySurePanelService>())
                                        {
                                            API.UIService.Close<ChooseArmySurePanelService>();
                                        }
                                        if (API.UIService.StateRunning<CDialogPanelService>())
                                        {
                                            API.UIService.Close<CDialogPanelService>();
                                        }
                                    }
                                }
                            }
                        }
                    }
                    break;
                case SeaborneTradeS2C.SC_TRADE_HOUSE_SUB_MSG_SUBMIT_TASK:
                    {
                        string taskUID = args.GetString(offset++);
                        string armyUID = args.GetString(offset++);
                        int nError = args.GetInt(offset++);
                    }
                    break;
                case SeaborneTradeS2C.SC_TRADE_HOUSE_SUB_MSG_OBTAIN_REWARD:
                    {
                        int srcTradeID = args.GetInt(offset++);
                        string taskUID = args.GetString(offset++);
                        int nError = args.GetInt(offset++);
                    }
                    break;
                // Delete-task reply: a status of 1 closes the repay panel; any other status leaves
                // the UI as it is.
                case SeaborneTradeS2C.SC_TRADE_HOUSE_SUB_MSG_DEL_TASK:
                    {
                        int srcTradeID = args.GetInt(offset++);
                        string taskUID = args.GetString(offset++);
                        int nError = args.GetInt(offset++);
                        if(nError == 1)
                        {
                            API.UIService.Close<BourseRepayPanelService>();
                        }
                    }
                    break;
                // The exchange query and exchange result share one layout: a trade ID, a count,
                // then that many items. TradeExchangeItemData parses each item itself, advancing
                // offset through the ref parameter.
                case SeaborneTradeS2C.SC_TRADE_HOUSE_SUB_MSG_QUERY_EXCHANGE_INFO://兑换信息
                case SeaborneTradeS2C.SC_TRADE_HOUSE_SUB_MSG_EXCHANGE_ID://点数兑换
                    {
                        int tradeId = args.GetInt(offset++);
                        int cnt = args.GetInt(offset++);
                        List<TradeExchangeItemData> listData = new List<TradeExchangeItemData>();
                        // The loop stops at the count or when offset reaches the end of the reply,
                        // whichever comes first. A count larger than the data therefore stops
                        // before starting an item past the last entry.
                        for (int i = 0; i < cnt && offset < args.GetCount(); ++i)
                        {
                            listData.Add(new TradeExchangeItemData(tradeId, args, ref offset));
                        }
                        // The list is delivered only while the exchange panel is running;
                        // otherwise it is discarded once the handler returns.
                        if(API.UIService.StateRunning<TradeExchangePanelService>())
                        {
                            API.UIService.Get<TradeExchangePanelService>().RefreshExchangeList(listData);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// 开始贸易
        /// </summary>
        /// <param name="srcTradeID"></param>
        /// <param name="targetTradeID"></param>
        /// <param name="taskUID"></param>
        /// <param name="armyInfo">出发的部队</param>
        public void SendReceiveTaskData(int srcTradeID, int targetTradeID, string taskUID, ArmyInfo armyInfo)
        {
            // Validates locally before sending. The table must hold both trade IDs, the army must
            // be non-null, and the route from the army's tile to the target house must take at
            // least 1 time unit at the fixed speed 100. A blocked route shows the
            // ChooseArmyPanel_PathBlock text and sends nothing. targetTradeID serves only this
            // check; the request itself carries the source ID, task UID and army UID.
            DTradeHouseBaseDataSer tradeHouseBaseDataSer = API.Serial.GetXmlSerializer<DTradeHouseBaseDataSer>(string.Empty);
            if(tradeHouseBaseDataSer == null || armyInfo == null)
            {
                return;
            }

            DTradeHouseBaseDataInfo tradeHouseBaseDataInfo = tradeHouseBaseDataSer.GetByTradeID(srcTradeID);
            DTradeHouseBaseDataInfo tradeHouseBaseDataInfo2 = tradeHouseBaseDataSer.GetByTradeID(targetTradeID);
            if (tradeHouseBaseDataInfo == null || tradeHouseBaseDataInfo2 == null)
            {
                return;
            }
            
            IntVector2 srcPos = new IntVector2(armyInfo.nCurPosX, armyInfo.nCurPosY);
            IntVector2 destPos = new IntVector2(tradeHouseBaseDataInfo2.PosX, tradeHouseBaseDataInfo2.PosZ);
            long leftLength = 0;
            List<IntVector2> path = new List<IntVector2>();
            const float SEABORNE_SPEED_DEFAULT = 100;   //固定运商船速度
            int remainTime = FighterHelper.Instance.GetReachTime(srcPos, destPos, MarchType.PURPOSE_TYPE_TRADE_SRC_TO_DST, SEABORNE_SPEED_DEFAULT, ref leftLength, ref path);
            if (remainTime < 1)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("ChooseArmyPanel_PathBlock"), SystemType.Text, false);
                return;
            }

            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)SeaborneTradeC2S.CS_TRADE_HOUSE_SUB_MSG_ACCECT_TASK);
            varStore.AddInt(srcTradeID);
            varStore.AddString(taskUID);
            varStore.AddString(armyInfo.strUID);
            Helper.Net.SendCustom(CUSTOM_SEABORNE_TRADE_SEND, varStore);
        }

        /// <summary>
        /// Sends sub-type 3, the same value as CS_TRADE_HOUSE_SUB_MSG_BUY_ITEM, with the target
        /// trade ID, task UID and army UID. No local state changes until a reply arrives.
        /// </summary>
        public void SendRepay(int targetTradeID, string taskUID, string armyUID)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(3);
            varStore.AddInt(targetTradeID);
            varStore.AddString(taskUID);
            varStore.AddString(armyUID);
            Helper.Net.SendCustom(CUSTOM_SEABORNE_TRADE_SEND, varStore);
        }
        /// <summary>
        /// Same layout as SendRepay, with sub-type 4, the value of
        /// CS_TRADE_HOUSE_SUB_MSG_CANEL_BUY.
        /// </summary>
        public void SendGiveupRepay(int targetTradeID, string taskUID, string armyUID)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(4);
            varStore.AddInt(targetTradeID);
            varStore.AddString(taskUID);
            varStore.AddString(armyUID);
            Helper.Net.SendCustom(CUSTOM_SEABORNE_TRADE_SEND, varStore);
        }

        /// <summary>
        /// Uses the named SUBMIT_TASK sub-type, value 2, with the same argument order as the other
        /// task requests.
        /// </summary>
        public void SendSubmitReward(int srcTradeID, string taskUID, string armyUID)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)SeaborneTradeC2S.CS_TRADE_HOUSE_SUB_MSG_SUBMIT_TASK);
            varStore.AddInt(srcTradeID);
            varStore.AddString(taskUID);
            varStore.AddString(armyUID);
            Helper.Net.SendCustom(CUSTOM_SEABORNE_TRADE_SEND, varStore);
        }

        /// <summary>
        /// Sub-type 5 equals CS_TRADE_HOUSE_SUB_MSG_SELECT_REWARD. The request carries the source
        /// ID, the task UID and the chosen slot, in that order.
        /// </summary>
        public void SendObtainReward(int srcTradeID, string taskUID, string armyUID, int slot)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(5);
            varStore.AddInt(srcTradeID);
            varStore.AddString(taskUID);
            varStore.AddInt(slot);
            Helper.Net.SendCustom(CUSTOM_SEABORNE_TRADE_SEND, varStore);
        }

        /// <summary>
        /// Sub-type 6 equals CS_TRADE_HOUSE_SUB_MSG_STOP_SELECT_REWARD. The reply sub-type with the
        /// same value, SC_TRADE_HOUSE_SUB_MSG_DEL_TASK, is handled above.
        /// </summary>
        public void SendDelTask(int srcTradeID, string taskUID)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(6);
            varStore.AddInt(srcTradeID);
            varStore.AddString(taskUID);
            Helper.Net.SendCustom(CUSTOM_SEABORNE_TRADE_SEND, varStore);
        }
        /// <summary>
        /// 查询海贸信息包
        /// //城市查询海贸 的时候传入城市所在的交易站ID
        /// 我的世界查询的时候用0
        /// </summary>
        public void QueryTradeInfo(int srcTrade)
        {
            // The reply to this request replaces the tradeInfoDic entry for the source ID named in
            // the reply, and is passed to the bourse and equipment lottery panels.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)SeaborneTradeC2S.CS_TRADE_HOUSE_SUB_MSG_QUERY_INFO);
            varStore.AddInt(srcTrade);
            Helper.Net.SendCustom(CUSTOM_SEABORNE_TRADE_SEND, varStore);
        }
        /// <summary>
        /// 查询国内贸易信息
        /// </summary>
        public void QueryInnerTrade()
        {
            // Carries nothing beyond the sub-type. OnSwitchScene sends it on entering the main
            // city, and the reply updates mInnerTradeData and the trade panel.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)SeaborneTradeC2S.CS_TRADE_HOUSE_SUB_MSG_QUERY_INNER_CITY);
            Helper.Net.SendCustom(CUSTOM_SEABORNE_TRADE_SEND, varStore);
        }

        /// <summary>
        /// 点数兑换
        /// </summary>
        /// <param name="tradeID"></param>
        public void QueryTradeExchange(int tradeID)
        {
            // The reply sub-type with the same value, 20, delivers its item list to
            // TradeExchangePanelService, but only while that panel is running.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)SeaborneTradeC2S.CS_TRADE_HOUSE_SUB_MSG_QUERY_EXCHANGE_INFO);
            varStore.AddInt(tradeID);
            Helper.Net.SendCustom(CUSTOM_SEABORNE_TRADE_SEND, varStore);
        }

        /// <summary>
        /// row is sent as given. The reply with the same value, 21, uses the exchange query layout
        /// and refreshes the same panel list.
        /// </summary>
        public void SendDoTradeExchange(int tradeID, int row)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)SeaborneTradeC2S.CS_TRADE_HOUSE_SUB_MSG_EXCHANGE_ID);
            varStore.AddInt(tradeID);
            varStore.AddInt(row);
            Helper.Net.SendCustom(CUSTOM_SEABORNE_TRADE_SEND, varStore);
        }

        /// <summary>
        /// Task progress, cast from the int in the QUERY_INFO task tail. Members are numbered 0 to
        /// 8 in order, and TH_TASK_STATE_NONE is an alias of TH_TASK_STATE_NULL, so both compare
        /// equal to 0.
        /// </summary>
        public enum TaskState
        {
            TH_TASK_STATE_NULL,             // 不存在事件任务
            TH_TASK_STATE_SRC_TO_DST,       // 状态:从source城到达提交城路上（出发－）
            TH_TASK_STATE_NO_MONEY,         // 状态:玩家到达城市，商铺里没货（到达）
            TH_TASK_STATE_BUY_DONE,         // 状态:玩家收购完货物（收购）
            TH_TASK_STATE_DST_TO_SRC,       // 状态:从提交城返回上次城路上（提交－）
            TH_TASK_STATE_CAN_SUBMIT,       // 状态:提交城中，可以提交任务（提交）
            TH_TASK_STATE_CAN_GET_REWARD,   // 状态:选中奖励并提交确认
            TH_TASK_STATE_GETTED_REWARD,    // 状态:获得了随机奖励
            TH_TASK_STATE_COMPLETE,         // 已经完成
            TH_TASK_STATE_NONE = TH_TASK_STATE_NULL,
        }
    }
}
