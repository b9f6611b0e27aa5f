/*
 * Drives the alliance building log panel: it asks the server for the log of one map position and
 * shows the reply grouped by day. Create registers a handler for alliance custom messages. Start
 * opens the panel and sends the query. The handler decodes each log entry, formats its text by
 * type and buckets it under a local-date key before handing the whole set to the panel. Stop hides
 * the panel, and Destroy destroys it and unregisters the handler, so Create must precede Start and
 * Destroy must follow Stop.
 */
using System;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.Utils;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.Service
{
    public class AllianceBuildLogPanelService : BaseService
    {

        /// <summary>
        /// Map coordinates taken from the Start arguments and echoed in each log query.
        /// </summary>
        private int nDataX = 0;
        private int nDataY = 0;

        /// <summary>
        /// Set in Start and cleared in Stop. A reply that arrives after Stop is decoded but not
        /// shown.
        /// </summary>
        UI.AllianceBuildLogPanel mPanel = null;



        public AllianceBuildLogPanelService()
        {
        }

        public override bool Create()
        {
            if (!base.Create())
            {
                return false;
            }
            else
            {
                // This one channel carries many alliance sub-messages. Only the log reply is acted
                // on in OnUnionHandler.
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_UNION, this.OnUnionHandler);
                return true;
            }
        }

        private void OnUnionHandler(VarStore args)
        {
            // The sub-message type sits at slot 2, so decoding starts there and the two earlier
            // slots are skipped.
            int index = 2;
            AllianceFortMainPanelService.SC_SUB_MSG_UNION type = (AllianceFortMainPanelService.SC_SUB_MSG_UNION)args.GetInt(index++);
            switch (type)
            {
                case AllianceFortMainPanelService.SC_SUB_MSG_UNION.SC_SUB_MSG_QUERY_LOG_REC:
                    OnQueryLog(index, args);
                    break;
            }
           


        }


        public override bool Start(VarStore varStore = null)
        {
            if (!base.Start(varStore))
            {
                return false;
            }
            else
            {
                // Start arguments must hold x at slot 0 and y at slot 1. The same store is also
                // passed to the panel.
                nDataX = varStore.GetInt(0);
                nDataY = varStore.GetInt(1);

                mPanel = Helper.GUI.ShowPanel<UI.AllianceBuildLogPanel>(varStore);
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);


                // Sent after the close listener is attached, so the panel is live before the reply
                // can be shown.
                QueryLogList();



                return true;
            }
        }

        /// <summary>
        /// 请求事件列表
        /// </summary>
        void QueryLogList()
        {
            VarStore store = VarStore.CreateVarStore();
            // Request layout: sub-message id, then x, then y.
            store.AddInt((int)AllianceFortMainPanelService.CS_SUB_MSG_UNION.CS_SUB_MSG_QUERY_LOG_REC);
            store.AddInt(nDataX);
            store.AddInt(nDataY);

            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_UNION, store);
        }


        /// <summary>
        /// Reply layout from p: count, then per entry a type int, an int64 time in epoch seconds
        /// and a wide string. A fresh dictionary is built on each reply, so an older list is
        /// replaced rather than merged.
        /// </summary>
        void OnQueryLog(int p, VarStore varStore)
        {
            DictionaryEx<string, UI.AllianceLogData> list = new DictionaryEx<string, UI.AllianceLogData>();

            int iCount = varStore.GetInt(p++);

            for (int j = 0; j < iCount; j++)
            {
                UI.Fort_Log_TYPE type = (UI.Fort_Log_TYPE)varStore.GetInt(p++);
                long iTime = varStore.GetInt64(p++);
                string strTemp = varStore.GetWideStr(p++);

                // Fields inside an entry are separated by '|'. Each type checks its own field
                // count, and an entry of unknown type is skipped.
                string[] strList = strTemp.Split('|');




                switch (type)
                {
                    case UI.Fort_Log_TYPE.FORT_LOG_TYPE_BUILD:
                        SetFortLogBuild(iTime, strList, ref list);
                        break;
                    case UI.Fort_Log_TYPE.FORT_LOG_TYPE_CARRIAGE:
                        SetFortLogCarriage( iTime, strList, ref list);
                        break;
                    case UI.Fort_Log_TYPE.FORT_LOG_TYPE_TRANSFER:
                        SetFortLogTransfer( iTime, strList, ref list);
                        break;
                    case UI.Fort_Log_TYPE.FORT_LOG_TYPE_RETREAT:
                        SetFortLogRetreat( iTime, strList, ref list);
                        break;
                    case UI.Fort_Log_TYPE.FORT_LOG_TYPE_ATTACK:
                        SetFortLogAttack( iTime, strList, ref list);
                        break;
                    case UI.Fort_Log_TYPE.FORT_LOG_TYPE_FINISH:
                        SetFortLogFinish( iTime, strList, ref list);
                        break;
                    default:
                        break;
                }



            }

            // Entries are shown in the order the server sent them, grouped by the order in which
            // their date keys first appeared.
            if (mPanel != null)
            {
                mPanel.ShowLogList(list);
            }
        }

        void SetFortLogFinish(long iCount, string[] strList, ref DictionaryEx<string, UI.AllianceLogData> list)
        {
            UI.AllianceLogInfoData info = new UI.AllianceLogInfoData();
            info.eType = UI.Fort_Log_TYPE.FORT_LOG_TYPE_FINISH;

            // Time is seconds since the Unix epoch, converted to local time. For example, 3725
            // seconds gives 01:02:05 before the local offset is applied.
            DateTime startTime = new DateTime(1970, 1, 1);
            DateTime time = TimeZone.CurrentTimeZone.ToLocalTime(startTime.AddSeconds(iCount));
            info.strTime = API.StringHelper.StringBuilder(time.Hour.ToString("00"), ":", time.Minute.ToString("00"), ":", time.Second.ToString("00"));

            // Needs at least one field. On failure the error is logged and the entry is dropped
            // without reaching SetLogData.
            if (strList.Length > 0)
            {
                info.strDesc = API.Text.GetUIString("AllianceFortInfoPanel1", strList[0]);
            }
            else
            {
                LogHelper.LogError("Parameter does not match at SetFortLogExpansion()");
                return;
            }

            SetLogData(iCount, ref list, info);
        }

        void SetFortLogAttack(long iCount, string[] strList, ref DictionaryEx<string, UI.AllianceLogData> list)
        {
            UI.AllianceLogInfoData info = new UI.AllianceLogInfoData();
            info.eType = UI.Fort_Log_TYPE.FORT_LOG_TYPE_ATTACK;

            DateTime startTime = new DateTime(1970, 1, 1);
            DateTime time = TimeZone.CurrentTimeZone.ToLocalTime(startTime.AddSeconds(iCount));
            info.strTime = API.StringHelper.StringBuilder(time.Hour.ToString("00"), ":", time.Minute.ToString("00"), ":", time.Second.ToString("00"));

            // Needs at least three fields, which fill the three placeholders of the attack text.
            if (strList.Length > 2)
            {
                info.strDesc = API.Text.GetUIString("AllianceFortInfoPanel5", strList[0], strList[1], strList[2]);

            }
            else
            {
                LogHelper.LogError("Parameter does not match at SetFortLogAttack()");
                return;
            }

            SetLogData(iCount, ref list, info);
        }

        void SetFortLogRetreat(long iCount, string[] strList, ref DictionaryEx<string, UI.AllianceLogData> list)
        {
            UI.AllianceLogInfoData info = new UI.AllianceLogInfoData();
            info.eType = UI.Fort_Log_TYPE.FORT_LOG_TYPE_RETREAT;

            DateTime startTime = new DateTime(1970, 1, 1);
            DateTime time = TimeZone.CurrentTimeZone.ToLocalTime(startTime.AddSeconds(iCount));
            info.strTime = API.StringHelper.StringBuilder(time.Hour.ToString("00"), ":", time.Minute.ToString("00"), ":", time.Second.ToString("00"));

            if (strList.Length > 0)
            {
                info.strDesc = API.Text.GetUIString("AllianceFortInfoPanel4", strList[0]);
            }
            else
            {
                LogHelper.LogError("Parameter does not match at SetFortLogRetreat()");
                return;
            }

            SetLogData(iCount, ref list, info);
        }

        void SetFortLogTransfer(long iCount, string[] strList, ref DictionaryEx<string, UI.AllianceLogData> list)
        {
            UI.AllianceLogInfoData info = new UI.AllianceLogInfoData();
            info.eType = UI.Fort_Log_TYPE.FORT_LOG_TYPE_TRANSFER;

            DateTime startTime = new DateTime(1970, 1, 1);
            DateTime time = TimeZone.CurrentTimeZone.ToLocalTime(startTime.AddSeconds(iCount));
            info.strTime = API.StringHelper.StringBuilder(time.Hour.ToString("00"), ":", time.Minute.ToString("00"), ":", time.Second.ToString("00"));

            if (strList.Length > 0)
            {
                info.strDesc = API.Text.GetUIString("AllianceFortInfoPanel3", strList[0]);
            }
            else
            {
                LogHelper.LogError("Parameter does not match at SetFortlOgTransfer()");
                return;
            }

            SetLogData(iCount, ref list, info);
        }

        void SetFortLogCarriage(long iCount, string[] strList, ref DictionaryEx<string, UI.AllianceLogData> list)
        {
            UI.AllianceLogInfoData info = new UI.AllianceLogInfoData();
            info.eType = UI.Fort_Log_TYPE.FORT_LOG_TYPE_CARRIAGE;

            DateTime startTime = new DateTime(1970, 1, 1);
            DateTime time = TimeZone.CurrentTimeZone.ToLocalTime(startTime.AddSeconds(iCount));
            info.strTime = API.StringHelper.StringBuilder(time.Hour.ToString("00"), ":", time.Minute.ToString("00"), ":", time.Second.ToString("00"));

            // Needs exactly eight fields: a name, then seven amounts. Each amount is parsed as a
            // long, with 0 when it is unparsable, and formatted as currency.
            if (strList.Length == 8)
            {
                string strFood = API.Tools.CurrencyToString(API.StringHelper.LongParse(strList[1], 0L), false);
                string strBranchesWood = API.Tools.CurrencyToString(API.StringHelper.LongParse(strList[2], 0L), false);
                string strStone = API.Tools.CurrencyToString(API.StringHelper.LongParse(strList[3], 0L), false);
                string strIron = API.Tools.CurrencyToString(API.StringHelper.LongParse(strList[4], 0L), false);
                string strSteel = API.Tools.CurrencyToString(API.StringHelper.LongParse(strList[5], 0L), false);
                string strPowder = API.Tools.CurrencyToString(API.StringHelper.LongParse(strList[6], 0L), false);
                string strHorse = API.Tools.CurrencyToString(API.StringHelper.LongParse(strList[7], 0L), false);

                info.strDesc = API.Text.GetUIString("AllianceFortInfoPanel2", strList[0], strFood, strBranchesWood, strStone, strIron, strSteel, strPowder, strHorse);
            }
            else
            {
                LogHelper.LogError("Parameter does not match at SetFortLogCarriage()");
                return;
            }

            SetLogData(iCount, ref list, info);
        }

        void SetFortLogBuild(long iCount, string[] strList, ref DictionaryEx<string, UI.AllianceLogData> list)
        {
            UI.AllianceLogInfoData info = new UI.AllianceLogInfoData();
            info.eType = UI.Fort_Log_TYPE.FORT_LOG_TYPE_BUILD;

            DateTime startTime = new DateTime(1970, 1, 1);
            DateTime time = TimeZone.CurrentTimeZone.ToLocalTime(startTime.AddSeconds(iCount));
            info.strTime = API.StringHelper.StringBuilder(time.Hour.ToString("00"), ":", time.Minute.ToString("00"), ":", time.Second.ToString("00"));

            // Needs exactly one field. Unlike the other single-field types, any extra field drops
            // the entry.
            if (strList.Length == 1)
            {
                info.strDesc = API.Text.GetUIString("AllianceFortInfoPanel6", strList[0]);
            }
            else
            {
                LogHelper.LogError("Parameter does not match at SetFortLogBuild()");
                return;
            }

            SetLogData(iCount, ref list, info);
        }



        /// <summary>
        /// Buckets the entry under its local calendar day, recomputed from the same epoch seconds
        /// used for the time text.
        /// </summary>
        void SetLogData(long time, ref DictionaryEx<string, UI.AllianceLogData> list, UI.AllianceLogInfoData info)
        {
            var startTime = new DateTime(1970, 1, 1);
            var ocurTime = TimeZone.CurrentTimeZone.ToLocalTime(startTime.AddSeconds(time));
            // Month and day are not zero-padded, so month 3 and day 5 give a key ending in "-3-5".
            string key = API.StringHelper.StringBuilder( ocurTime.Year, "-", ocurTime.Month, "-", ocurTime.Day);

            // The first entry of a day creates the bucket and sets its label. Later entries of
            // that day are appended in arrival order.
            if (list.ContainsKey(key))
            {
                list[key].LoginfoList.Add(info);
            }
            else
            {
                UI.AllianceLogData data = new UI.AllianceLogData();
                data.LoginfoList.Add(info);
                data.strLogTime = key;
                list.Add(key, data);
            }
        }

        public override bool Stop()
        {
            if (!base.Stop())
            {
                return false;
            }
            else
            {
                // The listener is removed before the panel is hidden and the reference dropped, so
                // a close event cannot call back into this service after Stop.
                mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                Helper.GUI.HidePanel<UI.AllianceBuildLogPanel>();
                mPanel = null;
                return true;
            }
        }

        public override bool Destroy()
        {
            if (!base.Destroy())
            {
                return false;
            }
            else
            {

                 Helper.GUI.DestroyPanel<UI.AllianceBuildLogPanel >();

                // Pairs with the registration in Create. Without it the handler would keep
                // receiving alliance messages after this service is destroyed.
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_UNION, this.OnUnionHandler);


                return true;
            }
        }

        public override bool Reset()
        {
            if (!base.Reset())
            {
                return false;
            }
            else
            {


                return true;
            }
        }


        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            // Closing goes through the UI service rather than hiding the panel here, which leaves
            // the teardown to that service.
            API.UIService.Close<AllianceBuildLogPanelService>();
        }



    }
}
