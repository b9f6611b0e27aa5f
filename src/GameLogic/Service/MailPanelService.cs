/*
 * Runs the mail window: it opens the mail panel, turns panel events into outgoing system-mail
 * requests and turns server replies and mail-change events back into panel updates. Panel buttons
 * such as read, pick or delete build a VarStore whose first int is a SystemMailSubMsg and send it
 * to the server; the reply arrives at OnMailHandler, which dispatches on the same sub-message to a
 * handler that reads a result code, prompts and refreshes the panel. Two views share the panel:
 * system mail filtered by mMailType, and private chats held in mFriendChatData. Start must run
 * before any handler, because it opens mPanel and registers every callback; Stop releases the
 * panel listeners and Destroy the server callback.
 */
using System.Collections.Generic;

namespace Civilization.GameLogic.Service
{
    public class MailPanelService : BaseService
    {
        /// <summary>
        /// Result codes in server replies; their numeric values 0 to 4 are the same integers
        /// PromptMessage switches on.
        /// </summary>
        public enum SystemMailResultCode
        {
            MAIL_CODE_FAILED = 0,
            MAIL_CODE_SUCCESS = 1,
            MAIL_CODE_ATTACHEMENT_UNPICKED = 2,
            MAIL_CODE_TOOL_BOX_INSUFFICIENCY = 3,
            MAIL_CODE_MAIL_NOT_FOUND = 4,
        }

        /// <summary>
        /// Sub-message ids, sent as the first int of each outgoing system-mail request and read
        /// back at the head of each reply.
        /// </summary>
        public enum SystemMailSubMsg
        {
            MAIL_SUB_MSG_DELETE = 1,
            MAIL_SUB_MSG_DELETE_ALL = 2,
            MAIL_SUB_MSG_PICK = 3,
            MAIL_SUB_MSG_PICK_ALL = 4,
            MAIL_SUB_MSG_READ = 5,
            MAIL_SUB_MSG_MASS = 6,
            MAIL_SUB_MSG_GROUP = 7,
        }

        /// <summary>
        /// Set by OpenPanel and cleared by Stop; most handlers check it for null, so they do
        /// nothing while the panel is closed.
        /// </summary>
        private UI.MailPanel mPanel = null;
        /// <summary>
        /// Backing list of private-chat conversations; read it only through mFriendChatData so the
        /// black-list filter is applied.
        /// </summary>
        private List<UI.FriendChatData> _mFriendChatData = null;

        /// <summary>
        /// The getter creates the list on first use, and on every read it also removes
        /// conversations whose Name is black-listed while FriendsDataService is running, so any
        /// read can shrink the list. The setter clears the old list before storing value and sorts
        /// the new one with SortChat; value must be non-null and must not be the list already held,
        /// or it is emptied by the Clear.
        /// </summary>
        private List<UI.FriendChatData> mFriendChatData
        {
            get
            {
                if (_mFriendChatData == null)
                {
                    _mFriendChatData = new List<UI.FriendChatData>();
                }

                if (API.DataService.StateRunning<FriendsDataService>())
                {
                    FriendsDataService friendsDataService = API.DataService.Get<FriendsDataService>();
                    // Walks backwards so removals do not shift the entries still to be checked.
                    for (int index = _mFriendChatData.Count - 1; index >= 0; index--)
                    {
                        if (friendsDataService.ContainsBlack(_mFriendChatData[index].Name))
                        {
                            _mFriendChatData.Remove(_mFriendChatData[index]);
                        }
                    }
                }

                return _mFriendChatData;
            }

            set
            {
                if (_mFriendChatData != null)
                {
                    _mFriendChatData.Clear();
                }

                _mFriendChatData = value;
                _mFriendChatData.Sort(SortChat);
            }
        }

        /// <summary>
        /// Mail-count setting read from game config in Start and passed as the first argument of
        /// every SetMailCount call.
        /// </summary>
        private int nMailCount = 0;


        /// <summary>
        /// Tab now shown; MAIL_TYPE_PLAYER means the private-chat view, and any other value filters
        /// the mail list through MailDataService.TurnMailType.
        /// </summary>
        private ServerData.SYETEM_MAIL_TYPE mMailType = ServerData.SYETEM_MAIL_TYPE.MAIL_TYPE_PLAYER;

        public MailPanelService()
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

        /// <summary>
        /// 添加选中状态
        /// </summary>
        /// <param name="chatData"></param>
        private void OnRecivedSecretMsg(UI.ChatData chatData)
        {
            // Adds an incoming private message to its conversation, flags it and moves it to the
            // top, then renumbers every conversation's index from 0. For example, with [A, B, C]
            // and a message for C, C gets the record and the list becomes [C, A, B] with indices
            // 0, 1, 2. The chat list is redrawn only when the chat tab is shown; otherwise only
            // the tab red dot is updated.
            if (mPanel == null || chatData == null)
            {
                return;
            }

            int index = HasFriendChat(chatData.UID);
            UI.FriendChatData friendChatData = null;
            // Existing conversation: the record is appended and the name refreshed, since the
            // message may carry a newer name than the stored one.
            if (index > -1)
            {
                mFriendChatData[index].mChatRecordList.Add(chatData);
                mFriendChatData[index].bFlag = true;
                mFriendChatData[index].Name = chatData.Name;
                friendChatData = mFriendChatData[index];
                mFriendChatData.RemoveAt(index);
                mFriendChatData.Insert(0, friendChatData);
            }
            else
            {
                // No conversation with this UID yet, so a new flagged one is started at the front.
                friendChatData = new UI.FriendChatData();
                friendChatData.Name = chatData.Name;
                friendChatData.PlayerUID = chatData.UID;
                friendChatData.bFlag = true;
                friendChatData.mChatRecordList.Add(chatData);
                mFriendChatData.Insert(0, friendChatData);
            }
            // Indices are reassigned after the move so each entry's index equals its list
            // position.
            for (int i = 0; i < mFriendChatData.Count; i++)
            {
                mFriendChatData[i].index = i;
            }

            if (mMailType != ServerData.SYETEM_MAIL_TYPE.MAIL_TYPE_PLAYER)
            {
                mPanel.UpdateTabRedPoint();
            }
            else
            {
                mPanel.SetMailCount(nMailCount, mFriendChatData.Count);
                mPanel.ShowSecretList(mFriendChatData, friendChatData, 0);
            }
           
        }

        private int SortChat(UI.FriendChatData data1, UI.FriendChatData data2)
        {
            // Comparer for List.Sort: nulls go to the end, then unflagged before flagged (false
            // compares lower than true), then by the Timer of each conversation's last record,
            // newest first. Both non-null entries must hold at least one chat record, as the last
            // element is read directly.
            if (data1 == null)
            {
                if (data2 == null)
                {
                    return 0;
                }
                return 1;
            }

            if(data2 == null)
            {
                return -1;
            }

            int result = data1.bFlag.CompareTo(data2.bFlag);
            
            if (result == 0)
            {
                // Arguments are swapped (data2 before data1) to make the time order descending.
                return data2.mChatRecordList[data2.mChatRecordList.Count-1].Timer.CompareTo(data1.mChatRecordList[data1.mChatRecordList.Count-1].Timer);
            }
        
            return result;
        }


        private int HasFriendChat(string uid)
        {
            // Returns the position of the conversation whose PlayerUID equals uid, or -1 if none;
            // uid must be non-null since Equals is called on it.
            if (mFriendChatData != null)
            {
                for (int i = 0; i < mFriendChatData.Count; i++)
                {
                    if (uid.Equals(mFriendChatData[i].PlayerUID))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        #region Chat Record

        private void OnMailHandler(Core.Var.VarStore args)
        {
            // Reply payload is read from position 2 onward: the sub-message there, then each
            // handler reads its result code at the next position (p is 3 when passed on).
            int p = 2;
            MailPanelService.SystemMailSubMsg eSubMsg =  (MailPanelService.SystemMailSubMsg)args.GetInt(p++);
            switch (eSubMsg)
            {
                case MailPanelService.SystemMailSubMsg.MAIL_SUB_MSG_DELETE:
                    {
                        OnDeleteMail(p, args);
                    }
                    break;
                case MailPanelService.SystemMailSubMsg.MAIL_SUB_MSG_DELETE_ALL:
                    {
                        OnDeleteMailAll(p, args);
                    }
                    break;
                case MailPanelService.SystemMailSubMsg.MAIL_SUB_MSG_PICK:
                    {
                        OnPickMail(p, args);
                    }
                    break;
                case MailPanelService.SystemMailSubMsg.MAIL_SUB_MSG_PICK_ALL:
                    {
                        OnPickMailAll(p, args);
                    }
                    break;
                case MailPanelService.SystemMailSubMsg.MAIL_SUB_MSG_READ:
                    {
                        OnReadMaill(p, args);
                    }
                    break;
                // Mass replies are handled like read replies and rebuild the filtered mail list.
                case MailPanelService.SystemMailSubMsg.MAIL_SUB_MSG_MASS:
                    {
                        OnReadMaill(p, args);
                    }
                    break;
                // Group replies and unknown sub-messages are ignored.
                default:
                    break;              
            }
        }

        private void OnDeleteMail(int p, Core.Var.VarStore args)
        {
            // A result of 1 clears the mail detail view, because the mail shown was the one
            // deleted.
            int nResult = args.GetInt(p++);
            PromptMessage(nResult, "MailPanel9");
            if(nResult == 1 && mPanel != null)
            {
                mPanel.ShowMailData(null);
            }
        }

        private void OnDeleteMailAll(int p, Core.Var.VarStore args)
        {
            // Only the prompt is shown; the list itself is refreshed through the MailRecord_Change
            // event, not here.
            int nResult = args.GetInt(p++);
            PromptMessage(nResult, "MailPanel9");
        }

        private void OnPickMail(int p, Core.Var.VarStore args)
        {
            int nResult = args.GetInt(p++);
            // Success gives no prompt; only failures and other codes show text.
            if(nResult != 1)
            {
                PromptMessage(nResult, "MailPanel8");
            }
  
            if(nResult == 1 && mPanel != null)
            {
                // After a successful pick the panel's pick button state is turned off.
                mPanel.SetPickState(false);
            }
           
        }

        private void OnPickMailAll(int p, Core.Var.VarStore args)
        {
            int nResult = args.GetInt(p++);
            if (nResult != 1)
            {
                PromptMessage(nResult, "MailPanel8");
            }

        }

        private void OnReadMaill(int p, Core.Var.VarStore args)
        {
            // Only a result of 1 rebuilds the list; other codes are silent here.
            int nResult = args.GetInt(p++);
            if(nResult == 1)
            {
                if (API.DataService.StateRunning<MailDataService>())
                {
                    List<ServerData.MailData> sortList = API.DataService.Get<MailDataService>().GetSortMailList();
                    if (mPanel != null)
                    {
                        int nindex = 0;
                        List<ServerData.MailData> list = new List<ServerData.MailData>();
                        // Keeps mail whose converted type matches the current tab and renumbers
                        // nIndex in list order. For example, sorted [system, player, system] on a
                        // system tab gives two entries with nIndex 0 and 1. nIndex is written onto
                        // the MailData objects taken from MailDataService.
                        for (int i = 0; i < sortList.Count; i++)
                        {
                            if(sortList[i] != null && MailDataService.TurnMailType(sortList[i].eMailType) == mMailType)
                            {
                                sortList[i].nIndex = nindex++;
                                list.Add(sortList[i]);
                            }
                        }
                        mPanel.UpdateMailList(list);
                    }
                }
            }
        }

        /// <summary>
        /// Turns a result code into system text: codes 0 and 1 join the caller's UI string key text
        /// with a failure or success text, codes 2 to 4 use fixed texts, and any other code shows
        /// nothing.
        /// </summary>
        private void PromptMessage(int nMsg, string str = "")
        {
            string strPrompt = string.Empty;
            switch (nMsg)
            {
                case 0:
                    strPrompt = API.StringHelper.StringBuilder(API.Text.GetUIString(str), API.Text.GetUIString("CreateRole_ProvinceFail"));
                    break;
                case 1:
                    strPrompt = API.StringHelper.StringBuilder(API.Text.GetUIString(str), API.Text.GetUIString("MailPanel13"));
                    break;
                case 2:
                    strPrompt = API.Text.GetUIString("MailPanel14");
                    break;
                case 3:
                    strPrompt = API.Text.GetUIString("MailPanel15");
                    break;
                case 4:
                    strPrompt = API.Text.GetUIString("MailPanel16");
                    break;
                default:

                    break;
            }
            // Empty text means an unhandled code, so no message is raised.
            if (!string.IsNullOrEmpty(strPrompt))
            {
                API.CommonUI.ShowSystemText(strPrompt, Civilization.Lanuch.SystemText.SystemType.Text, false);
            }
           
        }
        #endregion
        public override bool Start(Core.Var.VarStore varStore = null)
        {
            if (base.Start(varStore))
            {             
                // Reads the mail-count config with 0 as the fallback passed to IntParse, then
                // opens the panel; the count must be set first, as the panel handlers pass it on.
                nMailCount = API.StringHelper.IntParse(API.Text.GetGameConfigString(Define.GameConfigDefine.MailCount), 0);
                OpenPanel();
                return true;
            }
            return false;
        }

        private void OpenPanel()
        {
            // Listeners and the server callback are registered only when the panel was shown; if
            // ShowPanel returns null, no handler in this class will run.
            mPanel = Core.Helpers.Helper.GUI.ShowPanel<UI.MailPanel>(null);
            if (mPanel != null)
            {
                //注册响应
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_SYSTEM_MAIL, OnMailHandler);
                //事件响应
                API.Event.Add(Launch.Event.EventDefine.MailRecord_Change, OnChangeMail);
    
                //窗口响应
                mPanel.AddEventListener(Launch.Event.DispatchEventDefine.PANELEVENT_SHOW, OnPanelShow);
                mPanel.AddEventListener(Launch.Event.DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.AddEventListener(UI.MailPanel.OPEN_MAIL_TIME, OnClickMailTime);
                mPanel.AddEventListener(UI.MailPanel.OPEN_MAILTYPE, OnOpenMailByType);
                mPanel.AddEventListener(UI.MailPanel.QUERY_MAILDATA, QueryMailData);
                mPanel.AddEventListener(UI.MailPanel.DELETE_MAIL, DeleteMail);
                mPanel.AddEventListener(UI.MailPanel.DELETE_PLAYER_MAIL, DeletePlayerMail);
                mPanel.AddEventListener(UI.MailPanel.DELETE_ALLMAIL, DeleteMailAll);
                mPanel.AddEventListener(UI.MailPanel.RECEIVE_MAIL, ReceiveMail);
                mPanel.AddEventListener(UI.MailPanel.RECEIVE_ALLMAIL, ReceiveMailAll);
                mPanel.AddEventListener(UI.MailPanel.OPEN_WRITEMAIL, OpenWriteMail);
                mPanel.AddEventListener(UI.MailPanel.QUERY_CHAT, QueryChat);

                mPanel.AddEventListener(UI.MailPanel.SEND_SECRETMSG, SendSecretMsg);
                mPanel.AddEventListener(UI.MailPanel.ONCLICKITEM, OnClickItemHandler);
                mPanel.AddEventListener(UI.MailPanel.ONCLICKPOS, OnClickPosHandler);
            }
        }

        /// <summary>
        /// Reads world coordinates from slots 0 and 1, closes the mail window, then goes there: in
        /// the main scene the world map moves directly, otherwise the world scene is loaded at that
        /// position.
        /// </summary>
        private void OnClickPosHandler(Launch.Event.BubbleEventBase bEvent)
        {
            if(bEvent != null)
            {
                Core.Event.UIEvent args = bEvent as Core.Event.UIEvent;
                if (args != null)
                {
                    int x = args.data.GetInt(0);
                    int y = args.data.GetInt(1);

                    // The window is closed before navigating, so the map or scene change happens
                    // with the panel gone.
                    API.UIService.Close<MailPanelService>();
                    if (API.Scene.CurSceneType == Manager.SceneManager.SceneType.MainScene)
                    {
                        Scene.World.WorldMapManager.Instance.OnWorldMapGotoPos(x, y);
                    }
                    else
                    {
                        API.CommonUI.GotoWorldScene(x, y);
                    }
                }
            }
        }

        private void SendSecretMsg(Launch.Event.BubbleEventBase bEvent)
        {
            // Reads name and text as wide strings and the uid as a plain string, sends the private
            // message, then clears the input field.
            Core.Event.UIEvent args = bEvent as Core.Event.UIEvent;
            if (args != null && args.data != null)
            {
                string strName = args.data.GetWideStr(0);
                string uid = args.data.GetString(1);
                string text = args.data.GetWideStr(2);
                API.Chat.SendSecretChat(strName, uid, text);
                if (mPanel != null)
                {
                    mPanel.ClearCInputField();
                }
            }
        }

        /// <summary>
        /// Forwards a sent message to the panel's friend channel; mPanel is used without a null
        /// check, so call it only while the panel is open.
        /// </summary>
        public void SentSecretMsg(string name, string uid, string content)
        {
            mPanel.OnFreshFriendChannel(name, content);
        }

        /// <summary>
        /// Switches to the chat tab and rebuilds the conversation list. Also called with null from
        /// DeletePlayerMail and OnClickMailTime, as the event is not read.
        /// </summary>
        public void QueryChat(Launch.Event.BubbleEventBase bEvent)
        {
            mMailType =  ServerData.SYETEM_MAIL_TYPE.MAIL_TYPE_PLAYER;
            ChatDataService chatDataService = null;
            if (API.DataService.StateRunning<ChatDataService>())
            {
                chatDataService = API.DataService.Get<ChatDataService>();
                // Assigning goes through the setter, which sorts the new list; the check event is
                // sent after the list is taken.
                mFriendChatData = API.DataService.Get<ChatDataService>().GetAllSecretList();

                API.Event.Send(Launch.Event.EventDefine.OnCheckSecretMsg, null);
            }

            //有聊天信息
            if (mFriendChatData != null && mFriendChatData.Count > 0)
            {
                int index = 0;
                // Every conversation's index is set to its position, and any whose PlayerUID is in
                // UnreadPlayerRecord is flagged. The selection is the last unread match: unread at
                // positions 1 and 3 selects 3, and with none it stays 0.
                for (int i = 0; i < mFriendChatData.Count; i++)
                {
                    mFriendChatData[i].index = i;
                    // chatDataService is null when the service was not running; mFriendChatData
                    // then holds the previous list and no flags are set.
                    if (chatDataService != null && chatDataService.UnreadPlayerRecord.Contains(mFriendChatData[i].PlayerUID))
                    {
                        index = i;
                        mFriendChatData[i].bFlag = true;
                    }
                }

                if (mPanel != null)
                {
                    mPanel.SetMailCount(nMailCount, mFriendChatData.Count);
                    mPanel.ShowSecretList(mFriendChatData, mFriendChatData[index], index);
                }
            }
            else if (mPanel != null)
            {
                // No conversations: counts and list are shown empty.
                mPanel.SetMailCount(nMailCount, 0);
                mPanel.ShowSecretList(null, null, 0);
            }

            if (mPanel != null)
            {
                mPanel.UpdateTabRedPoint();
            }
        }

        /// <summary>
        /// 打开写邮件面板
        /// </summary>
        private void OpenWriteMail(Launch.Event.BubbleEventBase bEvent)
        {
            // Passes the event data to the write-mail window when present, or opens it with null;
            // nothing opens if the event is not a UIEvent.
            Core.Event.UIEvent args = bEvent as Core.Event.UIEvent;
            if(args != null && args.data != null)
            {
                API.UIService.Open<WriteMailPanelService>(args.data);
            }

            else if (args != null)
            {
                API.UIService.Open<WriteMailPanelService>(null);
            }
        }

        /// <summary>
        /// 领取全部邮件附件
        /// </summary>
        private void ReceiveMailAll(Launch.Event.BubbleEventBase bEvent)
        {
            // Pick-all carries only the sub-message; the reply arrives at OnMailHandler and goes
            // to OnPickMailAll.
            Core.Var.VarStore varStore = Core.Var.VarStore.CreateVarStore();
            varStore.AddInt((int)MailPanelService.SystemMailSubMsg.MAIL_SUB_MSG_PICK_ALL);
            Core.Helpers.Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_SYSTEM_MAIL, varStore);
        }

        /// <summary>
        /// 领取邮件附件
        /// </summary>
        private void ReceiveMail(Launch.Event.BubbleEventBase bEvent)
        {
            // Sends a pick request for the mail uid in slot 0; the reply goes to OnPickMail.
            Core.Event.UIEvent args = bEvent as Core.Event.UIEvent;
            if(args != null && args.data != null)
            {
                string strUid = args.data.GetString(0);
                Core.Var.VarStore varStore = Core.Var.VarStore.CreateVarStore();
                varStore.AddInt((int)MailPanelService.SystemMailSubMsg.MAIL_SUB_MSG_PICK);
                varStore.AddString(strUid);
                Core.Helpers.Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_SYSTEM_MAIL, varStore);
            }
        }

       
        /// <summary>
        /// 删除全部邮件
        /// </summary>
        private void DeleteMailAll(Launch.Event.BubbleEventBase bEvent)
        {
            // The delete-all request is sent and the received-mail serial is cleared straight
            // away, before the server's result arrives.
            Core.Var.VarStore varStore = Core.Var.VarStore.CreateVarStore();
            varStore.AddInt((int)MailPanelService.SystemMailSubMsg.MAIL_SUB_MSG_DELETE_ALL);
            Core.Helpers.Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_SYSTEM_MAIL, varStore);
            if(API.DataService.StateRunning<MailDataService>())
            {
                API.DataService.Get<MailDataService>().ClearReceivedMailSerial();
            }
        }



        /// <summary>
        /// 删除选中邮件
        /// </summary>
        private void DeleteMail(Launch.Event.BubbleEventBase bEvent)
        {
            // Sends a delete request for the mail uid in slot 0; the reply goes to OnDeleteMail.
            Core.Event.UIEvent args = bEvent as Core.Event.UIEvent;
            if(args != null && args.data != null)
            {
                string strUid = args.data.GetString(0);
                Core.Var.VarStore varStore = Core.Var.VarStore.CreateVarStore();
                varStore.AddInt((int)MailPanelService.SystemMailSubMsg.MAIL_SUB_MSG_DELETE);
                varStore.AddString(strUid);
                Core.Helpers.Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_SYSTEM_MAIL, varStore);
            }
        }

        /// <summary>
        /// 删除玩家邮件
        /// </summary>
        private void DeletePlayerMail(Launch.Event.BubbleEventBase bEvent)
        {
            // Private conversations are deleted locally through ChatDataService, with no server
            // message, then QueryChat rebuilds and redraws the chat list.
            Core.Event.UIEvent args = bEvent as Core.Event.UIEvent;
            if (args != null && args.data != null)
            {
                string strUid = args.data.GetString(0);
                if (API.DataService.StateRunning<ChatDataService>())
                {
                    API.DataService.Get<ChatDataService>().DeleteSecreMsg(strUid);
                    QueryChat(null);
                }
            }
        }

        /// <summary>
        /// 监听邮件列表改变
        /// </summary>
        private void OnChangeMail(Civilization.GameLogic.Event.ObjectEvent oEvent)
        {
            // Reacts to mail-record changes: on a mail tab it rebuilds the filtered list, count
            // and red dot; on the chat tab it treats object 0 of the event data as a new chat
            // message. Events with null data are ignored.
            if (mPanel != null && oEvent != null && oEvent.data != null)
            {
                if (mMailType != ServerData.SYETEM_MAIL_TYPE.MAIL_TYPE_PLAYER)
                {
                    if (API.DataService.StateRunning<MailDataService>())
                    {
                        MailDataService mailDataService = API.DataService.Get<MailDataService>();
                        List<ServerData.MailData> sortList = mailDataService.GetSortMailList();
                        //筛选预处理
                        int index = 0;
                        List<ServerData.MailData> list = new List<ServerData.MailData>();
                        // Same filter and nIndex renumbering as OnReadMaill, with the count shown
                        // taken from the filtered list.
                        for (int i = 0; i < sortList.Count; i++)
                        {
                            if(sortList[i] != null && MailDataService.TurnMailType(sortList[i].eMailType) == mMailType)
                            {
                                sortList[i].nIndex = index++;
                                list.Add(sortList[i]);
                            }
                        }
                        mPanel.UpdateMailList(list);
                        mPanel.SetMailCount(nMailCount, list.Count);
                        mPanel.UpdateTabRedPoint();
                    }
                }
                else
                {
                    mPanel.UpdateTabRedPoint();
                    if (oEvent.data.GetCount() > 0)
                    {
                        // Anything that is not a ChatData in slot 0 is skipped, so only chat
                        // records reach OnRecivedSecretMsg.
                        UI.ChatData chatData = oEvent.data.GetObject(0) as UI.ChatData;
                        if (chatData != null)
                        {
                            OnRecivedSecretMsg(chatData);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 请求邮件信息
        /// </summary>
        private void QueryMailData(Launch.Event.BubbleEventBase bEvent)
        {
            Core.Event.UIEvent args = bEvent as Core.Event.UIEvent;
            if (args != null && args.data != null)
            {
                // Asks the server to read the mail uid in slot 0; the reply is handled by
                // OnReadMaill.
                string strUid = args.data.GetString(0); 
                Core.Var.VarStore varStore = Core.Var.VarStore.CreateVarStore();
                varStore.AddInt((int)MailPanelService.SystemMailSubMsg.MAIL_SUB_MSG_READ);
                varStore.AddString(strUid);
                Core.Helpers.Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_SYSTEM_MAIL, varStore);
            }
        }

        /// <summary>
        /// 邮件系统分页
        /// </summary>
        private void OnOpenMailByType(Launch.Event.BubbleEventBase bEvent)
        {
            // Mail type comes from slot 0; the open-first-unread flag is optional in slot 1 and
            // defaults to false.
            Core.Event.UIEvent args = bEvent as Core.Event.UIEvent;
            if(args != null && args.data != null)
            {
                ServerData.SYETEM_MAIL_TYPE type = (ServerData.SYETEM_MAIL_TYPE)args.data.GetInt(0);
                bool openUnread = false;
                if (args.data.GetCount() > 1)
                {
                    openUnread = args.data.GetBool(1);
                }
                OnOpenMailByType(type, openUnread);
            }
        }

        /// <summary>
        /// Shows one mail type: mMailType stores the converted type, but the list is fetched with
        /// the type as passed, and MAIL_TYPE_MAX fetches all mail. With openUnread the first mail
        /// whose bReadFlag is false is selected, else the first; for example read flags [true,
        /// false, false] select index 1.
        /// </summary>
        private void OnOpenMailByType(ServerData.SYETEM_MAIL_TYPE type, bool openUnread)
        {
            if (!API.DataService.StateRunning<MailDataService>())
            {
                return;
            }
            mMailType = MailDataService.TurnMailType(type);
            List<ServerData.MailData> list;
            if (type == ServerData.SYETEM_MAIL_TYPE.MAIL_TYPE_MAX)
            {
                list = API.DataService.Get<MailDataService>().MailData;
            }
            else
            {
                list = API.DataService.Get<MailDataService>().GetMailDataListByType(type);
            }

            if (mPanel != null)
            {
                mPanel.SetHightButton(mMailType);
                mPanel.SetMailCount(nMailCount, list.Count);
                //选中一个邮件，右边显示
                if (openUnread)
                {
                    // Returns after the first unread match so ShowMailAll is called only once.
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (!list[i].bReadFlag)
                        {
                            mPanel.ShowMailAll(list, i);
                            return;
                        }
                    }
                }
                mPanel.ShowMailAll(list, 0);
            }
        }

        /// <summary>
        /// 未读邮件显示
        /// </summary>
        private void OnClickMailTime(Launch.Event.BubbleEventBase bEvent)
        {
            // Picks the tab for the newest content and needs both data services. The first
            // non-system mail in the sorted list decides: if the first conversation's last record
            // has a later Timer than that mail's lPostTime, the chat tab opens, otherwise that
            // mail's type opens. With only system mail, the first mail's type opens on its first
            // unread; with no mail but some conversations, the chat tab opens.
            if (!API.DataService.StateRunning<MailDataService>() || !API.DataService.StateRunning<ChatDataService>())
            {
                return;
            }
            List<ServerData.MailData> mailData = API.DataService.Get<MailDataService>().GetSortMailList();
            // Assigning goes through the setter, so the conversations are sorted before the first
            // one is read.
            mFriendChatData = API.DataService.Get<ChatDataService>().GetAllSecretList();
            if(mailData == null || mFriendChatData == null)
            {
                return;
            }
            
      
            for (int i = 0; i < mailData.Count; i++)
            {
                if (!MailDataService.IsSystemMail(mailData[i].eMailType)) //非系统邮件
                {
                    // No conversation or an empty first one means there is no chat time to
                    // compare, so the mail's type opens.
                    if (mFriendChatData.Count == 0 || mFriendChatData[0].mChatRecordList.Count == 0) //没有私聊记录
                    {
                        OnOpenMailByType(mailData[i].eMailType, false);
                        // The highlight is set again with the unconverted type, replacing the one
                        // OnOpenMailByType set; mPanel is used unchecked here.
                        mPanel.SetHightButton(mailData[i].eMailType);
                    }
                    else if (mFriendChatData[0].mChatRecordList[mFriendChatData[0].mChatRecordList.Count - 1].Timer > mailData[i].lPostTime) //私聊时间最新
                    {
                        QueryChat(null);
                    }
                    else
                    {
                        OnOpenMailByType(mailData[i].eMailType, false);
                        mPanel.SetHightButton(mailData[i].eMailType);
                    }
                    return;
                }
            }

            if (mailData.Count > 0)
            {
                OnOpenMailByType(mailData[0].eMailType, true);
                mPanel.SetHightButton(mailData[0].eMailType);
            }
            else if (mFriendChatData.Count > 0)
            {
                QueryChat(null);
            }
        }

        /// <summary>
        /// 列表选中事件
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnClickItemHandler(Launch.Event.BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                // Unlike the other handlers this reads a Launch BubbleEvent; slot 0 is the chat
                // record, slot 1 a name and slot 2 an optional team that defaults to 0.
                Launch.Event.BubbleEvent args = bEvent as Launch.Event.BubbleEvent;
                if (args != null)
                {
                    UI.ChatData chatData = args.data.GetObject(0) as UI.ChatData;
                    string strName = args.data.GetString(1);
                    int team = 0;
                    if (args.data.GetCount() > 2)
                    {
                        team = args.data.GetInt(2);
                    }
                    // Clicking one's own message does nothing; others open the role-info window
                    // with the VarStore built in this order: an int 0, the chat record, the name,
                    // then the team.
                    if (chatData != null && !chatData.Self)
                    {
                        Core.Var.VarStore varStore = Core.Var.VarStore.CreateVarStore();
                        varStore.AddInt(0);
                        varStore.AddObject(chatData);         
                        varStore.AddString(strName);
                        varStore.AddInt(team);
                        API.UIService.Open<RoleInfoPanelService>(varStore);
                    }
                }
            }
        }

        private void OnPanelShow(Launch.Event.BubbleEventBase bEvent)
        { 
            // Each time the panel is shown it resets to the system tab, listing system mail with
            // the first selected; nothing happens unless both data services are running.
            if(API.DataService.StateRunning<MailDataService>() && API.DataService.StateRunning<ChatDataService>())
            {
                MailDataService mailDataService = API.DataService.Get<MailDataService>();
                mMailType = MailDataService.TurnMailType(ServerData.SYETEM_MAIL_TYPE.MAIL_TYPE_SYSTEM);
                List<ServerData.MailData> list = mailDataService.GetMailDataListByType(ServerData.SYETEM_MAIL_TYPE.MAIL_TYPE_SYSTEM);                
        
                if (mPanel != null)
                {
                    mPanel.ShowMailAll(list, 0);
                    mPanel.SetMailCount(nMailCount, list.Count);
                    mPanel.UpdateTabRedPoint();
                }
            }
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // Removes the panel listeners and the change-event handler, hides the panel and
                // clears mPanel so guarded handlers stop acting. The server mail callback is left
                // registered here and removed in Destroy.
                mPanel.RemoveEventListener(Launch.Event.DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.RemoveEventListener(Launch.Event.DispatchEventDefine.PANELEVENT_SHOW, OnPanelShow);
                mPanel.RemoveEventListener(UI.MailPanel.OPEN_MAIL_TIME, OnClickMailTime);
                mPanel.RemoveEventListener(UI.MailPanel.OPEN_MAILTYPE, OnOpenMailByType);
                mPanel.RemoveEventListener(UI.MailPanel.QUERY_MAILDATA, QueryMailData);
                mPanel.RemoveEventListener(UI.MailPanel.DELETE_PLAYER_MAIL, DeletePlayerMail);
                mPanel.RemoveEventListener(UI.MailPanel.DELETE_MAIL, DeleteMail);
                mPanel.RemoveEventListener(UI.MailPanel.DELETE_ALLMAIL, DeleteMailAll);
                mPanel.RemoveEventListener(UI.MailPanel.RECEIVE_MAIL, ReceiveMail);
                mPanel.RemoveEventListener(UI.MailPanel.RECEIVE_ALLMAIL, ReceiveMailAll);
                mPanel.RemoveEventListener(UI.MailPanel.OPEN_WRITEMAIL, OpenWriteMail);
                mPanel.RemoveEventListener(UI.MailPanel.QUERY_CHAT, QueryChat);

                mPanel.RemoveEventListener(UI.MailPanel.SEND_SECRETMSG, SendSecretMsg);
                mPanel.RemoveEventListener(UI.MailPanel.ONCLICKITEM, OnClickItemHandler);

                API.Event.Remove(Launch.Event.EventDefine.MailRecord_Change, OnChangeMail);

                Core.Helpers.Helper.GUI.HidePanel<UI.MailPanel>();

                // Cleared after the listeners are removed, since those calls go through mPanel.
                mPanel = null;

                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                // Destroys the panel and unregisters the server mail callback added in OpenPanel.
                Core.Helpers.Helper.GUI.DestroyPanel<UI.MailPanel>();
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_SYSTEM_MAIL, OnMailHandler);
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

        private void OnCloseHandler(Launch.Event.BubbleEventBase bEvent)
        {
            // Close requests from the panel go through UIService instead of touching the panel
            // directly.
            API.UIService.Close<MailPanelService>();
        }
    }
}
