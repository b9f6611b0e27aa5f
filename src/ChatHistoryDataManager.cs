/*
 * Keeps per-channel chat history in shared static dictionaries keyed by a timestamp, and picks the
 * newest visible message across channels for a top-bar display. Init records the role and wipes
 * all history, then subscribes to the role's BornRegion property so area chat is emptied whenever
 * it changes. World-channel system messages arrive as VarStore records through AddSystemtoWorld
 * into a staging dictionary. SyncSystemtoWorld later merges that staging dictionary into world
 * chat and rebuilds world chat in ascending key order. Because every field is static, all callers
 * read and change the same collections.
 */
using System.Collections.Generic;

using Civilization.GameLogic.UI;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Chat;

using Civilization.Lanuch.Utils;
using Civilization.Core.Var;
using API = Civilization.GameLogic.API;

public static class ChatHistoryDataManager
{
    //聊天历史信息
    public static DictionaryEx<long, ChatData> mWorldChatList = new DictionaryEx<long, ChatData>();
    public static DictionaryEx<long, ChatData> mGroupChatList = new DictionaryEx<long, ChatData>();

    public static DictionaryEx<ChatTypeData, DictionaryEx<long, ChatData>> mNewGroupChatList =
        new DictionaryEx<ChatTypeData, DictionaryEx<long, ChatData>>();

    public static DictionaryEx<long, ChatData> mGuildChatList = new DictionaryEx<long, ChatData>();
    public static DictionaryEx<long, ChatData> mAreaChatList = new DictionaryEx<long, ChatData>();

    //争霸聊天历史、悬赏令聊天历史
    public static DictionaryEx<long, ChatData> mNewWorldList = new DictionaryEx<long, ChatData>();

    public static DictionaryEx<long, ChatData> mAncientList = new DictionaryEx<long, ChatData>();

    /// <summary>
    /// Each value is a list of system messages; GetLastChat treats the last element of each list as
    /// that list's newest entry.
    /// </summary>
    public static DictionaryEx<long, List<ChatData>> mSystemChatList = new DictionaryEx<long, List<ChatData>>();

    //系统频道
    public static DictionaryEx<long, ChatData> mSystemWorldChatList = new DictionaryEx<long, ChatData>();

    #region action

    private static System.Action mFirstAction;
    private static System.Action mSecondAction;

    #endregion

    private static string RoleUID = string.Empty;

    /// <summary>
    /// History is wiped only when the role has a non-empty unique id, so calling Init before the
    /// role is known leaves existing data in place but still binds the property handler.
    /// </summary>
    public static void Init()
    {
        if (!string.IsNullOrEmpty(API.Role.UniqueId))
        {
            RoleUID = API.Role.UniqueId;
            ClearAllChatData();
        }

        // Unbinding before binding keeps repeated Init calls from attaching OnPropChange twice,
        // provided UnBindProp removes an earlier binding.
        API.Role.UnBindProp("BornRegion", OnPropChange);
        API.Role.BindProp("BornRegion", OnPropChange, false);
    }

    public static void ClearAllChatData()
    {
        if (mWorldChatList != null)
        {
            mWorldChatList.Clear();
        }

        if (mGroupChatList != null)
        {
            mGroupChatList.Clear();
        }

        if (mNewGroupChatList != null)
        {
            // The inner dictionaries are emptied before the outer one is cleared, so any other
            // holder of an inner dictionary also sees it empty.
            foreach (var pair in mNewGroupChatList)
            {
                if (pair.Value != null)
                {
                    pair.Value.Clear();
                }
            }

            mNewGroupChatList.Clear();
        }

        if (mGuildChatList != null)
        {
            mGuildChatList.Clear();
        }

        if (mAreaChatList != null)
        {
            mAreaChatList.Clear();
        }

        if (mSystemWorldChatList != null)
        {
            mSystemWorldChatList.Clear();
        }

        if (mNewWorldList != null)
        {
            mNewWorldList.Clear();
        }

        if (mAncientList != null)
        {
            mAncientList.Clear();
        }

        ClearSystemChat();
    }

    public static void ClearSystemChat()
    {
        if (mSystemChatList != null)
        {
            mSystemChatList.Clear();
        }
    }

    /// <summary>
    /// Runs when the role's BornRegion changes; only area chat is dropped, and every other channel
    /// keeps its history.
    /// </summary>
    private static void OnPropChange()
    {
        if (mAreaChatList != null)
        {
            mAreaChatList.Clear();
        }
    }

    //跨服频道时 在顶部栏刷最新一条聊天信息
    public static ChatData GetLastChat()
    {
        // Returns null when FriendsDataService is not running or is missing, or when no message
        // passes the filters.
        ChatData lastChat = null;
        long maxTimer = 0;

        if (API.DataService.StateRunning<FriendsDataService>())
        {
            FriendsDataService fds = API.DataService.Get<FriendsDataService>();
            if (fds != null)
            {
                foreach (var pair in mWorldChatList)
                {
                    // The >= comparison lets a later entry with an equal time replace an earlier
                    // one. For example, a world message and an area message both at time 100
                    // resolve to the area message, because area is scanned later.
                    if (!fds.IsBlack(pair.Value.Name) && !API.ChatDataTool.FilterChanelChat(pair.Value) && pair.Value.Timer >= maxTimer)
                    {
                        if (API.ChatDataTool.FilterChanelChat(pair.Value))
                        {
                            continue;
                        }

                        maxTimer = pair.Value.Timer;
                        lastChat = pair.Value;
                    }
                }

                foreach (var pair in mNewWorldList)
                {
                    if (!fds.IsBlack(pair.Value.Name) && !API.ChatDataTool.FilterChanelChat(pair.Value) && pair.Value.Timer >= maxTimer)
                    {
                        if (API.ChatDataTool.FilterChanelChat(pair.Value))
                        {
                            continue;
                        }

                        maxTimer = pair.Value.Timer;
                        lastChat = pair.Value;
                    }
                }

                foreach (var pair in mAncientList)
                {
                    if (!fds.IsBlack(pair.Value.Name) && !API.ChatDataTool.FilterChanelChat(pair.Value) && pair.Value.Timer >= maxTimer)
                    {
                        if (API.ChatDataTool.FilterChanelChat(pair.Value))
                        {
                            continue;
                        }

                        maxTimer = pair.Value.Timer;
                        lastChat = pair.Value;
                    }
                }

                foreach (var pair in mAreaChatList)
                {
                    if (!fds.IsBlack(pair.Value.Name) && !API.ChatDataTool.FilterChanelChat(pair.Value) && pair.Value.Timer >= maxTimer)
                    {
                        if (API.ChatDataTool.FilterChanelChat(pair.Value))
                        {
                            continue;
                        }

                        maxTimer = pair.Value.Timer;
                        lastChat = pair.Value;
                    }
                }

                foreach (var pair in mGuildChatList)
                {
                    // Guild uses a strict >, so a guild message at 100 does not displace an
                    // earlier-scanned message at 100, but a group message at 100 then does.
                    if (!fds.IsBlack(pair.Value.Name) && !API.ChatDataTool.FilterChanelChat(pair.Value) && pair.Value.Timer > maxTimer)
                    {
                        if (API.ChatDataTool.FilterChanelChat(pair.Value))
                        {
                            continue;
                        }

                        maxTimer = pair.Value.Timer;
                        lastChat = pair.Value;
                    }
                }

                foreach (var pair in mGroupChatList)
                {
                    if (!fds.IsBlack(pair.Value.Name) && !API.ChatDataTool.FilterChanelChat(pair.Value) && pair.Value.Timer >= maxTimer)
                    {
                        if (API.ChatDataTool.FilterChanelChat(pair.Value))
                        {
                            continue;
                        }

                        maxTimer = pair.Value.Timer;
                        lastChat = pair.Value;
                    }
                }

                // System messages skip the blacklist and channel filters; only each list's last
                // element is compared, and it must be strictly newer to win.
                foreach (var item in mSystemChatList)
                {
                    List<ChatData> systemChat = item.Value;
                    if (systemChat == null || systemChat.Count < 1)
                    {
                        continue;
                    }

                    ChatData data = systemChat[systemChat.Count - 1];
                    if (data == null)
                    {
                        continue;
                    }

                    if (data.Timer > maxTimer)
                    {
                        maxTimer = data.Timer;
                        lastChat = data;
                    }
                }
            }
        }

        return lastChat;
    }

    /// <summary>
    /// Staged entries whose key already exists in world chat are skipped, so an earlier world entry
    /// with the same time is kept. Sorting runs even when nothing was staged.
    /// </summary>
    public static void SyncSystemtoWorld()
    {
        if (mSystemWorldChatList != null && mSystemWorldChatList.Count > 0)
        {
            foreach (var pair in mSystemWorldChatList)
            {
                if (!mWorldChatList.ContainsKey(pair.Key))
                {
                    mWorldChatList.Add(pair.Key, pair.Value);
                }
            }
        }

        SortWorldChat();
    }

    //在主线程添加  否则添加超过25条消息在日志面板上会报错
    public static void AddSystemtoWorld(VarStore varStore)
    {
        // Records that do not hold exactly seven values are ignored; the fields are read by
        // position, from room id at 0 to the self flag at 6.
        if (varStore != null && varStore.GetCount() == 7)
        {
            NormalSignalMsgData signalData = new NormalSignalMsgData();
            signalData.roomId = varStore.GetInt64(0);
            signalData.channelId = varStore.GetInt(1);
            signalData.senderName = varStore.GetString(2);
            signalData.senderDesc = varStore.GetString(3);
            signalData.sendContent = varStore.GetString(4);
            signalData.timeStr = varStore.GetString(5);
            bool isSelf = varStore.GetInt(6).Equals(1);

            // The message's time string is converted to a long, which becomes both the message
            // time and the dictionary key.
            long tempTime = API.Chat.StrToLongTime(signalData.timeStr);

            // Ownership is decided by comparing the sender name with the current role name.
            ChatData data = new ChatData(signalData.channelId, signalData.senderName, signalData.sendContent, tempTime,
                signalData.senderName.Equals(API.Role.Name), signalData.senderDesc);
            // A second message that parses to the same time is dropped, so only the first message
            // per timestamp is staged.
            if (!mSystemWorldChatList.ContainsKey(data.Timer))
            {
                mSystemWorldChatList.Add(data.Timer, data);
            }
        }
    }

    //根据时间戳的key排序
    private static void SortWorldChat()
    {
        if (mWorldChatList != null && mWorldChatList.Count > 0)
        {
            // The dictionary's mList is sorted in place, and a new dictionary is filled in that
            // order, so enumeration then yields keys from oldest to newest, for example 300, 100,
            // 200 becomes 100, 200, 300.
            List<long> timerList = mWorldChatList.mList;
            timerList.Sort();
            DictionaryEx<long, ChatData> chatList = new DictionaryEx<long, ChatData>();
            foreach (var timer in timerList)
            {
                if (!chatList.ContainsKey(timer))
                {
                    chatList.Add(timer, mWorldChatList[timer]);
                }
            }

            // The field is replaced with the new dictionary, so a reference to the old world
            // dictionary captured earlier no longer tracks later additions.
            mWorldChatList = chatList;
        }
    }
}
