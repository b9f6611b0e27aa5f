/*
 * Keeps the client's chat state. It reads channel messages and secret messages from events,
 * filters them, and stores channel messages in ChatHistoryDataManager's shared per-channel
 * collections. Secret messages go to disk through LocalSecretMsg. It also builds sorted lists with
 * time labels for display. Create must run before Start so that head and mSecretMsg exist. Start
 * reads config values and subscribes the handlers, and Stop unsubscribes them and clears the
 * timers. Send cooldowns run as named count timers whose ticks update the public CD properties,
 * and changes to unread secret senders are broadcast as MailRecord_Change.
 */
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Chat;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;
using Civilization.Lanuch.SystemText;
using Civilization.Lanuch.Utils;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// 聊天数据服务
    /// </summary>
    public class ChatDataService : BaseService
    {
        /// <summary>
        /// Each key is used twice: Start reads the configured cooldown length under it, and the
        /// FreshXChatCD methods name their count timer with it, so IsHaveTimer and DestroyTimer
        /// find the same timer.
        /// </summary>
        private const string WorldChatCDKey = "WroldChatCD";
        private const string RegionChatCDKey = "RegionChatCD";
        private const string AncientChatCDKey = "AncientChatCD";
        /// <summary>
        /// Local store for secret messages. It is created in Create and set to null in Destroy.
        /// Every method that uses it skips the work, or returns an empty result, while it is null.
        /// </summary>
        private LocalSecretMsg mSecretMsg;
        /// <summary>
        /// UIDs of players who sent secret messages that are still unread, each held once; the
        /// Count is the unread number given by GetUnreadSecretMsgCount.
        /// </summary>
        private List<string> mUnreadSecretPlayerId = new List<string>();

        //世界聊天倒计时
        private int cfgWroldChatCD;
        //战盟聊天倒计时
        private int cfgRegionChatCD;
        //上古战场聊天倒计时
        private int cfgAncientChatCD;

        /// <summary>
        /// Returns the live field rather than a copy, so a caller that edits this list changes the
        /// unread state directly; the setter has an empty body.
        /// </summary>
        public List<string> UnreadPlayerRecord
        {
            get { return this.mUnreadSecretPlayerId; }
            private set { }
        }

        /// <summary>
        /// Remaining cooldown counts. They are set by the timer ticks, stay at 0 after a timer
        /// ends, and are set back to 0 by Stop for world and region.
        /// </summary>
        public int WroldChatCD { get; private set; }
        public int RegionChatCD { get; private set; }
        public int AncientChatCD { get; private set; }

        /// <summary>
        /// Level limits read from game config in Start, with 0 passed to IntParse as the fallback
        /// for a missing or unparsable value.
        /// </summary>
        public int WorldChatLevelLimt { get; private set; }
        public int RegionChatLevelLimt { get; private set; }
        public int NewWorldChatLevelLimit { get; private set; }

        public int AncientChatLevelLimit { get; private set; }

        /// <summary>
        /// Channel most recently set by OnChatChannelChange. It starts as world and goes back to
        /// world in Destroy.
        /// </summary>
        private ChatTypeData mCurchatType = ChatTypeData.CHATROOMTYPE_WORLD;
        /// <summary>
        /// Prefix built once in Create. OnReceiveMsgHandler checks the player's own messages
        /// against it to decide whether to show the battle report share text.
        /// </summary>
        private string head = string.Empty;

        public override bool Create()
        {
            if (base.Create())
            {
                this.head = API.StringHelper.StringBuilder((char)3, "BattleHead_");
                this.mSecretMsg = new LocalSecretMsg();
                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // A missing config key parses to 0, so the matching cooldown timer would be
                // created with a count of 0.
                this.cfgAncientChatCD = API.StringHelper.IntParse(API.Text.GetGameConfigString(AncientChatCDKey), 0);
                this.cfgWroldChatCD = API.StringHelper.IntParse(API.Text.GetGameConfigString(WorldChatCDKey), 0);
                this.cfgRegionChatCD = API.StringHelper.IntParse(API.Text.GetGameConfigString(RegionChatCDKey), 0);

                this.WorldChatLevelLimt = API.StringHelper.IntParse(API.Text.GetGameConfigString(Define.GameConfigDefine.WorldChatLevelLimt), 0);
                this.RegionChatLevelLimt = API.StringHelper.IntParse(API.Text.GetGameConfigString(Define.GameConfigDefine.RegionChatLevelLimt), 0);
                this.NewWorldChatLevelLimit = API.StringHelper.IntParse(API.Text.GetGameConfigString(Define.GameConfigDefine.NewWorldChatLevelLimt), 0);
                this.AncientChatLevelLimit = API.StringHelper.IntParse(API.Text.GetGameConfigString(Define.GameConfigDefine.AncientChatLevelLimit), 0);

                // Stop removes these same five handlers, so Reset, which calls Stop and then
                // Start, leaves each handler subscribed once.
                API.Event.Add(EventDefine.OnEnterChatRoom, OnEnterRoom);
                API.Event.Add(EventDefine.OnReceiveNormalChatMsg, OnReceiveMsgHandler);
                API.Event.Add(EventDefine.OnChatChannelChange, OnChatChannelChange);
                API.Event.Add(EventDefine.OnReceiveSecretMsg, OnReceiveSecretMsgHandler);
                API.Event.Add(EventDefine.OnReceiveOffLineSecretMsg, OnReceiveOffLineSecretMsgHandler);
                return true;
            }
            return false;
        }

        private void OnEnterRoom(Event.ObjectEvent oEvent)
        {
            if (oEvent != null)
            {

            }
        }

        /// <summary>
        /// 刷新世界聊天CD
        /// </summary>
        public void FreshWorldChatCD()
        {
            // Destroying the running timer first keeps at most one timer per key, so each new send
            // restarts the countdown from the full configured value.
            if (API.Timer.IsHaveTimer(WorldChatCDKey))
                API.Timer.DestroyTimer(WorldChatCDKey);

            // Set immediately so the property shows the full cooldown before the timer's first
            // tick.
            WroldChatCD = cfgWroldChatCD;
            API.Timer.CreateCountTimer(WorldChatCDKey, cfgWroldChatCD, OnWorldCDTimerCount);
        }

        /// <summary>
        /// Copies the remaining count into WroldChatCD and clamps any count at or below 0 to 0, so
        /// the property never goes negative.
        /// </summary>
        private void OnWorldCDTimerCount(int iCount, VarStore varStore)
        {
            if (iCount > 0)
            {
                WroldChatCD = iCount;
            }
            else
            {
                WroldChatCD = 0;
            }
        }

        /// <summary>
        /// 刷新战盟聊天CD
        /// </summary>
        public void FreshRegionChatCD()
        {
            // Same restart pattern as the world cooldown, under RegionChatCDKey.
            if (API.Timer.IsHaveTimer(RegionChatCDKey))
                API.Timer.DestroyTimer(RegionChatCDKey);

            RegionChatCD = cfgRegionChatCD;
            API.Timer.CreateCountTimer(RegionChatCDKey, cfgRegionChatCD, OnRegionCDTimerCount);
        }

        /// <summary>
        /// Clamps the region count the same way as the world tick.
        /// </summary>
        private void OnRegionCDTimerCount(int iCount, VarStore varStore)
        {
            if (iCount > 0)
            {
                RegionChatCD = iCount;
            }
            else
            {
                RegionChatCD = 0;
            }
        }

        /// <summary>
        /// 上古战场聊天CD
        /// </summary>
        public void FreshAncientChatCD()
        {
            // Same restart pattern as the world cooldown, under AncientChatCDKey.
            if (API.Timer.IsHaveTimer(AncientChatCDKey))
                API.Timer.DestroyTimer(AncientChatCDKey);

            AncientChatCD = cfgAncientChatCD;
            API.Timer.CreateCountTimer(AncientChatCDKey, cfgAncientChatCD, OnAncientCDTimerCount);
        }

        /// <summary>
        /// Clamps the ancient count the same way as the world tick.
        /// </summary>
        private void OnAncientCDTimerCount(int iCount, VarStore varStore)
        {
            if (iCount > 0)
            {
                AncientChatCD = iCount;
            }
            else
            {
                AncientChatCD = 0;
            }
        }


        public override bool Stop()
        {
            if (base.Stop())
            {
                // Clears system chat history and cancels the world and region timers before
                // zeroing their properties; removing the handlers afterwards stops new messages
                // from arriving once the service has stopped.
                ChatHistoryDataManager.ClearSystemChat();
                if (API.Timer.IsHaveTimer(WorldChatCDKey))
                    API.Timer.DestroyTimer(WorldChatCDKey);
                if (API.Timer.IsHaveTimer(RegionChatCDKey))
                    API.Timer.DestroyTimer(RegionChatCDKey);

                WroldChatCD = 0;
                RegionChatCD = 0;

                API.Event.Remove(EventDefine.OnReceiveNormalChatMsg, OnReceiveMsgHandler);
                API.Event.Remove(EventDefine.OnChatChannelChange, OnChatChannelChange);
                API.Event.Remove(EventDefine.OnEnterChatRoom, OnEnterRoom);
                API.Event.Remove(EventDefine.OnReceiveSecretMsg, OnReceiveSecretMsgHandler);
                API.Event.Remove(EventDefine.OnReceiveOffLineSecretMsg, OnReceiveOffLineSecretMsgHandler);
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            // These fields are reset before base.Destroy runs, so they are cleared even when
            // base.Destroy returns false.
            this.mCurchatType = ChatTypeData.CHATROOMTYPE_WORLD;
            this.mSecretMsg = null;
            if (base.Destroy())
            {
                return true;
            }
            return false;
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                // Stop followed by Start reruns the config reads and re-subscribes the handlers;
                // it also zeroes the world and region cooldowns.
                this.Stop();
                this.Start();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 收取离线私聊
        /// </summary>
        /// <param name="oEvent"></param>
        void OnReceiveOffLineSecretMsgHandler(ObjectEvent oEvent)
        {
            // Offline messages are dropped entirely while FriendsDataService isn't running.
            if (!API.DataService.StateRunning<FriendsDataService>())
                return;

            var friendsService = API.DataService.Get<FriendsDataService>();

            // Groups records by sender UID so each sender's FriendChatData holds all of that
            // sender's records and is saved once, not once per record.
            Dictionary<string, FriendChatData> map = new Dictionary<string, FriendChatData>();

            int mailCount = 0;
            if (oEvent != null && oEvent.data != null && oEvent.data.GetCount() > 0)
            {
                // Reading starts at index 1, which skips element 0, and each loop pass reads five
                // values in a row: type, name, name description, content and time string. For
                // example, a count of 11 yields records at offsets 1–5 and 6–10. A count of 1
                // reads nothing but still reaches ShowGotMail(0).
                int offset = 1;
                while (offset < oEvent.data.GetCount())
                {
                    // Incremented before FilterMailChat, so mailCount also counts records that the
                    // filter then skips.
                    mailCount++;
                    int TalkType = oEvent.data.GetInt(offset++);
                    string talkName = oEvent.data.GetString(offset++);
                    string talkNameDesc = oEvent.data.GetString(offset++);
                    string content = oEvent.data.GetString(offset++);

                    // The time string is converted by StrToLongTime and divided by 1000 before it
                    // becomes the ChatData time.
                    long time = (API.Chat.StrToLongTime(oEvent.data.GetString(offset++)) / 1000);
                    ChatData chatdata = new ChatData(talkName, content, time, false, talkNameDesc);

                    if (API.ChatDataTool.FilterMailChat(chatdata))
                        continue;

                    if (map.ContainsKey(chatdata.UID))
                    {
                        FriendChatData cdata = map[chatdata.UID];
                        cdata.mChatRecordList.Add(chatdata);
                    }
                    else
                    {
                        FriendChatData data = new FriendChatData();
                        data.PlayerUID = chatdata.UID;
                        data.Name = chatdata.Name;
                        data.mChatRecordList.Add(chatdata);
                        map.Add(chatdata.UID, data);
                    }
                    // Called once per record, even when several records share a sender;
                    // NotifyReceScretMsg adds each UID to the unread list only once.
                    NotifyReceScretMsg(chatdata);
                }

                // Shown once for the whole batch, with the number of records read.
                API.CommonUI.ShowGotMail(mailCount);
                foreach (var v in map)
                {
                    // Each sender's grouped data is saved after the loop, so a sender with three
                    // records causes one SaveSecretMsg call holding all three.
                    SaveSecretMsg(v.Value);
                }

                map.Clear();
                map = null;
            }
        }

        /// <summary>
        /// 收取实时私聊
        /// </summary>
        /// <param name="oEvent"></param>
        void OnReceiveSecretMsgHandler(ObjectEvent oEvent)
        {
            if (!API.DataService.StateRunning<FriendsDataService>())
                return;

            var friendsService = API.DataService.Get<FriendsDataService>();

            if (oEvent != null && oEvent.data != null && oEvent.data.GetCount() > 0)
            {
                // Rewinds the reader because the fields below are read in order without indexes.
                oEvent.data.Position = 0;

                int TalkType = oEvent.data.GetInt();
                // Type 24 only shows the MailPanel35 text and returns, so nothing is stored,
                // counted or broadcast.
                if (TalkType == 24)
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("MailPanel35"), SystemType.Text);
                    return;
                }

                string talkName = oEvent.data.GetString();
                string talkNameDesc = oEvent.data.GetString();
                string content = oEvent.data.GetString();

                long time = (API.Chat.StrToLongTime(oEvent.data.GetString()) / 1000);

                //指挥官黑名单
                for (int i = 0; i < friendsService.BlackListData.Count; i++)
                {
                    if (friendsService.BlackListData[i].playerName == talkName)
                    {
                        return;
                    }
                }

                ChatData chatdata = new ChatData(talkName, content, time, false, talkNameDesc);

                if (API.ChatDataTool.FilterMailChat(chatdata))
                    return;

                // Unlike the offline path, each live message is saved on its own, with bFlag set
                // to mark it unread.
                FriendChatData data = new FriendChatData();
                data.PlayerUID = chatdata.UID;
                data.Name = chatdata.Name;
                data.bFlag = true;//未读标示
                data.mChatRecordList.Add(chatdata);

                SaveSecretMsg(data);

                NotifyReceScretMsg(chatdata);
                // Always announces exactly one new message, because this path handles a single
                // record.
                API.CommonUI.ShowGotMail(1);
            }
        }

        /// <summary>
        /// 如果某玩家私聊，广播
        /// </summary>
        /// <param name="chatdata"></param>
        public void NotifyReceScretMsg(ChatData chatdata)
        {
            // A null message or an empty UID is ignored, so neither the unread list nor listeners
            // see it.
            if (chatdata == null || string.IsNullOrEmpty(chatdata.UID))
                return;

            if (!this.mUnreadSecretPlayerId.Contains(chatdata.UID))
            {
                this.mUnreadSecretPlayerId.Add(chatdata.UID);
            }
            // The event carries the ChatData here, while RemoveUnreadScretMsg sends the same event
            // with null data, so listeners must handle both cases.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddObject(chatdata);
            API.Event.Send(EventDefine.MailRecord_Change, varStore);
        }

        /// <summary>
        /// 读取好友
        /// </summary>
        /// <param name="playerUID"></param>
        public void RemoveUnreadScretMsg(string playerUID)
        {
            // The event is sent only when the UID really was unread, so reading an already-read
            // conversation triggers no refresh.
            if (!this.mUnreadSecretPlayerId.Contains(playerUID))
                return;

            this.mUnreadSecretPlayerId.Remove(playerUID);
            API.Event.Send(EventDefine.MailRecord_Change, null);
        }

        /// <summary>
        /// 聊天频道修改
        /// </summary>
        /// <param name="oEvent"></param>
        void OnChatChannelChange(ObjectEvent oEvent)
        {
            if (oEvent != null && oEvent.data != null && oEvent.data.GetCount() > 0)
            {
                // Element 0 is cast straight to ChatTypeData; nothing checks that the value is a
                // defined channel.
                ChatTypeData chatType = (ChatTypeData)oEvent.data.GetInt(0);
                SetChatType(chatType);
            }
        }

        public ChatTypeData GetChatType()
        {
            return this.mCurchatType;
        }

        void SetChatType(ChatTypeData chatType)
        {
            this.mCurchatType = chatType;
        }

        /// <summary>
        /// 获取当前频道最后一条数据
        /// </summary>
        /// <returns></returns>
        public ChatData GetLastChatNoBigEmoji()
        {
            // Returns ChatHistoryDataManager's last chat no matter what mCurchatType is set to.
            return ChatHistoryDataManager.GetLastChat();
        }

        /// <summary>
        /// 获取指定频道的数据
        /// </summary>
        /// <param name="chatChannel"></param>
        /// <returns></returns>
        public List<ChatData> GetChatDataList(ChatTypeData chatChannel)
        {
            DictionaryEx<long, ChatData> orgChatList = new DictionaryEx<long, ChatData>();
            List<ChatData> chatList = new List<ChatData>();
            switch (chatChannel)
            {
                case ChatTypeData.CHATROOMTYPE_WORLD:
                    // The world view first merges system messages into the world collection, so
                    // system entries appear among world chat.
                    ChatHistoryDataManager.SyncSystemtoWorld();
                    chatList = this.GetChatDataList(ChatHistoryDataManager.mWorldChatList);
                    break;
                case ChatTypeData.CHATROOMTYPE_GROUP:
                    chatList = this.GetChatDataList(ChatHistoryDataManager.mGroupChatList);
                    break;
                case ChatTypeData.CHATROOMTYPE_GUILD:
                    chatList = this.GetChatDataList(ChatHistoryDataManager.mGuildChatList);
                    break;
                case ChatTypeData.CHATROOMTYPE_SYSTEM:
                    chatList = this.GetChatDataList(ChatHistoryDataManager.mSystemChatList);
                    break;
                case ChatTypeData.CHATROOMTYPE_REGION:
                    chatList = this.GetChatDataList(ChatHistoryDataManager.mAreaChatList);
                    break;
                case ChatTypeData.CHATROOMTYPE_NEWWORLD:
                    chatList = this.GetChatDataList(ChatHistoryDataManager.mNewWorldList);
                    break;
                case ChatTypeData.CHATROOMTYPE_ANCIENT:
                    chatList = this.GetChatDataList(ChatHistoryDataManager.mAncientList);
                    break;
                default:
                    // Channels numbered 40 to 60 are kept per channel in mNewGroupChatList. A
                    // channel with no entry yet, or any other unlisted value, returns the empty
                    // list created above.
                    if ((int)chatChannel >= 40 && (int)chatChannel <= 60)
                    {
                        if (ChatHistoryDataManager.mNewGroupChatList != null && ChatHistoryDataManager.mNewGroupChatList.ContainsKey(chatChannel))
                            chatList = this.GetChatDataList(ChatHistoryDataManager.mNewGroupChatList[chatChannel]);
                    }
                    break;
            }

            if (chatList != null)
            {
                // Labels are set after the list is sorted oldest first, because each label depends
                // on the message just before it.
                SetChatDataListTimer(chatList);
            }

            return chatList;
        }

        /// <summary>
        /// 排序之后设置时间选项  需按时间从大到小排
        /// </summary>
        /// <param name="chatDataList"></param>
        private void SetChatDataListTimer(List<ChatData> chatDataList)
        {
            if (chatDataList == null) return;
            // Each item is compared only with the item before it, so walking from the end gives
            // the same result as walking from the start. Index 0, the oldest message, always gets
            // a label because it has no predecessor.
            for (int i = chatDataList.Count - 1; i >= 0; i--)
            {
                if (i == 0)
                {
                    this.SetTime(chatDataList[i], null);
                    continue;
                }
                this.SetTime(chatDataList[i], chatDataList[i - 1]);
            }
        }

        int SortChatByTime(ChatData l, ChatData r)
        {
            if (l == null || r == null)
                return 0;
            //按时间排序
            return l.Timer.CompareTo(r.Timer);
        }

        /// <summary>
        /// Divides Timer by 1000 to get the seconds that ConvertSecsToServerDataTime expects, then
        /// compares DayOfYear with the server's current date. Today's messages get UIChatToday with
        /// HH:mm, messages one day earlier get UIChatYestoday, and older ones get the full
        /// yyyy-MM-dd HH:mm text.
        /// </summary>
        void SetTime(ChatData curchatData, ChatData oldchatData)
        {
            if (curchatData != null)
            {
                var date = API.GameTime.ConvertSecsToServerDataTime(curchatData.Timer / 1000);
                var currdate = API.GameTime.ConvertSecsToServerDataTime(API.GameTime.GetServerTimestamp);
                if (date.DayOfYear == currdate.DayOfYear)
                {
                    if (oldchatData == null)
                    {
                        curchatData.strTimer = API.Text.GetUIString("UIChatToday", date.ToString("HH:mm"));
                    }
                    else
                    {
                        // A label appears only when a message comes more than 600000 ms, ten
                        // minutes, after the one before it. For example, same-day messages at
                        // 10:00 and 10:05 leave the second label empty, while 10:00 and 10:11 give
                        // the second one the today text with 10:11.
                        long dvalue = curchatData.Timer - oldchatData.Timer;
                        if (dvalue > 600000)
                        {
                            curchatData.strTimer = API.Text.GetUIString("UIChatToday", date.ToString("HH:mm"));
                        }
                        else
                        {
                            curchatData.strTimer = string.Empty;
                        }
                    }
                }
                else if (currdate.DayOfYear - date.DayOfYear == 1)
                {
                    if (oldchatData == null)
                    {
                        curchatData.strTimer = API.Text.GetUIString("UIChatYestoday", date.ToString("HH:mm"));
                    }
                    else
                    {
                        // Same ten-minute gap rule, using the yesterday text.
                        long dvalue = curchatData.Timer - oldchatData.Timer;
                        if (dvalue > 600000)
                        {
                            curchatData.strTimer = API.Text.GetUIString("UIChatYestoday", date.ToString("HH:mm"));
                        }
                        else
                        {
                            curchatData.strTimer = string.Empty;
                        }
                    }
                }
                else
                {
                    if (oldchatData == null)
                    {
                        curchatData.strTimer = date.ToString("yyyy-MM-dd HH:mm");
                    }
                    else
                    {
                        // Same ten-minute gap rule, using the full date text.
                        long dvalue = curchatData.Timer - oldchatData.Timer;
                        if (dvalue > 600000)
                        {
                            curchatData.strTimer = date.ToString("yyyy-MM-dd HH:mm");
                        }
                        else
                        {
                            curchatData.strTimer = string.Empty;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a channel list from a timestamp-keyed collection. It keeps keys whose sender
        /// isn't blacklisted by name and whose message passes FilterChanelChat, then sorts the keys
        /// ascending so the list runs oldest first. While FriendsDataService isn't running,
        /// timelist stays empty and the result is empty.
        /// </summary>
        private List<ChatData> GetChatDataList(DictionaryEx<long, ChatData> mlist)
        {
            List<ChatData> list = new List<ChatData>();
            List<long> timelist = new List<long>();
            if (API.DataService.StateRunning<FriendsDataService>())
            {
                FriendsDataService service = API.DataService.Get<FriendsDataService>();
                if (service != null)
                {
                    foreach (var v in mlist)
                    {
                        // Any key already collected is logged and skipped, so each timestamp adds
                        // at most one message.
                        if (timelist.Contains(v.Key))
                        {
                            Civilization.Launch.Helpers.LogHelper.LogError("Same Key In Data this Key:", v.Key);
                            continue;
                        }
                        if (service.IsBlack(mlist[v.Key].Name) || API.ChatDataTool.FilterChanelChat(v.Value))
                        {
                            Civilization.Launch.Helpers.LogHelper.LogWarning("this player in my BlackLis");
                            continue;
                        }
                        timelist.Add(v.Key);
                    }
                }
            }
            timelist.Sort();
            foreach (var v in timelist)
            {
                list.Add(mlist[v]);
            }
            return list;
        }

        /// <summary>
        /// Flattens a collection that holds a list of messages per timestamp. It skips null or
        /// empty lists, null entries, blacklisted or filtered messages, and repeats of the same
        /// time and text, then sorts by Timer ascending. The result is empty while
        /// FriendsDataService isn't running.
        /// </summary>
        private List<ChatData> GetChatDataList(DictionaryEx<long, List<ChatData>> mlist)
        {
            List<ChatData> list = new List<ChatData>();
            //存储出现的聊天数据
            List<string> context = new List<string>();
            if (API.DataService.StateRunning<FriendsDataService>())
            {
                FriendsDataService service = API.DataService.Get<FriendsDataService>();
                if (service != null)
                {
                    ChatData chatdata = null;
                    List<ChatData> chatlist = null;
                    foreach (var v in mlist)
                    {
                        chatlist = v.Value;
                        if (chatlist == null || chatlist.Count < 1)
                        {
                            continue;
                        }
                        for (int i = 0; i < chatlist.Count; i++)
                        {
                            chatdata = chatlist[i];
                            if (chatdata == null)
                            {
                                continue;
                            }
                            if (service.IsBlack(chatdata.Name) || API.ChatDataTool.FilterChanelChat(chatdata))
                            {
                                Civilization.Launch.Helpers.LogHelper.LogWarning("this player in my BlackLis");
                                continue;
                            }
                            // The dedup key combines Timer and Context, so identical text at the
                            // same time appears only once even if it is stored under several
                            // entries.
                            string record = API.StringHelper.StringBuilder(chatdata.Timer, chatdata.Context);
                            if (context.Contains(record))
                            {
                                continue;
                            }
                            context.Add(record);
                            list.Add(chatdata);
                        }
                    }
                }
            }
            // List.Sort is not stable, so messages with equal Timer values may come out in any
            // order.
            list.Sort(SortChatData);
            return list;
        }

        /// <summary>
        /// Null on either side compares as equal; other items order by Timer ascending.
        /// </summary>
        int SortChatData(ChatData l, ChatData r)
        {
            if (l == null || r == null)
                return 0;
            //按时间排序
            return l.Timer.CompareTo(r.Timer);
        }
        /// <summary>
        /// 获取全部密聊数据（用于聊天界面列表显示）
        /// </summary>
        /// <returns></returns>
        public List<FriendChatData> GetAllSecretList()
        {
            List<FriendChatData> list = new List<FriendChatData>();

            // While mSecretMsg is null the result is an empty list. Otherwise it is every saved
            // conversation from LoadAllFile, sorted by SortChat.
            if (mSecretMsg != null)
            {
                list = mSecretMsg.LoadAllFile();
                list.Sort(SortChat);
            }

            return list;
        }

        /// <summary>
        /// Conversations that are null or have no records sort after those that have records. The
        /// rest are ordered by the Timer of the last element in mChatRecordList, larger first. For
        /// example, last times of 200 and 100 give 100.CompareTo(200) = -1, so the 200 conversation
        /// comes first.
        /// </summary>
        int SortChat(FriendChatData mail1, FriendChatData mail2)
        {
            if (mail1 == null || mail1.mChatRecordList == null || mail1.mChatRecordList.Count == 0)
            {
                if (mail2 == null || mail2.mChatRecordList == null || mail2.mChatRecordList.Count == 0)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if (mail2 == null || mail2.mChatRecordList == null || mail2.mChatRecordList.Count == 0)
                {
                    return -1;
                }
            }
            int chatvail = mail2.mChatRecordList[mail2.mChatRecordList.Count - 1].Timer.CompareTo(mail1.mChatRecordList[mail1.mChatRecordList.Count - 1].Timer);

            if (chatvail == 0)
            {
                return mail2.mChatRecordList[mail2.mChatRecordList.Count - 1].Timer.CompareTo(mail1.mChatRecordList[mail1.mChatRecordList.Count - 1].Timer);
            }
            return chatvail;
        }

        /// <summary>
        /// 获取未读私聊数量
        /// </summary>
        /// <returns></returns>
        public int GetUnreadSecretMsgCount()
        {
            // Returns the number of distinct unread senders, not the number of unread messages.
            if (this.mUnreadSecretPlayerId == null)
                return 0;
            return this.mUnreadSecretPlayerId.Count;
        }

        public FriendChatData GetSecretMsgByUID(string playerUID)
        {
            // Starts with an empty FriendChatData so the caller gets a non-null object while
            // mSecretMsg is null; with a store, the result is whatever LoadFriendFile returns.
            FriendChatData chatdata = new FriendChatData();

            if (mSecretMsg != null)
            {
                chatdata = mSecretMsg.LoadFriendFile(playerUID);
            }

            return chatdata;
        }

        /// <summary>
        /// 存储本地好友聊天信息
        /// </summary>
        /// <param name="data"></param>
        public void SaveSecretMsg(FriendChatData data)
        {
            // Does nothing while mSecretMsg is null, that is before Create or after Destroy.
            if (mSecretMsg != null)
            {
                mSecretMsg.SaveFriendFile(data);
            }
        }

        /// <summary>
        /// 删除好友聊天数据
        /// </summary>
        /// <param name="playerUID"></param>
        public void DeleteSecreMsg(string playerUID)
        {
            // Also a no-op without the store; the unread list is not touched here, so
            // RemoveUnreadScretMsg must be called separately to clear the unread mark.
            if (mSecretMsg != null)
            {
                mSecretMsg.DelFriendFile(playerUID);
            }
        }

        /// <summary>
        /// 收到实时聊天信息
        /// </summary>
        /// <param name="oEvent"></param>
        private void OnReceiveMsgHandler(ObjectEvent oEvent)
        {
            // Only events with exactly seven elements are handled, read by index as room id,
            // channel id, sender name, sender description, content, time string and an ancient
            // flag.
            if (oEvent != null && oEvent.data != null && oEvent.data.GetCount() == 7)
            {
                NormalSignalMsgData data = new NormalSignalMsgData();
                data.roomId = oEvent.data.GetInt64(0);
                data.channelId = oEvent.data.GetInt(1);
                data.senderName = oEvent.data.GetString(2);
                data.senderDesc = oEvent.data.GetString(3);
                data.sendContent = oEvent.data.GetString(4);
                data.timeStr = oEvent.data.GetString(5);

                // The ancient flag is true only when element 6 equals 1.
                bool isAncient = oEvent.data.GetInt(6).Equals(1);
                // The parsed time, minus the server time-zone offset, becomes ChatData's Timer and
                // the key AddChatData stores under.
                long longttime = API.Chat.StrToLongTime(data.timeStr);
                longttime -= API.GameTime.GetServerTimeZoneOffset();
                // A message counts as the player's own when the sender name equals the current
                // role name.
                ChatData chatdata = new ChatData(data.channelId, data.senderName, data.sendContent, longttime, data.senderName.Equals(API.Role.Name), data.senderDesc);
                if (API.DataService.StateRunning<FriendsDataService>())
                {
                    FriendsDataService service = API.DataService.Get<FriendsDataService>();
                    if (service != null)
                    {
                        // Blacklisted or filtered messages are dropped before they are stored or
                        // shown; while FriendsDataService isn't running, no filtering happens and
                        // every message is stored.
                        if (service.IsBlack(data.senderName) || API.ChatDataTool.FilterChanelChat(chatdata))
                        {
                            return;
                        }
                    }
                }
                //存储
                AddChatData(data.channelId, chatdata);
                // Success texts are shown only for the player's own messages that don't carry the
                // ancient flag: the battle report prefix is checked first, then a real position
                // share.
                if (chatdata.Self && !isAncient)
                {
                    if (data.sendContent.StartsWith(head))
                    {
                        API.CommonUI.ShowSystemText(API.Text.GetUIString("UIShareBattleReportSuccess"), SystemType.Text);
                    }
                    else if (chatdata.SharePosition && chatdata.RealShare)
                    {
                        API.CommonUI.ShowSystemText(API.Text.GetUIString("UISharePointSuccess"), SystemType.Text);
                    }
                }

                // The panel is refreshed only while ChatPanelService runs; otherwise the message
                // is only stored and appears the next time GetChatDataList is called.
                if (API.UIService.StateRunning<ChatPanelService>())
                {
                    API.UIService.Get<ChatPanelService>().FrefreshChatPanel(chatdata, isAncient);
                }
            }
        }

        /// <summary>
        /// Stores a message in its channel's shared collection, keyed by Timer. In every channel
        /// except system, the first message at a given time is kept and later ones with the same
        /// Timer are dropped.
        /// </summary>
        private void AddChatData(int ChannelId, ChatData chatData)
        {
            ChatTypeData type = (ChatTypeData)ChannelId;
            switch (type)
            {
                case ChatTypeData.CHATROOMTYPE_WORLD:
                    if (!ChatHistoryDataManager.mWorldChatList.ContainsKey(chatData.Timer))
                    {
                        ChatHistoryDataManager.mWorldChatList.Add(chatData.Timer, chatData);
                    }
                    break;
                case ChatTypeData.CHATROOMTYPE_ANCIENT:
                    if (!ChatHistoryDataManager.mAncientList.ContainsKey(chatData.Timer))
                    {
                        ChatHistoryDataManager.mAncientList.Add(chatData.Timer, chatData);
                    }
                    break;
                case ChatTypeData.CHATROOMTYPE_NEWWORLD:
                    if (!ChatHistoryDataManager.mNewWorldList.ContainsKey(chatData.Timer))
                    {
                        ChatHistoryDataManager.mNewWorldList.Add(chatData.Timer, chatData);
                    }
                    break;
                case ChatTypeData.CHATROOMTYPE_GROUP:
                    if (!ChatHistoryDataManager.mGroupChatList.ContainsKey(chatData.Timer))
                    {
                        ChatHistoryDataManager.mGroupChatList.Add(chatData.Timer, chatData);
                    }
                    break;
                case ChatTypeData.CHATROOMTYPE_GUILD:
                    if (!ChatHistoryDataManager.mGuildChatList.ContainsKey(chatData.Timer))
                    {
                        ChatHistoryDataManager.mGuildChatList.Add(chatData.Timer, chatData);
                    }
                    break;
                case ChatTypeData.CHATROOMTYPE_REGION:
                    if (!ChatHistoryDataManager.mAreaChatList.ContainsKey(chatData.Timer))
                    {
                        ChatHistoryDataManager.mAreaChatList.Add(chatData.Timer, chatData);
                    }
                    break;
                case ChatTypeData.CHATROOMTYPE_SYSTEM:
                    // The system channel keeps a list per timestamp so several system messages can
                    // share a time. A message whose Context matches one already stored under that
                    // time is dropped. A new list is registered in the dictionary before this
                    // check, so even a dropped message leaves an entry for its time.
                    List<ChatData> systemChatData = new List<ChatData>();
                    if (!ChatHistoryDataManager.mSystemChatList.ContainsKey(chatData.Timer))
                    {
                        systemChatData = new List<ChatData>();
                        ChatHistoryDataManager.mSystemChatList.Add(chatData.Timer, systemChatData);
                    }
                    else
                    {
                        systemChatData = ChatHistoryDataManager.mSystemChatList[chatData.Timer];
                    }

                    for (int i = 0; i < systemChatData.Count; i++)
                    {
                        if (systemChatData[i].Context == chatData.Context)
                        {
                            return;
                        }
                    }
                    systemChatData.Add(chatData);
                    break;
                default:
                    // For channels 40 to 60, the channel's collection is created and registered on
                    // its first message, then the same first-at-a-time rule applies. Channel
                    // values outside all the listed cases are not stored anywhere.
                    if ((int)type >= 40 && (int)type <= 60)
                    {
                        DictionaryEx<long, ChatData> newGroupChatData = new DictionaryEx<long, ChatData>();
                        if (ChatHistoryDataManager.mNewGroupChatList.ContainsKey(type))
                        {
                            newGroupChatData = ChatHistoryDataManager.mNewGroupChatList[type];
                        }
                        else
                        {
                            ChatHistoryDataManager.mNewGroupChatList.Add(type, newGroupChatData);
                        }

                        if (!newGroupChatData.ContainsKey(chatData.Timer))
                        {
                            newGroupChatData.Add(chatData.Timer, chatData);
                        }
                    }
                    break;
            }
        }
    }
}
