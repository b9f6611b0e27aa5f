/*
 * Runs the panel that shows another alliance. It opens OtherAlliancePanel, sends the panel's guild
 * requests to the server as CLIENT_CUSTOMMSG_GUILD custom messages, and passes the server's
 * relation results back to the panel. Stop removes exactly the panel listeners and global event
 * handlers that Start added, then clears mPanel, so Start must run first. The AllianceInfo given
 * to Start is kept and used only for a level check before a join application is sent.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.UI;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Lanuch.SystemText;

using Civilization.GameLogic.Scene.World;
namespace Civilization.GameLogic.Service
{
    public class OtherAlliancePanelService : BaseService
    {
        /// <summary>
        /// Alliance record passed to Start as object 0 of its VarStore; in this class only
        /// PlayerApplyLv is read, by the join-level check in OnSendApplyAlliance.
        /// </summary>
        public class AllianceInfo
        {
            public string Name;
            public int Level;
            public string CapitalName;
            public int Power;
            public int MemberCount;
            public int MemberCountMax;
            public int Relation;
            public int Apply;
            public string LeaderName;
            public string Notice;
            public string ShortName;
            public int GuildState;                    //是否召唤
            public int CityCount;                     //联盟控城个数
            public int ColorId;                       //联盟旗帜颜色代号
            public string regionId;                   //区域Id
            public string regionName;                 //区域名称
            public int PlayerApplyLv;                 //联盟申请等级
            public int CloseDiplomacy;                //是否关闭外交
            public int AncientCountry = -1;         //是否有上古国家
        }

        private OtherAlliancePanel mPanel;

        /// <summary>
        /// Set in Start from the caller's VarStore and left as it was if that store is null or
        /// empty; while it is null the level check in OnSendApplyAlliance is skipped.
        /// </summary>
        private AllianceInfo mAllianceInfo;

        public OtherAlliancePanelService()
        {
        }

        public override bool Create()
        {
            if (base.Create() == false)
            {
                return false;
            }

            return true;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore) == false)
            {
                return false;
            }

            // The panel receives the same VarStore, so the alliance data reaches both the panel
            // and mAllianceInfo.
            mPanel = Helper.GUI.ShowPanel<OtherAlliancePanel>(varStore);
            mPanel.AddEventListener(OtherAlliancePanel.SEND_CSMSG_ALLIANCE, OnSendCustomMsgAlliance);
            mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
            mPanel.AddEventListener(OtherAlliancePanel.SEND_APPLY_ALLIANCE, OnSendApplyAlliance);

            //接受联盟外交操作结果
            API.Event.Add(EventDefine.SC_GUILD_REQUEST_RELATION_RESULT, OnOperateConfrim);
            // OnCancelCallBack serves both the cancel result and the other side's cancel request,
            // because both payloads carry the success flag at index 3.
            API.Event.Add(EventDefine.SC_GUILD_CANCEL_RELATION_RESULT, OnCancelCallBack);
            //--接受对方的外交操作需求
            API.Event.Add(EventDefine.SC_GUILD_CANCEL_REQUEST_RELATION, OnCancelCallBack);
            //联盟详细信息的VarStore
            if (varStore != null && varStore.GetCount() > 0)
            {
                // The as cast leaves mAllianceInfo null when object 0 is not an AllianceInfo.
                mAllianceInfo = varStore.GetObject(0) as AllianceInfo;
            }
            return true;
        }

        public override bool Stop()
        {
            if (base.Stop() == false)
            {
                return false;
            }
            // Each Remove passes the same handler method given to Add in Start, so the
            // registrations match.
            API.Event.Remove(EventDefine.SC_GUILD_CANCEL_REQUEST_RELATION, OnCancelCallBack);
            API.Event.Remove(EventDefine.SC_GUILD_CANCEL_RELATION_RESULT, OnCancelCallBack);
            API.Event.Remove(EventDefine.SC_GUILD_REQUEST_RELATION_RESULT, OnOperateConfrim);
            mPanel.RemoveEventListener(OtherAlliancePanel.SEND_CSMSG_ALLIANCE, OnSendCustomMsgAlliance);
            mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
            mPanel.RemoveEventListener(OtherAlliancePanel.SEND_APPLY_ALLIANCE, OnSendApplyAlliance);
            Helper.GUI.HidePanel<OtherAlliancePanel>();
            // With mPanel cleared, server results that arrive after Stop stop at the mPanel null
            // checks in the handlers.
            mPanel = null;

            return true;
        }

        public override bool Destroy()
        {
            if (base.Destroy() == false)
            {
                return false;
            }

            Helper.GUI.DestroyPanel<OtherAlliancePanel>();

            return true;
        }
        public override bool Reset()
        {
            if (base.Reset() == false)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Bound to the panel's close event; the null default for bEvent also lets it be called
        /// with no argument.
        /// </summary>
        private void OnCloseHandler(BubbleEventBase bEvent =null)
        {
            API.UIService.Close<OtherAlliancePanelService>();
        }

        private void OnSendCustomMsgAlliance(BubbleEventBase bEvent)
        {
            // Forwards the panel's event payload unchanged; if the event is not a UIEvent, nothing
            // is sent.
            UIEvent uiEvent = bEvent as UIEvent;
            if (uiEvent != null)
            {
                //21200			联盟成员详细信息请求响应301			序列	类型	说明
                //	  VarStore:	    int	查看成员详细信息
                //										wstring	联盟id
                //										int	前端表格控件返回的
                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, uiEvent.data);
            }
        }

        /// <summary>
        /// 变更关系请求回调
        /// </summary>
        /// <param name="oEvent"></param>
        private void OnOperateConfrim(ObjectEvent oEvent)
        {
            if (oEvent == null)
                return;
            VarStore store = oEvent.data;
            if (store == null || mPanel == null)
                return;

            // The payload is read from index 3: a command flag, then an int for the panel when the
            // flag is 1. For example, entries 3 and 4 holding 1 and 7 call OnConfrimCallBack(1,
            // 7); any other flag is ignored.
            int pos = 3;
            int nCmd = store.GetInt(pos++);
            if (nCmd == 1)
            {
                int variable = store.GetInt(pos++);

                mPanel.OnConfrimCallBack(nCmd, variable);
            }
        }
        //--外交取消请求回调
        private void OnCancelCallBack(ObjectEvent oEvent)
        {
            if (oEvent == null)
                return;
            VarStore variable = oEvent.data;
            if (variable == null || mPanel == null)
                return;

            // Only the flag at index 3 is read; a value of 1 calls the panel and any other value
            // is ignored.
            int pos = 3;
            int nCmd = variable.GetInt(pos++);
            if (nCmd == 1)
            {
                mPanel.OnCancelCallBack();
            }
        }

        private void OnSendApplyAlliance(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if (uiEvent != null)
            {
                // Blocks the application when the alliance's required level is above the player's.
                // With PlayerApplyLv 10, a level 9 player sees the ui_form_guild_106 text with 10
                // filled in and nothing is sent, while a level 10 player passes.
                if (mAllianceInfo != null &&
                    mAllianceInfo.PlayerApplyLv  > API.Role.Level)
                {
                    API.CommonUI.ShowSystemText(API.Text.GetSysString("ui_form_guild_106",mAllianceInfo.PlayerApplyLv.ToString()), SystemType.Text, false);
                    return;
                }
                //21402			联盟申请请求	301			序列	类型	说明
                //	  VarStore:	    int	申请加入联盟
                //										wstring	联盟id
                string allianceId = uiEvent.data.GetWideStr(0);
                // Builds a new request of command 3 followed by the alliance id from entry 0 of
                // the panel's data, instead of forwarding that data as OnSendCustomMsgAlliance
                // does.
                VarStore store = VarStore.CreateVarStore();
                store.AddInt(3);
                store.AddWideStr(allianceId);
                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, store);
            }
        }

    }
}
