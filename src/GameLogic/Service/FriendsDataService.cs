/*
 * Keeps the local player's friend, friend-request, contact and blacklist tables and sends
 * friend-related requests to the server. Each outgoing request packs a CS_SUB_MSG code and then
 * the target name into a VarStore and sends it as an M2L_CUSTOM_MSG. Create builds the four record
 * objects, Start queries them and subscribes to their change callbacks, Stop clears and
 * unsubscribes them, and Destroy releases them, so Create must run before Start for any data to
 * load. When a record changes, its handler redraws the FriendsPanelService view if that panel is
 * running. Adding a friend takes two steps: a blacklist query goes out first, and the real friend
 * request is sent only when the reply says "not in blacklist" and the pending query type is
 * AddFriend.
 */
using System.Collections.Generic;
using UnityEngine;
using Civilization.Core.Timer;
using Civilization.Launch;
using Civilization.Core.Var;
using Civilization.Core.Net;
using Civilization.GameLogic;
using Civilization.Core.Helpers;
using Civilization.GameLogic.UI;
using Event = Civilization.Launch.Event.EventDefine;
using Civilization.Lanuch;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Net;
namespace Civilization.GameLogic.Service
{
    public class FriendsDataService : BaseService
    {
        /// <summary>
        /// Sub-message codes sent as the first int of every outgoing friend request; the numbers
        /// are what the server receives, so changing one changes the request it sees.
        /// </summary>
        public enum CS_SUB_MSG
        {
            CS_FRIEND_REQUEST_ADD_FRIEND = 2,           //请求好友
            CS_FRIEND_CONFIRM_ADD_FRIEND = 3,           //确认请求
            CS_FRIEND_DELETE_APPLY = 4,                 //拒绝请求
            CS_FRIEND_REQUEST_DELETE_FRIEND = 5,        //删除好友
            CS_FRIEND_ADD_BLACKLIST = 6,                //添加黑名单
            CS_FRIEND_DELETE_BLACKLIST = 7,             //删除黑名单
            CS_FRIEND_REFRESH_BLACK = 10,               //黑名单变化通知
            CS_FRIEND_REQUEST_ADD_CNNTACT = 11,         //请求添加联系人
            CS_FRIEND_REQUEST_DELETE_CNNTACT = 12,      //请求删除联系人
            CS_FRIEND_REQUEST_IS_IN_BLACK = 13,         //请求是否在黑名单
        }

        /// <summary>
        /// Result codes read from field 2 of a C2M_FRIEND_MSG reply in OnFriendMsg; 0 means the
        /// queried player is on the blacklist, 1 means not.
        /// </summary>
        private enum S2CFrienMsg
        {
            S2C_MSG_IN_BLACK = 0,                       //返回是否在黑名单
            S2C_MSG_NOT_IN_BLACK = 1,                   //返回不在黑名单
        }

        public FriendsDataService()
        {

        }

        /// <summary>
        /// Records why the last blacklist query was sent, because OnFriendMsg reads this stored
        /// value rather than anything in the reply; only AddFriend triggers a follow-up request
        /// there.
        /// </summary>
        public enum AskInBlackListType
        {
            AddFriend = 0,
            SendMail = 1,
        }
        //黑名单查询类型
        private AskInBlackListType mAskInBlackListType;

        //好友请求附加文本
        private string mAddFriendAdditional;

        //好友表项
        private FriendsRecord mFriendsRecord;

        //好友请求表
        private FriendsApplyRecord mFriendsApplyRecord;

        //联系人表
        private ContactsRecord mContactsRecord;

        //黑名单表
        private BlackListRecord mBlackListRecord;

        /// <summary>
        /// Like the other three list properties, this reads straight through the record field, so
        /// it throws if used before Create or after Destroy, when that field is null.
        /// </summary>
        public List<FriendsData> FriendsData
        {
            get { return mFriendsRecord.Data; }
        }

        public List<FriendsApplyData> ApplyFriendsData
        {
            get { return mFriendsApplyRecord.Data; }
        }

        public List<ContactsData> ContactsData
        {
            get { return mContactsRecord.Data; }
        }

        public List<BlackListData> BlackListData
        {
            get { return mBlackListRecord.Data; }
        }

        /// <summary>
        /// Linear scan with exact, case-sensitive string equality on playerName; an empty blacklist
        /// returns false.
        /// </summary>
        public bool ContainsBlack(string playerName)
        {
            for (int i = 0; i < BlackListData.Count; i++)
            {
                if (BlackListData[i].playerName == playerName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first entry whose name matches, or null if none does, so callers must check
        /// for null.
        /// </summary>
        public FriendsData GetFriendByName(string playerName)
        {
            for (int i = 0; i < FriendsData.Count; i++)
            {
                if (FriendsData[i].playerName == playerName)
                {
                    return FriendsData[i];
                }
            }
            return null;
        }

        public bool ContainsFriend(string playerName)
        {
            for (int i = 0; i < FriendsData.Count; i++)
            {
                if (FriendsData[i].playerName == playerName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Matches on uID instead of playerName; an empty uid string only matches entries whose uID
        /// is also empty.
        /// </summary>
        public bool ContainsBlackByUID(string playerUID)
        {
            for (int i = 0; i < BlackListData.Count; i++)
            {
                if (BlackListData[i].uID == playerUID)
                {
                    return true;
                }
            }
            return false;
        }

        public bool ContainsFriendByUID(string playerUID)
        {
            for (int i = 0; i < FriendsData.Count; i++)
            {
                if (FriendsData[i].uID == playerUID)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Silently does nothing when the record is null (before Create or after Destroy), so the
        /// callback is never registered and no error is reported.
        /// </summary>
        public void RegisterBlackHandler(DelegateFunction<BlackListData> callback)
        {
            if (mBlackListRecord != null)
            {
                mBlackListRecord.RegistCallback(callback);
            }
        }

        public void UnregisterBlackHandler(DelegateFunction<BlackListData> callback)
        {
            if (mBlackListRecord != null)
            {
                mBlackListRecord.UnRegistCallback(callback);
            }
        }

        public void RegisterFriendsHandler(DelegateFunction<FriendsData> callback)
        {
            if (mFriendsRecord != null)
            {
                mFriendsRecord.RegistCallback(callback);
            }
        }

        public void UnregisterFriendsHandler(DelegateFunction<FriendsData> callback)
        {
            if (mFriendsRecord != null)
            {
                mFriendsRecord.UnRegistCallback(callback);
            }
        }

        public void RegisterContactsHandler(DelegateFunction<ContactsData> callback)
        {
            if (mContactsRecord != null)
            {
                mContactsRecord.RegistCallback(callback);
            }
        }

        public void UnregisterContactsHandler(DelegateFunction<ContactsData> callback)
        {
            if (mContactsRecord != null)
            {
                mContactsRecord.UnRegistCallback(callback);
            }
        }

        /// <summary>
        /// Does not send the friend request itself; the note is parked in a field and sent later
        /// from OnFriendMsg once the blacklist reply arrives. Calling this again before the reply
        /// overwrites the note, so the reply uses the last one stored.
        /// </summary>
        public void AddFriend(string playerName, string additional)
        {
            mAddFriendAdditional = additional;
            AskInBlackList(playerName);
        }

        /// <summary>
        /// Payload shape shared by the one-name requests below: int sub-code, then the name as a
        /// wide string, sent as M2L_CUSTOM_MSG. Local tables are not edited here; they change when
        /// the record updates.
        /// </summary>
        public void DelPlayer(string playerName)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)CS_SUB_MSG.CS_FRIEND_REQUEST_DELETE_FRIEND);
            varStore.AddWideStr(playerName);
            Helper.Net.SendCustom((ushort)CustomMessageID.M2L_CUSTOM_MSG, varStore);
        }

        public void AddContact(string playerName)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)CS_SUB_MSG.CS_FRIEND_REQUEST_ADD_CNNTACT);
            varStore.AddWideStr(playerName);
            Helper.Net.SendCustom((ushort)CustomMessageID.M2L_CUSTOM_MSG, varStore);
        }

        public void DelContact(string playerName)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)CS_SUB_MSG.CS_FRIEND_REQUEST_DELETE_CNNTACT);
            varStore.AddWideStr(playerName);
            Helper.Net.SendCustom((ushort)CustomMessageID.M2L_CUSTOM_MSG, varStore);
        }

        public void AddBlackList(string playerName)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)CS_SUB_MSG.CS_FRIEND_ADD_BLACKLIST);
            varStore.AddWideStr(playerName);

            Helper.Net.SendCustom((ushort)CustomMessageID.M2L_CUSTOM_MSG, varStore);
        }

        public void DelBlackList(string playerName)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)CS_SUB_MSG.CS_FRIEND_DELETE_BLACKLIST);
            varStore.AddWideStr(playerName);

            Helper.Net.SendCustom((ushort)CustomMessageID.M2L_CUSTOM_MSG, varStore);
        }

        /// <summary>
        /// Gives the same answer as ContainsBlack; the extra checks only short-circuit a null or
        /// empty Data list.
        /// </summary>
        public bool IsBlack(string strName)
        {
            if (BlackListData != null && BlackListData.Count > 0)
            {
                for (int i = 0; i < BlackListData.Count; i++)
                {
                    if (strName == BlackListData[i].playerName)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Accepts a pending request by player name; the apply record is expected to update from
        /// the server afterwards, which fires OnApplyFriendsRecordChange.
        /// </summary>
        public void ConfirmAddPlayer(string playerName)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)CS_SUB_MSG.CS_FRIEND_CONFIRM_ADD_FRIEND);
            varStore.AddWideStr(playerName);
            Helper.Net.SendCustom((ushort)CustomMessageID.M2L_CUSTOM_MSG, varStore);
        }

        public void RefuseAddPlayer(string playerName)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)CS_SUB_MSG.CS_FRIEND_DELETE_APPLY);
            varStore.AddWideStr(playerName);
            Helper.Net.SendCustom((ushort)CustomMessageID.M2L_CUSTOM_MSG, varStore);
        }
        //**************
        //service接口
        //***************
        public override bool Start(VarStore varStore = null)
        {
            // Records are queried and subscribed only after base.Start succeeds; null checks cover
            // a Start before Create. The friend-message handler is registered even when the
            // records are missing.
            if (base.Start(varStore))
            {
                if (mFriendsRecord != null)
                {
                    mFriendsRecord.QueryData();
                    mFriendsRecord.RegistCallback(OnFriendsRecordChange);
                }
                if (mFriendsApplyRecord != null)
                {
                    mFriendsApplyRecord.QueryData();
                    mFriendsApplyRecord.RegistCallback(OnApplyFriendsRecordChange);
                }
                if (mContactsRecord != null)
                {
                    mContactsRecord.QueryData();
                    mContactsRecord.RegistCallback(OnContactsRecordChange);
                }
                if (mBlackListRecord != null)
                {
                    mBlackListRecord.QueryData();
                    mBlackListRecord.RegistCallback(OnBlacklistRecordChange);
                }
                API.Recived.RegistCustomCallback(GameMessageID.C2M_FRIEND_MSG, OnFriendMsg);
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            // Mirrors Start step for step, so Reset's Stop-then-Start pairs each callback
            // registration with one removal and reloads data from empty tables.
            if (base.Stop())
            {
                if (mFriendsRecord != null)
                {
                    mFriendsRecord.Clear();
                    mFriendsRecord.UnRegistCallback(OnFriendsRecordChange);
                }
                if (mFriendsApplyRecord != null)
                {
                    mFriendsApplyRecord.Clear();
                    mFriendsApplyRecord.UnRegistCallback(OnApplyFriendsRecordChange);
                }
                if (mContactsRecord != null)
                {
                    mContactsRecord.Clear();
                    mContactsRecord.UnRegistCallback(OnContactsRecordChange);
                }
                if (mBlackListRecord != null)
                {
                    mBlackListRecord.Clear();
                    mBlackListRecord.UnRegistCallback(OnBlacklistRecordChange);
                }
                API.Recived.UnRegistCustomCallback(GameMessageID.C2M_FRIEND_MSG, OnFriendMsg);
                return true;
            }
            return false;
        }

        public override bool Create()
        {
            // Creates fresh, empty records; Start depends on these being non-null before it can
            // query anything.
            if (base.Create())
            {
                mFriendsRecord = new FriendsRecord();
                mFriendsApplyRecord = new FriendsApplyRecord();
                mContactsRecord = new ContactsRecord();
                mBlackListRecord = new BlackListRecord();
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            // Releases each record and nulls the field; afterwards the list properties throw and
            // the Register/Unregister methods become no-ops. Stop is not called from here.
            if (base.Destroy())
            {
                if (mFriendsRecord != null)
                {
                    mFriendsRecord.Destory();
                    mFriendsRecord = null;
                }
                if (mFriendsApplyRecord != null)
                {
                    mFriendsApplyRecord.Destory();
                    mFriendsApplyRecord = null;
                }
                if (mContactsRecord != null)
                {
                    mContactsRecord.Destory();
                    mContactsRecord = null;
                }
                if (mBlackListRecord != null)
                {
                    mBlackListRecord.Destory();
                    mBlackListRecord = null;
                }
                return true;
            }
            return false;
        }

        public override bool Reset()
        {
            // Stop clears the tables and drops the callbacks, then Start queries again with no
            // VarStore argument.
            if (base.Reset())
            {
                Stop();
                Start();
                return true;
            }
            return false;
        }

        //*******
        //事件接收
        //*******
        private void OnBlacklistRecordChange(RecordMode mode, Record<BlackListData> record, BlackListData item, int row)
        {
            // Ignores mode, item and row and redraws the whole list, and only while the friends
            // panel is running.
            if (API.UIService.StateRunning<FriendsPanelService>())
            {
                var view = API.UIService.Get<FriendsPanelService>();
                view.ShowBlacklist(record.Data);
            }
        }

        private void OnContactsRecordChange(RecordMode mode, Record<ContactsData> record, ContactsData item, int row)
        {
            if (API.UIService.StateRunning<FriendsPanelService>())
            {
                var view = API.UIService.Get<FriendsPanelService>();
                view.ShowContacts(record.Data);
            }
        }

        private void OnApplyFriendsRecordChange(RecordMode mode, Record<FriendsApplyData> record, FriendsApplyData item, int row)
        {
            // Redraws the panel's request list when the panel is running; unlike the other
            // handlers it also checks that the view is not null.
            if (API.UIService.StateRunning<FriendsPanelService>())
            {
                var view = API.UIService.Get<FriendsPanelService>();
                if(view != null)
                    view.ShowApply(record.Data);
            }

            // Broadcast happens whether or not the panel is open: the bool is true while any
            // request remains, e.g. accepting the last of one request leaves Count 0 and sends
            // false.
            if (record.Data != null)
            {
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddBool(record.Data.Count > 0);
                API.Event.Send(Civilization.Launch.Event.EventDefine.FriendApplyRecord_Change, varStore);
            }
        }

        private void OnFriendsRecordChange(RecordMode mode, Record<FriendsData> record, FriendsData item, int row)
        {
            if (API.UIService.StateRunning<FriendsPanelService>())
            {
                var view = API.UIService.Get<FriendsPanelService>();
                view.ShowFriends(record.Data);
            }
        }

        /// <summary>
        /// Stores the query type before sending, because OnFriendMsg has only this field to decide
        /// what to do with the reply. Payload: code 13, the name as a wide string, then uid as a
        /// narrow string (empty by default).
        /// </summary>
        public void AskInBlackList(string playerName, string uid = "", AskInBlackListType askInBlackListType = AskInBlackListType.AddFriend)
        {
            mAskInBlackListType = askInBlackListType;

            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)CS_SUB_MSG.CS_FRIEND_REQUEST_IS_IN_BLACK);
            varStore.AddWideStr(playerName);
            varStore.AddString(uid);
            Helper.Net.SendCustom((ushort)CustomMessageID.M2L_CUSTOM_MSG, varStore);
        }

        private void OnFriendMsg(VarStore args)
        {
            // Reply layout: field 2 is the result code, field 3 the player name as a wide string,
            // field 4 the uid; any other code is ignored.
            int resultCode = args.GetInt(2);
            if (resultCode == (int)S2CFrienMsg.S2C_MSG_IN_BLACK)
            {
                // Player is blacklisted: a system text is shown and no friend request is sent.
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UIFunc1008"), Civilization.Lanuch.SystemText.SystemType.Text, false);
            }
            else if (resultCode == (int)S2CFrienMsg.S2C_MSG_NOT_IN_BLACK)
            {
                string name = args.GetWideStr(3);
                string uid = args.GetString(4);
                // Uses whichever query type was stored last, and takes the target name from the
                // reply rather than from the original call.
                if (mAskInBlackListType == AskInBlackListType.AddFriend)
                {
                    VarStore varStore = VarStore.CreateVarStore();
                    varStore.AddInt((int)CS_SUB_MSG.CS_FRIEND_REQUEST_ADD_FRIEND);
                    varStore.AddWideStr(name);
                    // Sends the note saved by AddFriend; with SendMail queries nothing is sent
                    // here.
                    varStore.AddWideStr(mAddFriendAdditional);
                    Helper.Net.SendCustom((ushort)CustomMessageID.M2L_CUSTOM_MSG, varStore);
                }
            }
        }
    }
}
