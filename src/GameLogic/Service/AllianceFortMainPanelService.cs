/*
 * Drives the alliance fort main panel. When started with a fort's map coordinates, it shows the
 * AllianceFortMain panel and listens for its clicks. Each click sends a custom network request: a
 * sub-message id followed by the fort's X and Y. Server replies come back through the union and
 * fort callbacks registered in Create. Each reply is dispatched by the sub-id at index 2, read
 * field by field in order, and passed to the panel when the panel exists. Fort level, type,
 * upgrade time, the resource map and two values from the guild info event are kept in fields and
 * later packed into the store that opens the upgrade panel.
 */
using Civilization.Lanuch.SystemText;
using Civilization.Core.Event;

using System;
using System.Collections.Generic;
using Civilization.Core.Helpers;
using Civilization.Lanuch.Utils;
using Civilization.GameLogic.Event;
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.Serializer;


namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Create registers the network callbacks, Start opens and wires the panel, Stop unwires and
    /// hides it, and Destroy unregisters the callbacks and destroys the panel.
    /// </summary>
    public class AllianceFortMainPanelService : BaseService
    {
        // event
        public enum CS_SUB_MSG
        {
            /// <summary>
            /// These values are written as the first int of a request on the fort channel, so
            /// changing a number changes what is sent.
            /// </summary>
            CS_SUB_MSG_BUILD_FORT = 0,						        // 建造领地
            CS_SUB_MSG_DISTORY_FORT = 1,						        // 摧毁领地
            CS_SUB_MSG_FORT_LEVEL_UP = 5,					        //领地升级
            CS_SUB_MSG_FORT_LEVEL_INFO = 6,                         //领地升级数据
            CS_SUB_MSG_FORT_CANCEL_LEVELUP = 7,						//领地升级取消
        }

        /// <summary>
        /// Sub-ids for requests on the union channel; each query method here writes one of them,
        /// then X, then Y.
        /// </summary>
        public enum CS_SUB_MSG_UNION
        {
            CS_SUB_MSG_QUERY_ARMIES = 4,                                //进驻要塞军队
            CS_SUB_MSG_QUERY_RES = 5,                                 //要塞势力值资源明细
            CS_SUB_MSG_QUERY_LOG_REC = 7,                               //要塞日志
            CS_SUB_MSG_QUERY_TRANSARMY_COUNT = 8,                       //运送军队个数
            CS_SUB_MSG_REMOVE_TRANSFER = 9,                               //取消运送
            CS_SUB_MSG_QUERY_MY_ARMIES=10,//!< 查询某个玩家在联盟中的增援
        }


        /// <summary>
        /// OnFortHandler acts only on SC_SUB_MSG_FORT_LEVEL_INFO; a reply with any other id here
        /// passes through the switch with no effect.
        /// </summary>
        public enum SC_SUB_MSG
        {
            SC_SUB_MSG_BUILD_FORT = 0,						        // 建造领地
            SC_SUB_MSG_DESTORY_FORT = 4,						        // 摧毁领地
            SC_SUB_MSG_FORT_LEVEL_INFO = 6,						        // 领地升级信息
            SC_SUB_MSG_BUILD_RETREAT = 7,						    // 任务回城
        }

        /// <summary>
        /// OnUnionHandler handles QUERY_ARMIES, QUERY_RES, QUERY_LOG_REC and REMOVE_TRANSFER;
        /// replies carrying the other ids are ignored.
        /// </summary>
        public enum SC_SUB_MSG_UNION
        {
            SC_SUB_MSG_QUERY_ARMIES = 1,                    //进驻要塞军队
            SC_SUB_MSG_QUERY_RES = 2,                         //要塞势力值资源明细
            SC_SUB_MSG_UP_FORT = 3,                     //领地升级
            SC_SUB_MSG_QUERY_LOG_REC = 6,                   //要塞日志
            SC_SUB_MSG_TRANSARMY_COUNT = 7,                 //运送军队个数
            SC_SUB_MSG_REMOVE_TRANSFER = 8,                   //取消运送
            SC_SUB_MSG_QUERY_MY_ARMIES=9,//!<查看某个玩家在联盟中的增援  
        }

        /// <summary>
        /// Null before Start and after Destroy; every reply handler checks it, so a reply that
        /// arrives with no panel is read and then dropped.
        /// </summary>
        AllianceFortMain mPanel;
        /// <summary>
        /// Set from index 0 of the Start store and sent with every query to identify the fort,
        /// together with mnDataY from index 1.
        /// </summary>
        int mnDataX;
        int mnDataY;
        /// <summary>
        /// Level, type and upgrade time are written only by OmnLevelInfo and read by
        /// OnClickUpgrade; until a level-info reply arrives they stay at zero.
        /// </summary>
        int mnLevel;
        int mnType;
        long mUpgradeTime;
        /// <summary>
        /// Both values come from fixed positions in the guild info event and are only forwarded to
        /// the upgrade panel.
        /// </summary>
        int mnAllianceLevel;
        int mnAllianceOrder;
        /// <summary>
        /// Keyed by the resource type as an int. It is cleared in Start and on every resource
        /// reply, and if a type appears twice the first entry is kept.
        /// </summary>
        Dictionary<int, ResourceInfo> mResDic = new Dictionary<int, ResourceInfo>();
        public AllianceFortMainPanelService()
        {

        }

        public override bool Create()
        {
            if (base.Create())
            {
                // Both callbacks are registered only when base.Create succeeds; Destroy
                // unregisters these two.
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_UNION, OnUnionHandler);
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_FORT, OnFortHandler);
                API.Event.Add(EventDefine.SC_GUILD_GUILD_INFO, OnAllianceInfo);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The payload is the sub-id, X and Y; the reply returns as SC_SUB_MSG_QUERY_LOG_REC and is
        /// read by OnQueryLog. The event argument is not used.
        /// </summary>
        void QueryLogList(BubbleEventBase bEvent)
        {
            VarStore outInt = VarStore.CreateVarStore();
            outInt.AddInt((int)CS_SUB_MSG_UNION.CS_SUB_MSG_QUERY_LOG_REC);
            outInt.AddInt(mnDataX);
            outInt.AddInt(mnDataY);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_UNION, outInt);

        }

        /// <summary>
        /// A public way to refresh the army list from outside the panel; it passes null because
        /// QueryArmyList ignores its event.
        /// </summary>
        public void UpdateArmyList()
        {
            QueryArmyList(null);
        }

        /// <summary>
        /// The reply is read by OnQueryArmy. OnRemoveTransfer also calls this method, so removing a
        /// transfer refreshes the list.
        /// </summary>
        void QueryArmyList(BubbleEventBase bEvent)
        {
            VarStore outInt = VarStore.CreateVarStore();
            outInt.AddInt((int)CS_SUB_MSG_UNION.CS_SUB_MSG_QUERY_ARMIES);
            outInt.AddInt(mnDataX);
            outInt.AddInt(mnDataY);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_UNION, outInt);

        }

        /// <summary>
        /// The reply is read by OnQueryRes, which rebuilds mResDic before the upgrade panel can use
        /// it.
        /// </summary>
        void QueryResList(BubbleEventBase bEvent)
        {
            VarStore outInt = VarStore.CreateVarStore();
            outInt.AddInt((int)CS_SUB_MSG_UNION.CS_SUB_MSG_QUERY_RES);
            outInt.AddInt(mnDataX);
            outInt.AddInt(mnDataY);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_UNION, outInt);
        }

        void OnOpenLog(BubbleEventBase bEvent)
        {
            // Only a UIEvent is handled, and its data is passed unchanged as the log panel's start
            // argument; any other event type does nothing.
            UIEvent uiEvent = bEvent as UIEvent;
            if (uiEvent != null)
            {
                API.UIService.Open<AllianceBuildLogPanelService>(uiEvent.data);
            }
        }

        void OnClickCancelUpgrade(BubbleEventBase bEvent)
        {
            // Uses the fort channel instead of the union channel, with the same sub-id, X, Y
            // layout as the queries.
            VarStore outInt = VarStore.CreateVarStore();
            outInt.AddInt((int)CS_SUB_MSG.CS_SUB_MSG_FORT_CANCEL_LEVELUP);
            outInt.AddInt(mnDataX);
            outInt.AddInt(mnDataY);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_FORT, outInt);
        }


        /// <summary>
        /// Opens the upgrade panel only below the configured maximum level: with level 3 and a
        /// maximum of 5 it opens, and at level 5 it shows the max-level text instead. If the
        /// serializer is missing, nothing happens.
        /// </summary>
        void OnClickUpgrade(BubbleEventBase bEvent)
        {
            GuidBuildLevelConfSerializer serializer = API.Serial.GetSerializer<GuidBuildLevelConfSerializer>();
            if (serializer != null)
            {
                if (mnLevel < serializer.GetMaxLevel(mnType))
                {
                    // The receiver reads this store by position: a leading 1, X, Y, type, level, a
                    // 64-bit upgrade time, the resource dictionary, alliance level and alliance
                    // order. Reordering these lines changes what each index holds.
                    VarStore outInt = VarStore.CreateVarStore();
                    outInt.AddInt(1);
                    outInt.AddInt(mnDataX);
                    outInt.AddInt(mnDataY);
                    outInt.AddInt(mnType);
                    outInt.AddInt(mnLevel);
                    outInt.AddInt64(mUpgradeTime);
                    outInt.AddObject(mResDic);
                    outInt.AddInt(mnAllianceLevel);
                    outInt.AddInt(mnAllianceOrder);
                    API.UIService.Open<AllianceBuildUPanelSvr>(outInt);
                }
                else
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("UIFortUpgradeMaxLevel"), SystemType.Text);
                }
            }
        }

        /// <summary>
        /// An overload bound to the panel's show-upgrade click that ignores the event and runs the
        /// parameterless query.
        /// </summary>
        void QueryFortLevelInfo(BubbleEventBase bEvent)
        {
            QueryFortLevelInfo();
        }

        /// <summary>
        /// The reply comes back on the fort channel as SC_SUB_MSG_FORT_LEVEL_INFO and is read by
        /// OmnLevelInfo.
        /// </summary>
        void QueryFortLevelInfo()
        {
            VarStore outInt = VarStore.CreateVarStore();
            outInt.AddInt((int)CS_SUB_MSG.CS_SUB_MSG_FORT_LEVEL_INFO);
            outInt.AddInt(mnDataX);
            outInt.AddInt(mnDataY);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_FORT, outInt);
        }

        void OnFortHandler(VarStore args)
        {
            // The sub-id sits at index 2, and the payload starts right after it; p is already past
            // the id when it is handed to a handler.
            int p = 2;
            var subID = (SC_SUB_MSG)args.GetInt(p++);
            switch (subID)
            {
                case SC_SUB_MSG.SC_SUB_MSG_FORT_LEVEL_INFO:
                    OmnLevelInfo(p, args);
                    break;
            }
        }

        void OmnLevelInfo(int p, VarStore args)
        {
            // Read order is a 64-bit time, then level, then type. The fields are updated even when
            // mPanel is null, so a later upgrade click still sees current values.
            mUpgradeTime = args.GetInt64(p++);
            mnLevel = args.GetInt(p++);
            mnType = args.GetInt(p++);

            if (mPanel != null)
            {
                mPanel.ShowLevelInfo(mUpgradeTime, mnLevel, mnType);
            }
        }
         /// <summary>
        /// 联盟消息处理
        /// </summary>
        /// <param name="args">数据</param>
        void OnUnionHandler(VarStore args)
        {
            // The same layout as the fort channel: the sub-id is at index 2 and the payload
            // follows.
            int nReadIndex = 2;
            //子协议
            var msgid = (SC_SUB_MSG_UNION)args.GetInt(nReadIndex++);
            switch (msgid)
            {
                case SC_SUB_MSG_UNION.SC_SUB_MSG_QUERY_ARMIES:
                    OnQueryArmy(nReadIndex, args);
                    break;
                case SC_SUB_MSG_UNION.SC_SUB_MSG_QUERY_RES:
                    OnQueryRes(nReadIndex, args);
                    break;
                case SC_SUB_MSG_UNION.SC_SUB_MSG_QUERY_LOG_REC:
                    OnQueryLog(nReadIndex, args);
                    break;
                case SC_SUB_MSG_UNION.SC_SUB_MSG_REMOVE_TRANSFER:
                    OnRemoveTransfer(nReadIndex, args);
                    break;

            }
        }

        void OnRemoveTransfer(int p, VarStore args)
        {
            // The reply payload is not read; the method only asks for the army list again so the
            // panel shows the state after the transfer is removed.
            QueryArmyList(null);
        }

        void OnQueryLog(int p, VarStore varStore)
        {
            DictionaryEx<string, AllianceLogData> list = new DictionaryEx<string, AllianceLogData>();

            // The layout is a count, then for each entry an int type, a 64-bit time in seconds and
            // one wide string of '|'-separated arguments. All three reads happen before the
            // switch, so an entry with an unknown type is skipped without misaligning the next
            // one.
            int count = varStore.GetInt(p++);
            for (int i = 0; i < count; ++i)
            {
                Fort_Log_TYPE type = (Fort_Log_TYPE)varStore.GetInt(p++);
                long time = varStore.GetInt64(p++);
                string args = varStore.GetWideStr(p++);
                // Splitting always gives at least one element; an empty string becomes one empty
                // argument. So the length checks below count fields, not presence: "a|b" gives
                // two.
                string[] strList = args.Split('|');
                switch (type)
                {
                    case Fort_Log_TYPE.FORT_LOG_TYPE_BUILD:
                        SetFortLogBuild(time, strList, ref list);
                        break;
                    case Fort_Log_TYPE.FORT_LOG_TYPE_CARRIAGE:
                        SetFortLogCarriage(time, strList, ref list);
                        break;
                    case Fort_Log_TYPE.FORT_LOG_TYPE_TRANSFER:
                        SetFortLogTransfer(time, strList, ref list);
                        break;
                    case Fort_Log_TYPE.FORT_LOG_TYPE_RETREAT:
                        SetFortLogRetreat(time, strList, ref list);
                        break;
                    case Fort_Log_TYPE.FORT_LOG_TYPE_ATTACK:
                        SetFortLogAttack(time, strList, ref list);
                        break;
                    case Fort_Log_TYPE.FORT_LOG_TYPE_FINISH:
                        SetFortLogFinish(time, strList, ref list);
                        break;

                }
            }
            if (mPanel != null)
            {
                mPanel.ShowLogList(list);
            }
        }

        /// <summary>
        /// iCount is the entry's time in seconds. The clock part is padded to two digits, so hour
        /// 9, minute 5, second 3 becomes "09:05:03". At least one argument is needed and any extra
        /// ones are ignored. With none, an error is logged and the entry is not added.
        /// </summary>
        void SetFortLogFinish(long iCount, string[] strList,ref DictionaryEx<string, AllianceLogData> list)
        {
            AllianceLogInfoData logInfoData = new AllianceLogInfoData();
            logInfoData.eType = Fort_Log_TYPE.FORT_LOG_TYPE_FINISH;
            DateTime dt = API.GameTime.ConvertSecsToServerDataTime(iCount);
            logInfoData.strTime = API.StringHelper.StringBuilder(dt.Hour.ToString("00"), ":", dt.Minute.ToString("00"), ":", dt.Second.ToString("00"));
            

            if (strList.Length > 0)
            {
                logInfoData.strDesc = API.Text.GetUIString("AllianceFortInfoPanel1", strList[0]);
           
            }
            else
            {
                LogHelper.LogError("Parameter does not match at SetFortLogExpansion()");
                return;
            }
            SetLogData(iCount, ref list, logInfoData);
        }

        /// <summary>
        /// Needs at least three arguments, and only the first three fill the text; with fewer, the
        /// entry is logged as an error and dropped.
        /// </summary>
        void SetFortLogAttack(long iCount, string[] strList, ref DictionaryEx<string, AllianceLogData> list)
        {
            AllianceLogInfoData logInfoData = new AllianceLogInfoData();
            logInfoData.eType = Fort_Log_TYPE.FORT_LOG_TYPE_ATTACK;
            DateTime dt = API.GameTime.ConvertSecsToServerDataTime(iCount);
            logInfoData.strTime = API.StringHelper.StringBuilder(dt.Hour.ToString("00"), ":", dt.Minute.ToString("00"), ":", dt.Second.ToString("00"));


            if (strList.Length > 2)
            {
                logInfoData.strDesc = API.Text.GetUIString("AllianceFortInfoPanel5" , strList[0], strList[1], strList[2]);
            }
            else
            {
                LogHelper.LogError("Parameter does not match at SetFortLogAttack()");
                return;
            }
            SetLogData(iCount, ref list, logInfoData);
        }

        /// <summary>
        /// Needs at least one argument, and only the first is used in the text.
        /// </summary>
        void SetFortLogRetreat(long iCount, string[] strList, ref DictionaryEx<string, AllianceLogData> list)
        {
            AllianceLogInfoData logInfoData = new AllianceLogInfoData();
            logInfoData.eType = Fort_Log_TYPE.FORT_LOG_TYPE_RETREAT;
            DateTime dt = API.GameTime.ConvertSecsToServerDataTime(iCount);
            logInfoData.strTime = API.StringHelper.StringBuilder(dt.Hour.ToString("00"), ":", dt.Minute.ToString("00"), ":", dt.Second.ToString("00"));

            if (strList.Length > 0)
            {
                logInfoData.strDesc = API.Text.GetUIString("AllianceFortInfoPanel4", strList[0]);
            }
            else
            {
                LogHelper.LogError("Parameter does not match at SetFortLogRetreat()");
                return;
            }
            SetLogData(iCount, ref list, logInfoData);
        }

        /// <summary>
        /// Needs at least one argument, and only the first is used in the text.
        /// </summary>
        void SetFortLogTransfer(long iCount, string[] strList, ref DictionaryEx<string, AllianceLogData> list)
        {
            AllianceLogInfoData logInfoData = new AllianceLogInfoData();
            logInfoData.eType = Fort_Log_TYPE.FORT_LOG_TYPE_TRANSFER;
            DateTime dt = API.GameTime.ConvertSecsToServerDataTime(iCount);
            logInfoData.strTime = API.StringHelper.StringBuilder(dt.Hour.ToString("00"), ":", dt.Minute.ToString("00"), ":", dt.Second.ToString("00"));

            if (strList.Length > 0)
            {
                logInfoData.strDesc = API.Text.GetUIString("AllianceFortInfoPanel3", strList[0]);
            }
            else
            {
                LogHelper.LogError("Parameter does not match at SetFortlOgTransfer()");
                return;
            }
            SetLogData(iCount, ref list, logInfoData);
        }

        /// <summary>
        /// Needs exactly eight arguments: the first is used as plain text, and the other seven are
        /// parsed as longs and formatted with CurrencyToString. Any other count drops the entry.
        /// </summary>
        void SetFortLogCarriage(long iCount, string[] strList, ref DictionaryEx<string, AllianceLogData> list)
        {
            AllianceLogInfoData logInfoData = new AllianceLogInfoData();
            logInfoData.eType = Fort_Log_TYPE.FORT_LOG_TYPE_CARRIAGE;
            DateTime dt = API.GameTime.ConvertSecsToServerDataTime(iCount);
            logInfoData.strTime = API.StringHelper.StringBuilder(dt.Hour.ToString("00"), ":", dt.Minute.ToString("00"), ":", dt.Second.ToString("00"));

            if (strList.Length == 8)
            {
                string r1 = API.Tools.CurrencyToString(API.StringHelper.LongParse(strList[1]));
                string r2 = API.Tools.CurrencyToString(API.StringHelper.LongParse(strList[2]));
                string r3 = API.Tools.CurrencyToString(API.StringHelper.LongParse(strList[3]));
                string r4 = API.Tools.CurrencyToString(API.StringHelper.LongParse(strList[4]));
                string r5 = API.Tools.CurrencyToString(API.StringHelper.LongParse(strList[5]));
                string r6 = API.Tools.CurrencyToString(API.StringHelper.LongParse(strList[6]));
                string r7 = API.Tools.CurrencyToString(API.StringHelper.LongParse(strList[7]));
                logInfoData.strDesc = API.Text.GetUIString("AllianceFortInfoPanel2", strList[0], r1, r2, r3, r4, r5, r6, r7);

            }
            else
            {
                LogHelper.LogError("Parameter does not match at SetFortLogCarriage()");
                return;
            }
            SetLogData(iCount, ref list, logInfoData);
        }

        /// <summary>
        /// Unlike the finish, retreat and transfer entries, this one needs exactly one argument, so
        /// a string containing '|' is rejected.
        /// </summary>
        void SetFortLogBuild(long iCount, string[] strList, ref DictionaryEx<string, AllianceLogData> list)
        {
            AllianceLogInfoData logInfoData = new AllianceLogInfoData();
            logInfoData.eType = Fort_Log_TYPE.FORT_LOG_TYPE_BUILD;
            DateTime dt = API.GameTime.ConvertSecsToServerDataTime(iCount);
            logInfoData.strTime = API.StringHelper.StringBuilder(dt.Hour.ToString("00"), ":", dt.Minute.ToString("00"), ":", dt.Second.ToString("00"));

            if(strList.Length == 1)
            {
                logInfoData.strDesc = API.Text.GetUIString("AllianceFortInfoPanel6", strList[0]);
               
            }
            else
            {
                LogHelper.LogError("Parameter does not match at SetFortLogBuild()");
                return;
            }
            SetLogData(iCount, ref list, logInfoData);
        }

        /// <summary>
        /// Groups entries by day. The key joins year, month and day with '-' without zero padding.
        /// Entries from the same day are added to that day's list in the order they arrive, and a
        /// new day creates a group whose strLogTime equals the key.
        /// </summary>
        void SetLogData(long time, ref DictionaryEx<string, AllianceLogData> list, AllianceLogInfoData info)
        {
            DateTime dateTime = API.GameTime.ConvertSecsToServerDataTime(time);
            string dateTimeString = API.StringHelper.StringBuilder(dateTime.Year, "-", dateTime.Month, "-", dateTime.Day);

            if (list.ContainsKey(dateTimeString))
            {
                list[dateTimeString].LoginfoList.Add(info);
            }
            else
            {
                AllianceLogData logData = new AllianceLogData();
                logData.LoginfoList.Add(info);
                logData.strLogTime = dateTimeString;
                list.Add(dateTimeString, logData);
            }
        }

        /// <summary>
        /// 势力值资源
        /// </summary>
        /// <param name="p"></param>
        /// <param name="args"></param>
        void OnQueryRes(int p, VarStore args)
        {
            // Cleared first so that resources missing from this reply do not stay from an earlier
            // one.
            mResDic.Clear();
            List<ResourceInfo> list = new List<ResourceInfo>();
            // The layout is a count, then for each resource an int type, a 64-bit current amount
            // and a 64-bit maximum. The list keeps every entry, even duplicates, while the
            // dictionary keeps the first per type.
            int num = args.GetInt(p++);
            for (int i = 0; i < num; i++)
            {
                ResourceInfo info = new ResourceInfo();
                int type = args.GetInt(p++);
                info.sType = (ResType)type;
                info.lNum = args.GetInt64(p++);
                info.lMaxNum = args.GetInt64(p++);
                if (!mResDic.ContainsKey(type))
                    mResDic.Add(type, info);
                list.Add(info);
            }

            if (mPanel != null)
            {
                mPanel.ShowResList(list);
            }
        }

        void OnQueryArmy(int p, VarStore args)
        {
            List<RepatriateArmyData> list = new List<RepatriateArmyData>();

            // The header is the fort name, iCount, the record count num and one more wide string,
            // followed by num records of sixteen fields each. Wide and plain string reads
            // alternate in a fixed pattern that must match the sender.
            string fortName = args.GetWideStr(p++);
            int iCount = args.GetInt(p++);
            int num = args.GetInt(p++);
            string zyID = args.GetWideStr(p++);
            for (int i = 0; i < num; i++)
            {
                string zjID = args.GetWideStr(p++);
                string armyName = args.GetString(p++);
                string headIcon = args.GetString(p++);
                int iLevel = args.GetInt(p++);
                int iPhysical = args.GetInt(p++);
                int iCapacity = args.GetInt(p++);
                int iCapAdd = args.GetInt(p++);
                int iLoyalty = args.GetInt(p++);
                int dwLoad = args.GetInt(p++);
                int dwLead = args.GetInt(p++);
                string from = args.GetString(p++);
                string fromName = args.GetWideStr(p++);
                int fromView_X = args.GetInt(p++);
                int fromView_Y = args.GetInt(p++);
                long distanceTime=args.GetInt64(p++);
                long totalArrivalTime=args.GetInt64(p++);
                // The arguments follow the constructor's order, not the read order: capacity comes
                // before physical and loyalty comes after lead. Changes must be checked against
                // both orders.
                RepatriateArmyData item = new RepatriateArmyData(zjID, armyName, headIcon,
                    iLevel, iCapacity, iPhysical, iCapAdd, dwLoad, dwLead, iLoyalty, from, fromName, fromView_X, fromView_Y, distanceTime,totalArrivalTime);
                list.Add(item);
            }
            if (mPanel != null)
            {
                // The fort name is only processed when a panel exists to show it.
                fortName = API.ChatDataTool.ProcessBuildName(fortName);
                mPanel.ShowArmyList(fortName, iCount, num, list, zyID);
            }
        }

        /// <summary>
        /// The store must carry the fort's X at index 0 and Y at index 1, and it is also passed to
        /// ShowPanel. Eight panel listeners are added here and removed in Stop.
        /// </summary>
        public override bool Start(VarStore varStore=null)
        {
            if (base.Start(varStore))
            {
                mnDataX = varStore.GetInt(0);
                mnDataY = varStore.GetInt(1);
                mResDic.Clear();
                mPanel = Helper.GUI.ShowPanel<AllianceFortMain>(varStore);
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.AddEventListener(AllianceFortMain.CLICK_QUERYARMY, QueryArmyList);
                mPanel.AddEventListener(AllianceFortMain.CLICK_QUERYRES, QueryResList);
                mPanel.AddEventListener(AllianceFortMain.CLICK_QUERYLOG, QueryLogList);
                mPanel.AddEventListener(AllianceFortMain.OPEN_LOG, OnOpenLog);
                mPanel.AddEventListener(AllianceFortMain.CLICK_UPGRADE, OnClickUpgrade);
                mPanel.AddEventListener(AllianceFortMain.CLICK_CANCELUPGRADE, OnClickCancelUpgrade);
                mPanel.AddEventListener(AllianceFortMain.CLICK_SHOWUPGRADE, QueryFortLevelInfo);
                // Asks for guild info so that OnAllianceInfo fills the alliance level and order
                // before an upgrade click needs them.
                QueryAllianceInfo();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes the same eight listeners that Start added and hides the panel without destroying
        /// it. mPanel keeps its reference until Destroy.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.RemoveEventListener(AllianceFortMain.CLICK_QUERYARMY, QueryArmyList);
                mPanel.RemoveEventListener(AllianceFortMain.CLICK_QUERYRES, QueryResList);
                mPanel.RemoveEventListener(AllianceFortMain.CLICK_QUERYLOG, QueryLogList);
                mPanel.RemoveEventListener(AllianceFortMain.OPEN_LOG, OnOpenLog);
                mPanel.RemoveEventListener(AllianceFortMain.CLICK_UPGRADE, OnClickUpgrade);
                mPanel.RemoveEventListener(AllianceFortMain.CLICK_SHOWUPGRADE, QueryFortLevelInfo);
                mPanel.RemoveEventListener(AllianceFortMain.CLICK_CANCELUPGRADE, OnClickCancelUpgrade);
                Helper.GUI.HidePanel<AllianceFortMain>();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Closes through UIService instead of hiding the panel directly, so closing goes through
        /// the service's own stop path.
        /// </summary>
        void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<AllianceFortMainPanelService>();
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                // After this, mResDic is null; any further use of it here needs the dictionary to
                // be created again.
                if (mResDic != null)
                {
                    mResDic.Clear();
                    mResDic = null;
                }
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_UNION, OnUnionHandler);
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_FORT, OnFortHandler);
                mPanel = null;
                Helper.GUI.DestroyPanel<AllianceFortMain>();
                return true;
            }
            return false;
        }

        /// <summary>
        /// This class keeps no reset state of its own; the result comes only from the base class.
        /// </summary>
        public override bool Reset()
        {
            if (base.Reset())
            {

                return true;
            }
            return false;
        }

        /// <summary>
        /// Sends one int on the guild channel; the result comes back as the SC_GUILD_GUILD_INFO
        /// event that Create subscribed to.
        /// </summary>
        void QueryAllianceInfo()
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(7);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, varStore);
        }

        void OnAllianceInfo(ObjectEvent oEvent)
        {
            VarStore varStore = oEvent.data;
            if (varStore == null)
            {
                return;
            }
            // The values are read from fixed positions with p = 5, so the level is at index 5 and
            // the order at index 21. Event data that is null leaves both fields unchanged.
            int p = 5;
            mnAllianceLevel = varStore.GetInt(p);
            mnAllianceOrder = varStore.GetInt(p + 16);
        }

    }
}
