/*
 * Bridges the alliance diplomacy panel and the server. Start shows the panel and subscribes to
 * three panel events and eight server reply events, and Stop removes all of them before hiding the
 * panel and clearing mPanel. Server replies arrive as VarStore payloads, read by position starting
 * one slot past Args.CustomStartIdx. List replies become AllianceRelationInfo records that are
 * pushed to the panel, while operation results make the panel query a list again. The
 * other-alliance reply is instead packed into a VarStore that opens OtherAlliancePanelService, and
 * the list and detail handlers do nothing unless AllianceService is running, since it supplies
 * region names.
 */
using UnityEngine;
using UnityEngine.UI;

using System.IO;
using System.Collections.Generic;

using Civilization.GameLogic.UI;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Manager;
using Civilization.Launch.Delegate;

using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.Launch.Event;
using Civilization.GameLogic.Scene;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Scene.World;
using EventDefine = Civilization.Launch.Event.EventDefine;
using UIEvent = Civilization.Core.Event.UIEvent;

namespace Civilization.GameLogic.Service
{
    #region 联盟外交管理器
    public class AllianceDiplomacyPanelService : BaseService
    {
        /// <summary>
        /// Relation of another alliance to the player's, as the server numbers it
        /// (AllianceService.RelationType).
        /// </summary>
        public enum AllianceRelationType
        {
            NORMAL = 0,
            ALLIANCE = 1,
            ENEMY = 2,
            HATRED = 3,
            SUBORDINATION = 4,
        }

        /// <summary>
        /// Shown in Start and set to null in Stop. Every server handler returns early while it is
        /// null, so replies that arrive outside Start..Stop are dropped.
        /// </summary>
        private AllianceDiplomacyPanel mPanel;

        #region 构造函数
        public AllianceDiplomacyPanelService()
            : base()
        {
            
        }
        #endregion

        #region 生命周期
        public override bool Create()
        {
            if (base.Create())
            {

                return true;
            }

            return false;
        }

        /// <summary>
        /// The panel must be shown before listeners are attached, because AddEventListener is
        /// called on the returned instance. Three different server results (make, refuse and cancel
        /// request) share OnOperateApplyResult, because each of them only refreshes the apply list.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                mPanel = Helper.GUI.ShowPanel<AllianceDiplomacyPanel>(varStore);

                mPanel.AddEventListener((int)GUIEvent.Close, OnCloseHandler);
                mPanel.AddEventListener((int)GUIEvent.SendMsg, OnSendCustomMsgAlliance);
                mPanel.AddEventListener((int)GUIEvent.ClickAllianceName, OnClickAllianceName);
                API.Event.Add(EventDefine.SC_GUILD_REQUEST_GUILD_RELATION_INFO, OnResponseAllianceList);
                API.Event.Add(EventDefine.SC_GUILD_REQUEST_RELATION_APPLY_INFO, OnResponseApplyList);
                API.Event.Add(EventDefine.SC_GUILD_MAKE_RELATION_RESULT, OnOperateApplyResult);
                API.Event.Add(EventDefine.SC_GUILD_REFUSE_RELATION_RESULT, OnOperateApplyResult);
                API.Event.Add(EventDefine.SC_GUILD_CANCEL_REQUEST_RELATION, OnOperateApplyResult);
                API.Event.Add(EventDefine.SC_GUILD_REQUEST_OTHER_GUILD_INFO, OnResponseOtherAlliance);
                API.Event.Add(EventDefine.SC_GUILD_CANCEL_RELATION_RESULT, OnOperateAllianceInfo);
                API.Event.Add(EventDefine.SC_GUILD_REQUEST_RELATION_RESULT, OnRequestRalation);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Expects Start to have run, since it uses mPanel. It unsubscribes the same eight server
        /// events and three panel events that Start registered, then hides the panel.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                API.Event.Remove(EventDefine.SC_GUILD_REQUEST_OTHER_GUILD_INFO, OnResponseOtherAlliance);
                API.Event.Remove(EventDefine.SC_GUILD_REQUEST_GUILD_RELATION_INFO, OnResponseAllianceList);
                API.Event.Remove(EventDefine.SC_GUILD_REQUEST_RELATION_APPLY_INFO, OnResponseApplyList);
                API.Event.Remove(EventDefine.SC_GUILD_MAKE_RELATION_RESULT, OnOperateApplyResult);
                API.Event.Remove(EventDefine.SC_GUILD_REFUSE_RELATION_RESULT, OnOperateApplyResult);
                API.Event.Remove(EventDefine.SC_GUILD_CANCEL_REQUEST_RELATION, OnOperateApplyResult);
                API.Event.Remove(EventDefine.SC_GUILD_CANCEL_RELATION_RESULT, OnOperateAllianceInfo);
                API.Event.Remove(EventDefine.SC_GUILD_REQUEST_RELATION_RESULT, OnRequestRalation);

                mPanel.RemoveEventListener((int)GUIEvent.SendMsg, OnSendCustomMsgAlliance);
                mPanel.RemoveEventListener((int)GUIEvent.ClickAllianceName, OnClickAllianceName);
                mPanel.RemoveEventListener((int)GUIEvent.Close, OnCloseHandler);

                Helper.GUI.HidePanel<AllianceDiplomacyPanel>();
                mPanel = null;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Destroys the panel object itself, whereas Stop only hides it.
        /// </summary>
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<AllianceDiplomacyPanel>();

                return true;
            }

            return false;
        }

        public override bool Reset()
        {
            if (base.Reset())
            {

                return true;
            }

            return false;
        }
        
        #endregion

        /// <summary>
        /// Closing is requested from the UI service for this service type rather than done on the
        /// panel directly.
        /// </summary>
        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<AllianceDiplomacyPanelService>();
        }

        /// <summary>
        /// Builds a chat-system custom message with a ChineseConfigText id first and the click's
        /// payload appended after it. Nothing is sent when the event is not a UIEvent or carries no
        /// data.
        /// </summary>
        private void OnClickAllianceName(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if (uiEvent != null)
            {
                if (uiEvent.data != null)
                {
                    VarStore args = VarStore.CreateVarStore();

                    args.AddInt((int)ChineseConfigText.AllianceReAddMsg);
                    args.Append(uiEvent.data);

                    Helper.Net.SendCustom((int)Launch.Event.EventDefine.SC_CHAT_SYSTEM, args);
                }
            }
        }

        /// <summary>
        /// Forwards the panel's payload unchanged as a chat-system custom message. Unlike
        /// OnClickAllianceName, a null data value is not filtered here.
        /// </summary>
        private void OnSendCustomMsgAlliance(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if (uiEvent != null)
            {
                Helper.Net.SendCustom((int)Launch.Event.EventDefine.SC_CHAT_SYSTEM, uiEvent.data);
            }
        }

        /// <summary>
        /// Parses the relation list reply. After the skipped slot comes a count, then seven fields
        /// per alliance. For example, a count of 2 puts the first alliance at CustomStartIdx+2..+8
        /// and the second at +9..+15. A negative count returns without touching the panel, and a
        /// count of zero sends an empty list.
        /// </summary>
        private void OnResponseAllianceList(ObjectEvent oEvent)
        {
            if (oEvent == null || API.DataService.StateRunning<AllianceService>() == false)
            {
                return;
            }

            AllianceService mAllianceService = API.DataService.Get<AllianceService>();
            VarStore args = oEvent.data;
            if (args == null || mPanel == null)
            {
                return;
            }

            int index = (int)Args.CustomStartIdx + 1;
            int count = args.GetInt(index++);
            
            if (count < 0)
            {
                return;
            }

            List<AllianceRelationInfo> mAllianceRelationList = new List<AllianceRelationInfo>(count);
            for (int i = 0; i < count; i++)
            {
                AllianceRelationInfo allianceInfo = new AllianceRelationInfo();

                allianceInfo.Name = args.GetWideStr(index++);
                allianceInfo.Level = args.GetInt(index++);
                allianceInfo.CapitalName = args.GetWideStr(index++);
                allianceInfo.Power = args.GetInt(index++);
                allianceInfo.MemberCount = args.GetInt(index++);
                allianceInfo.RelationType = args.GetInt(index++);
                allianceInfo.regionId = args.GetString(index++);
                // An empty or missing region id gets the fixed UI string UICollect11 instead of a
                // parsed city name.
                if (string.IsNullOrEmpty(allianceInfo.regionId))
                {
                    allianceInfo.regionName = API.Text.GetUIString("UICollect11");
                }
                else
                {
                    allianceInfo.regionName = mAllianceService.parseCityName(allianceInfo.regionId);
                }

                mAllianceRelationList.Add(allianceInfo);
            }

            mPanel.OnResponseAllianceList(mAllianceRelationList);
        }

        /// <summary>
        /// Parses the apply list reply. Each record has eight fields: the seven of the relation
        /// list plus Apply, which is read right after RelationType, so the field order must match
        /// the server exactly. Unlike OnResponseAllianceList, a negative count is not rejected
        /// here; the loop simply runs zero times and the panel still receives an empty list.
        /// </summary>
        private void OnResponseApplyList(ObjectEvent oEvent)
        {
            if (oEvent == null || API.DataService.StateRunning<AllianceService>() == false)
            {
                return;
            }
            AllianceService mAllianceService = API.DataService.Get<AllianceService>();
            VarStore args = oEvent.data;
            if (args == null || mPanel == null)
            {
                return;
            }

            int index = (int)Args.CustomStartIdx + 1;
            int count = args.GetInt(index++);
            // Becomes true if any record has Apply equal to 0. It drives the panel's red point,
            // which is refreshed before the list is shown, and an empty list leaves it false.
            bool bapply = false;
            List<AllianceRelationInfo> mAllianceRelationList = new List<AllianceRelationInfo>();
            for (int i = 0; i < count; i++)
            {
                AllianceRelationInfo allianceInfo = new AllianceRelationInfo();

                allianceInfo.Name = args.GetWideStr(index++);
                allianceInfo.Level = args.GetInt(index++);
                allianceInfo.CapitalName = args.GetWideStr(index++);
                allianceInfo.Power = args.GetInt(index++);
                allianceInfo.MemberCount = args.GetInt(index++);
                allianceInfo.RelationType = args.GetInt(index++);
                allianceInfo.Apply = args.GetInt(index++);
                if (allianceInfo.Apply == 0)
                {
                    bapply = true;
                }
                allianceInfo.regionId = args.GetString(index++);
                if (string.IsNullOrEmpty(allianceInfo.regionId))
                {
                    allianceInfo.regionName = API.Text.GetUIString("UICollect11");
                }
                else
                {
                    allianceInfo.regionName = mAllianceService.parseCityName(allianceInfo.regionId);
                }
                mAllianceRelationList.Add(allianceInfo);
            }
            mPanel.RefreshRedpoint(bapply);
            mPanel.OnResponseApplyList(mAllianceRelationList);
        }

        /// <summary>
        /// Shared handler for make, refuse and cancel-request replies. The slot after the skipped
        /// one holds a result flag, and only 1 makes the panel re-query the apply list; any other
        /// value is ignored.
        /// </summary>
        private void OnOperateApplyResult(ObjectEvent oEvent)
        {
            if (oEvent == null)
            {
                return;
            }

            VarStore args = oEvent.data;
            if (args == null || mPanel == null)
            {
                return;
            }

            int index = (int)Args.CustomStartIdx + 1;

            int bResult = args.GetInt(index++);
            if (bResult == 1)
            {
                mPanel.OnQueryApplyList();
            }
        }

        /// <summary>
        /// Record passed to the panel for both lists. Apply is filled only by the apply list parser
        /// and stays 0 in relation list records. regionName is derived locally from regionId rather
        /// than read from the payload.
        /// </summary>
        public class AllianceRelationInfo
        {
            public string Name;
            public int Level;
            public string CapitalName;
            public int Power;
            public int MemberCount;
            public int RelationType;
            public int Apply;
            public string regionId;
            public string regionName;
        }

        /// <summary>
        /// Reply to sending a relation request. On success, the next slot holds the relation type:
        /// the friendly type refreshes the alliance list and any other type refreshes the apply
        /// list. The type is not read when the result is not 1.
        /// </summary>
        private void OnRequestRalation(ObjectEvent oEvent)
        {
            if (oEvent == null)
            {
                return;
            }

            VarStore args = oEvent.data;
            if (args == null || mPanel == null)
            {
                return;
            }

            int index = (int)Args.CustomStartIdx + 1;

            int bResult = args.GetInt(index++);
            if (bResult == 1)
            {
                int m_type = args.GetInt(index++);
                if (m_type == (int)AllianceService.RELATION_TYPE.ALLIANCE_RELATION_TYPE_FRIENDLY)
                {
                    mPanel.OnQueryAllianceList();
                }
                else
                {
                    mPanel.OnQueryApplyList();
                }
            }
        }

        /// <summary>
        /// Reply to cancelling a relation. Only a result of 1 refreshes the alliance list.
        /// </summary>
        private void OnOperateAllianceInfo(ObjectEvent oEvent)
        {
            if (oEvent == null)
            {
                return;
            }

            VarStore args = oEvent.data;
            if (args == null || mPanel == null)
            {
                return;
            }

            int index = (int)Args.CustomStartIdx + 1;

            int bResult = args.GetInt(index++);
            if (bResult == 1)
            {
               
               mPanel.OnQueryAllianceList();
               
            }
        }

        /// <summary>
        /// Reads eighteen fields of another alliance's details in fixed server order, wraps the
        /// AllianceInfo as the only object in a new VarStore and opens OtherAlliancePanelService
        /// with it. Nothing is sent to mPanel, though a null mPanel still stops the handler early.
        /// </summary>
        private void OnResponseOtherAlliance(ObjectEvent oEvent)
        {
            if (oEvent == null)
            {
                return;
            }

            VarStore args = oEvent.data;
            if (args == null || mPanel == null)
            {
                return;
            }
            if (API.DataService.StateRunning<AllianceService>() == false)
            {
                return;
            }
            AllianceService mAllianceService = API.DataService.Get<AllianceService>();
            int index = (int)Args.CustomStartIdx + 1;
            OtherAlliancePanelService.AllianceInfo allianceInfo = new OtherAlliancePanelService.AllianceInfo();
            allianceInfo.Name = args.GetWideStr(index++);
            allianceInfo.Level = args.GetInt(index++);
            allianceInfo.CapitalName = args.GetWideStr(index++);
            allianceInfo.Power = args.GetInt(index++);
            allianceInfo.MemberCount = args.GetInt(index++);
            allianceInfo.Relation = args.GetInt(index++);
            allianceInfo.Apply = args.GetInt(index++);
            allianceInfo.LeaderName = args.GetWideStr(index++);
            allianceInfo.Notice = args.GetWideStr(index++);
            allianceInfo.ShortName = args.GetWideStr(index++);
            allianceInfo.GuildState = args.GetInt(index++);
            allianceInfo.CityCount = args.GetInt(index++);
            allianceInfo.ColorId = args.GetInt(index++);
            allianceInfo.MemberCountMax = args.GetInt(index++);
            allianceInfo.regionId = args.GetString(index++);
            allianceInfo.PlayerApplyLv = args.GetInt(index++);
            allianceInfo.CloseDiplomacy = args.GetInt(index++);
            allianceInfo.AncientCountry =args.GetInt(index++);
            // Uses the same region fallback as the list handlers: UICollect11 when the id is
            // empty, otherwise the name parsed by AllianceService.
            if (string.IsNullOrEmpty(allianceInfo.regionId))
            {
                allianceInfo.regionName = API.Text.GetUIString("UICollect11");
            }
            else
            {
                allianceInfo.regionName = mAllianceService.parseCityName(allianceInfo.regionId);
            }
            VarStore args1 = VarStore.CreateVarStore();
            args1.AddObject(allianceInfo);
            API.UIService.Open<OtherAlliancePanelService>(args1);
        }

    }
    #endregion
}
