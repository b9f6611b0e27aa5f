/*
 * Drives the chat panel as a UI service. Create reads the world-chat cost config and listens for
 * blacklist changes. Start shows ChatPanel and wires its events and role-property bindings. Stop
 * and Destroy undo these in two stages. The current channel lives in mCurChatChannel and is synced
 * from ChatDataService whenever the panel is built or rebuilt. A send goes from the panel's
 * SENDMSG event through the level and quota check, the cooldown check and, for the world channel,
 * a free-count or paid-confirmation step before reaching API.Chat. MaxTalkCount, read by the level
 * check, is only set by SetWorldCount, so the quota shown and the quota enforced come from one
 * calculation.
 */
namespace Civilization.GameLogic.Service
{
    using Civilization.Core.Helpers;
    using Civilization.Core.Net;
    using Civilization.Core.Var;
    using Civilization.GameLogic.Chat;
    using Civilization.GameLogic.Delegate;
    using Civilization.GameLogic.Event;
    using Civilization.GameLogic.Manager;
    using Civilization.GameLogic.Scene.World;
    using Civilization.GameLogic.ServerData;
    using Civilization.GameLogic.UI;
    using Civilization.Launch;
    using Civilization.Launch.Delegate;
    using Civilization.Launch.Event;
    using Civilization.Launch.Helpers;
    using Civilization.Lanuch.Serializer;
    using Civilization.Lanuch.SystemText;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using UnityEngine;

    /// <summary>
    /// Owns the chat panel's lifetime and state between Start and Stop; the panel reference is null
    /// outside that window.
    /// </summary>
    public class ChatPanelService : BaseService
    {
        /// <summary>
        /// 聊天面板
        /// </summary>
        private ChatPanel mPanel = null;
        /// <summary>
        /// 记录当前聊天频道
        /// </summary>
        private ChatTypeData mCurChatChannel = ChatTypeData.CHATROOMTYPE_INVALID;
        /// <summary>
        /// Number of free world messages, taken from the first WorldChatCost field in Create; also
        /// used as the full quota in SetWorldCount.
        /// </summary>
        private int MaxFreeCount;
        /// <summary>
        /// Quota for the current world or region channel, recomputed by SetWorldCount and compared
        /// against the role's send count in ChatLevel; it stays 0 until SetWorldCount runs for a
        /// world or region channel.
        /// </summary>
        private int MaxTalkCount;
        /// <summary>
        /// Raw capital type from the second WorldChatCost field, cast to the CapitalType enum when
        /// paid world chat is priced.
        /// </summary>
        private int CapitalType;
        /// <summary>
        /// Amount of that capital charged per paid world message, from the third WorldChatCost
        /// field; OnSure compares the player's balance against it.
        /// </summary>
        private int CapitalNum;
        public ChatPanelService()
        {
        }

        /// <summary>
        /// 创建时回调这个函数
        /// </summary>
        public override bool Create()
        {
            // Configuration must parse before anything is registered; when it fails, nothing is
            // registered and Create returns false.
            if (base.Create())
            {
                API.Chat.BeOpenReconnect = true;

                // WorldChatCost must split into exactly three non-empty comma-separated fields,
                // e.g. "10,3,50" gives MaxFreeCount 10, CapitalType 3 and CapitalNum 50; any other
                // count aborts Create.
                string config2 = API.Text.GetGameConfigString(Define.GameConfigDefine.WorldChatCost);
                string[] msg2 = API.StringHelper.Split(config2, ',', StringSplitOptions.RemoveEmptyEntries);
                if (msg2 == null || msg2.Length != 3)
                {
                    LogHelper.LogWarning("Read GameConfig Error  ! GameConfig Property ", "WorldChatCost");
                    return false;
                }
                MaxFreeCount = API.StringHelper.IntParse(msg2[0], 0);
                CapitalType = API.StringHelper.IntParse(msg2[1], 0);
                CapitalNum = API.StringHelper.IntParse(msg2[2], 0);

                // The blacklist handler is removed again in Destroy, not Stop, so blacklist
                // changes keep calling OnPropertyChange while the panel is hidden; mPanel is null
                // then, so only the channel fallback runs.
                FriendsDataService service = API.DataService.Get<FriendsDataService>();
                if (service != null)
                {
                    service.RegisterBlackHandler(OnBlacklistRecordChange);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Any blacklist add, change or removal rebuilds the panel, since visible messages may
        /// depend on who is blocked.
        /// </summary>
        private void OnBlacklistRecordChange(RecordMode mode, Record<BlackListData> record, BlackListData item, int row)
        {
            OnPropertyChange();
        }

        /// <summary>
        /// 刷新聊天消息
        /// </summary>
        public void FrefreshChatPanel(ChatData chatData,bool history)
        {
            // The flag passed to the panel tells it whether the new message belongs to the channel
            // now shown, so it can refresh the visible list or just note the message elsewhere.
            if (chatData == null)
            {
                return;
            }
            if (mPanel != null)
            {
                mPanel.OnFreshCurrentChannel(GetChatDataList(), chatData.Channel == (int)ChatChannel(), chatData.Self, history);
            }
        }

        /// <summary>
        /// 启动时回调这个函数
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // Takes the channel last chosen in ChatDataService, so reopening the panel resumes
                // on that channel; when the service is not running, the channel stays as it was.
                if (API.DataService.StateRunning<ChatDataService>())
                {
                    ChatDataService service = API.DataService.Get<ChatDataService>();
                    if (service != null)
                    {
                        SetChatChannel(service.GetChatType());
                    }
                }
                // Panel arguments in fixed order: channel as int, message list (null if
                // ChatDataService is not running), and a flag that is true for every channel
                // except system. OnPropertyChange builds the same layout for UpdatePanel.
                VarStore vars = VarStore.CreateVarStore();
                vars.AddInt((int)(mCurChatChannel));
                vars.AddObject(GetChatDataList());
                vars.AddBool(mCurChatChannel != ChatTypeData.CHATROOMTYPE_SYSTEM);
                mPanel = Helper.GUI.ShowPanel<ChatPanel>(vars);
                // Every listener added here is removed in Stop; adding a new one means removing it
                // there too.
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.AddEventListener(ChatPanel.ONSWITHCHAT, OnSwithChatHandler);
                mPanel.AddEventListener(ChatPanel.SENDMSG, OnSendMsgHandler);
                mPanel.AddEventListener(ChatPanel.ONCLICKITEM, OnClickItemHandler);
                mPanel.AddEventListener(ChatPanel.OnSHAREPOINT, OnSharePointHandler);
                mPanel.AddEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnPanelShowHandler);

                mPanel.AddEventListener(ChatPanel.ONCLICKYUYIN, OnClickYuyinHandler);

                // World and continent counts both route to SetWorldCount, which shows whichever
                // count matches the current channel.
                API.Role.BindProp("WorldChatCount", OnWorldCountChange);
                API.Role.BindProp("ContinetChatCount", OnWorldCountChange);
                API.Role.BindProp("GuildName", OnPropertyChange);
                API.Role.BindProp("GroupName", OnPropertyChange);
                API.Role.BindProp("HegemonyFlag", OnPropertyChange);

                // This event listener is removed in Destroy rather than Stop, matching the main
                // panel being closed here and reopened in Destroy.
                API.Event.Add(EventDefine.Reserved_Message_Define_13, OnOtherSvrStateChange);
                API.UIService.Close<MainPanelService>();
                return true;
            }
            return false;
        }

        private void OnClickYuyinHandler(BubbleEventBase bEvent)
        {
        }

        /// <summary>
        /// 分享坐标
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnSharePointHandler(BubbleEventBase bEvent)
        {
            if(bEvent != null)
            {
                BubbleEvent evt = bEvent as BubbleEvent;
                if(evt != null)
                {
                    // Payload holds the map coordinates as two ints, x first.
                    int x = evt.data.GetInt(0);
                    int y = evt.data.GetInt(1);

                    // The chat service closes before navigating, so the map is not covered by the
                    // chat panel.
                    API.UIService.Close<ChatPanelService>();
                    // Already on the main scene, the world map is moved in place; from any other
                    // scene, the world scene is loaded at the point.
                    if (API.Scene.CurSceneType == SceneManager.SceneType.MainScene)
                    {
                        WorldMapManager.Instance.OnWorldMapGotoPos(x, y, true, false);
                    }
                    else
                    {
                        API.CommonUI.GotoWorldScene(x, y);
                    }
                }
            }
        }

        /// <summary>
        /// 联盟、联邦、小队 有任何一个变化，刷新面板
        /// </summary>
        private void OnPropertyChange()
        {
            // Each of the three fallbacks moves the channel to world and broadcasts
            // OnChatChannelChange, so a player who left a guild or group, or lost new-world chat,
            // is not left on a channel they can no longer use.
            if (string.IsNullOrEmpty(API.Role.GuildName) && mCurChatChannel == ChatTypeData.CHATROOMTYPE_GUILD)
            {
                mCurChatChannel = ChatTypeData.CHATROOMTYPE_WORLD;
                var evt = VarStore.CreateVarStore();
                evt.AddInt((int)mCurChatChannel);
                API.Event.Send(EventDefine.OnChatChannelChange, evt);
            }

            // The range test depends on the enum order: every value from NEW_GROUP_BEGIN
            // up to NEW_GROUP_END counts as group-bound. Reordering ChatTypeData changes which channels
            // are affected.
            if (string.IsNullOrEmpty(API.Role.GroupName)
                && (mCurChatChannel == ChatTypeData.CHATROOMTYPE_GROUP || (mCurChatChannel >= ChatTypeData.CHATROOMTYPE_NEW_GROUP_BEGIN && mCurChatChannel <= ChatTypeData.CHATROOMTYPE_NEW_GROUP_END)))
            {
                mCurChatChannel = ChatTypeData.CHATROOMTYPE_WORLD;
                var evt = VarStore.CreateVarStore();
                evt.AddInt((int)mCurChatChannel);
                API.Event.Send(EventDefine.OnChatChannelChange, evt);
            }

            // The first two checks can both match only if the first has not already moved the
            // channel to world, so at most one broadcast per call, in practice, comes from the
            // first two; this one also sees the result of those before it.
            if (!API.Role.NewWorldChat && mCurChatChannel == ChatTypeData.CHATROOMTYPE_NEWWORLD)
            {
                mCurChatChannel = ChatTypeData.CHATROOMTYPE_WORLD;
                var evt = VarStore.CreateVarStore();
                evt.AddInt((int)mCurChatChannel);
                API.Event.Send(EventDefine.OnChatChannelChange, evt);
            }

            // When ChatDataService runs, its chat type overwrites the fallback above, so the panel
            // ends up on the service's channel whenever the service is running.
            if (API.DataService.StateRunning<ChatDataService>())
            {
                ChatDataService service = API.DataService.Get<ChatDataService>();
                if (service != null)
                {
                    SetChatChannel(service.GetChatType());
                }
            }
            // Same argument layout as in Start, so UpdatePanel and ShowPanel read identical data.
            VarStore Td2 = VarStore.CreateVarStore();
            Td2.AddInt((int)mCurChatChannel);
            Td2.AddObject(GetChatDataList());
            Td2.AddBool(mCurChatChannel != ChatTypeData.CHATROOMTYPE_SYSTEM);
            if (mPanel != null)
            {
                mPanel.UpdatePanel(Td2);
            }
        }
        private void OnWorldCountChange()
        {
            SetWorldCount();
        }

        private void OnPanelShowHandler(BubbleEventBase bEvent)
        {
            SetWorldCount();
        }
        private void SetWorldCount()
        {
            // Builds the "sent/quota" label for world and region chat and stores the quota in
            // MaxTalkCount; other channels get an empty label and leave MaxTalkCount unchanged.
            GameConfigSerializer config = API.Serial.GetSerializer<GameConfigSerializer>();
            if (mPanel != null && config != null)
            {
                if (mCurChatChannel == ChatTypeData.CHATROOMTYPE_WORLD)
                {
                    int ActivityVauleLimit = 0;
                    int Active = 0;
                    int LevelLimit = 0;
                    // Internet builds read Internet_-prefixed config keys, other builds the plain
                    // keys.
                    if (LaunchInfo.bInternet)
                    {
                        ActivityVauleLimit = API.Tools.IntParse(config.GetGameConfigById("Internet_WorldChatActiveLimit"), 0);
                        Active = API.Tools.IntParse(config.GetGameConfigById("Internet_WorldChatActive"), 0);
                        LevelLimit = API.Tools.IntParse(config.GetGameConfigById("Internet_WorldLevelLimit"), 0);
                    }
                    else
                    {
                        ActivityVauleLimit = API.Tools.IntParse(config.GetGameConfigById("WorldChatActiveLimit"), 0);
                        Active = API.Tools.IntParse(config.GetGameConfigById("WorldChatActive"), 0);
                        LevelLimit = API.Tools.IntParse(config.GetGameConfigById("WorldLevelLimit"), 0);
                    }
                    int low = API.Tools.IntParse(config.GetGameConfigById("WorldChatLow"), 0);

                    // Meeting either the level or the activity threshold grants the full
                    // MaxFreeCount quota; otherwise the quota grows with activity. With low 5,
                    // activity 250 and Active 100, the quota is 5 + 250 / 100 = 7 by integer
                    // division, so 3 messages sent shows "3/7".
                    if (API.Role.Level >= LevelLimit || API.Role.ActivityVaule >= ActivityVauleLimit)
                    {
                        MaxTalkCount = MaxFreeCount;
                        mPanel.SetWorldCount(API.StringHelper.StringBuilder(API.Role.WorldChatCount, "/", MaxTalkCount));
                    }
                    else
                    {
                        MaxTalkCount = low + API.Role.ActivityVaule / Active;
                        mPanel.SetWorldCount(API.StringHelper.StringBuilder(API.Role.WorldChatCount, "/", MaxTalkCount));
                    }
                }
                else if (mCurChatChannel == ChatTypeData.CHATROOMTYPE_REGION)
                {
                    int ActivityVauleLimit = 0;
                    int Active = 0;
                    int LevelLimit = 0;
                    if (LaunchInfo.bInternet)
                    {
                        ActivityVauleLimit = API.Tools.IntParse(config.GetGameConfigById("Internet_AreaChatActiveLimit"), 0);
                        Active = API.Tools.IntParse(config.GetGameConfigById("Internet_AreaChatActive"), 0);
                        LevelLimit = API.Tools.IntParse(config.GetGameConfigById("Internet_AreaLevelLimit"), 0);
                    }
                    else
                    {
                        ActivityVauleLimit = API.Tools.IntParse(config.GetGameConfigById("AreaChatActiveLimit"), 0);
                        Active = API.Tools.IntParse(config.GetGameConfigById("AreaChatActive"), 0);
                        LevelLimit = API.Tools.IntParse(config.GetGameConfigById("WorldLevelLimit"), 0);
                    }
                    int low = API.Tools.IntParse(config.GetGameConfigById("AreaChatLow"), 0);

                    // Region quota follows the same rule as world: full MaxFreeCount when a
                    // threshold is met, else low plus activity divided by Active.
                    if (API.Role.Level >= LevelLimit || API.Role.ActivityVaule >= ActivityVauleLimit)
                    {
                        MaxTalkCount = MaxFreeCount;
                        mPanel.SetWorldCount(API.StringHelper.StringBuilder(API.Role.AreaChatCount, "/", MaxTalkCount));
                    }
                    else
                    {
                        MaxTalkCount = low + API.Role.ActivityVaule / Active;
                        mPanel.SetWorldCount(API.StringHelper.StringBuilder(API.Role.AreaChatCount, "/", MaxTalkCount));
                    }
                }
                else
                {
                    // Channels without a quota clear the label instead of leaving a stale count
                    // from the previous channel.
                    mPanel.SetWorldCount(string.Empty);
                }
            }
        }
        /// <summary>
        /// 查看玩家信息
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnClickItemHandler(BubbleEventBase bEvent)
        {
            // Payload order is the clicked ChatData, the sender's avatar string and an int player
            // value.
            if (bEvent == null)
            {
                return;
            }
            var evt = bEvent as BubbleEvent;

            if (evt == null)
            {
                return;
            }

            ChatData data = evt.data.GetObject(0) as ChatData;
            string avatar = evt.data.GetString(1);
            int player = evt.data.GetInt(2);

            // 查看玩家信息 不是自己
            if (data != null && !data.Self)
            {
                var evtParams = VarStore.CreateVarStore();
                // The leading 0 is the first argument RoleInfoPanelService reads, followed by the
                // chat data, avatar and player value in the order received.
                evtParams.AddInt(0);
                evtParams.AddObject(data);
                evtParams.AddString(avatar);
                evtParams.AddInt(player);
                API.UIService.Open<RoleInfoPanelService>(evtParams);
            }
        }
        /// <summary>
        /// 设置聊天频道
        /// </summary>
        /// <param name="chatType"></param>
        private void SetChatChannel(ChatTypeData chatType)
        {
            // Only stores the value; nothing is broadcast or refreshed, so callers update the
            // panel themselves.
            mCurChatChannel = chatType;
        }
        /// <summary>
        /// 获取聊天频道
        /// </summary>
        /// <returns></returns>
        public ChatTypeData ChatChannel()
        {
            return mCurChatChannel;
        }
        /// <summary>
        /// 检查聊天等级
        /// </summary>
        /// <returns></returns>
        private bool ChatLevel()
        {
            // With ChatDataService not running, every check is skipped and sending is allowed.
            if (API.DataService.StateRunning<ChatDataService>())
            {
                ChatDataService services = API.DataService.Get<ChatDataService>();
                if (services != null)
                {
                    if (mCurChatChannel == ChatTypeData.CHATROOMTYPE_WORLD)
                    {
                        // World chat blocks on level first, then on quota, but the quota block
                        // applies only when MaxTalkCount is below the configured free count. With
                        // 10 free, a limited player with quota 7 and 7 sent is stopped here; a
                        // full player with quota 10 and 10 sent passes on to the paid prompt in
                        // CanChatWolrd.
                        if (API.Role.Level < services.WorldChatLevelLimt)
                        {
                            API.CommonUI.ShowSystemText(API.Text.GetUIString("UIChatCDTips001", services.WorldChatLevelLimt), SystemType.Text, false);
                            return false;
                        }
                        else
                        {
                            if (API.Role.WorldChatCount >= MaxTalkCount)
                            {
                                string config = API.Text.GetGameConfigString(Define.GameConfigDefine.WorldChatCost);
                                string[] msg = API.StringHelper.Split(config, ',', StringSplitOptions.RemoveEmptyEntries);
                                int Value = API.Tools.IntParse(msg[0], 0);
                                if (MaxTalkCount < Value)
                                {
                                    API.CommonUI.ShowSystemText(API.Text.GetSysString("SYS_ChatCountAdd"), SystemType.Text, false);
                                    return false;
                                }
                            }
                        }
                    }
                    else if (mCurChatChannel == ChatTypeData.CHATROOMTYPE_REGION)
                    {
                        // Region chat has no paid path, so reaching the quota always blocks.
                        if (API.Role.Level < services.RegionChatLevelLimt)
                        {
                            API.CommonUI.ShowSystemText(API.Text.GetUIString("UIChatCDTips002", services.RegionChatLevelLimt), SystemType.Text, false);
                            return false;
                        }
                        else
                        {
                            if (API.Role.AreaChatCount >= MaxTalkCount)
                            {
                                API.CommonUI.ShowSystemText(API.Text.GetSysString("SYS_ChatCountAdd"), SystemType.Text, false);
                                return false;
                            }
                        }
                    }
                    else if (mCurChatChannel == ChatTypeData.CHATROOMTYPE_NEWWORLD)
                    {
                        // New-world and ancient channels check only level here; any other channel
                        // passes unchecked.
                        if (API.Role.Level < services.NewWorldChatLevelLimit)
                        {
                            API.CommonUI.ShowSystemText(API.Text.GetUIString("UIChatCDTips003", services.NewWorldChatLevelLimit), SystemType.Text, false);
                            return false;
                        }
                    }
                    else if(mCurChatChannel == ChatTypeData.CHATROOMTYPE_ANCIENT)
                    {
                         if( API.Role.Level < services.AncientChatLevelLimit )
                        {
                            API.CommonUI.ShowSystemText(API.Text.GetUIString("UIChatCDTips004", services.AncientChatLevelLimit), SystemType.Text, false);
                            return false;
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// 检查聊天冷却时间
        /// </summary>
        /// <returns></returns>
        private bool ChatCDFree()
        {
            // A positive cooldown, read from ChatDataService, blocks the send and shows the
            // remaining value; only world, region and ancient channels have a cooldown.
            if (API.DataService.StateRunning<ChatDataService>())
            {
                ChatDataService services = API.DataService.Get<ChatDataService>();
                if (services != null)
                {
                    if (mCurChatChannel == ChatTypeData.CHATROOMTYPE_WORLD)
                    {
                        int ColdTime = services.WroldChatCD;
                        if (ColdTime > 0)
                        {
                            API.CommonUI.ShowSystemText(API.Text.GetUIString("UIChatCDTips", ColdTime), SystemType.Text, false);
                            return false;
                        }
                    }
                    else if (mCurChatChannel == ChatTypeData.CHATROOMTYPE_REGION)
                    {
                        int ColdTime = services.RegionChatCD;
                        if (ColdTime > 0)
                        {
                            API.CommonUI.ShowSystemText(API.Text.GetUIString("UIChatCDTips", ColdTime), SystemType.Text, false);
                            return false;
                        }
                    }
                    else if (mCurChatChannel == ChatTypeData.CHATROOMTYPE_ANCIENT)
                    {
                        int ColdTime = services.AncientChatCD;
                        if (ColdTime > 0)
                        {
                            API.CommonUI.ShowSystemText(API.Text.GetUIString("UIChatCDTips", ColdTime), SystemType.Text, false);
                            return false;
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Restarts the cooldown for the channel just used; covers the same three channels
        /// ChatCDFree checks, so a channel without a cooldown check is never put on cooldown.
        /// </summary>
        private void FreshCD()
        {
            if (API.DataService.StateRunning<ChatDataService>())
            {
                ChatDataService services = API.DataService.Get<ChatDataService>();
                if (services != null)
                {
                    if (mCurChatChannel == ChatTypeData.CHATROOMTYPE_WORLD)
                    {
                        services.FreshWorldChatCD();
                    }
                    else if (mCurChatChannel == ChatTypeData.CHATROOMTYPE_REGION)
                    {
                        services.FreshRegionChatCD();
                    }
                    else if (mCurChatChannel == ChatTypeData.CHATROOMTYPE_ANCIENT)
                    {
                        services.FreshAncientChatCD();
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only for a free send. Past the free count it opens an OK/Cancel box showing
        /// the price and returns false, so the caller sends nothing now; the send happens in OnSure
        /// if the player confirms.
        /// </summary>
        private bool CanChatWolrd(string Context)
        {
            // 免费发送次数
            if (API.Role.WorldChatCount < MaxFreeCount)
                return true;

            if (API.DataService.StateRunning<CapitalService>())
            {
                CapitalService service = API.DataService.Get<CapitalService>();
                if (service != null)
                {
                    CapitalData data = service.GetCapitalData((CapitalType)CapitalType);
                    if (data != null)
                    {
                        // The box carries the message text, the capital name and the balance as it
                        // was when the box opened, read back by index in OnSure.
                        VarStore v = VarStore.CreateVarStore();
                        v.AddString(Context);
                        v.AddString(data.CapitalName);
                        v.AddInt64(data.CapitalValue);

                        API.CommonUI.ShowMsgBox(API.Text.GetUIString("UIChatWorldCost", CapitalNum, API.Text.GetUIString(data.CapitalName)), MessageBoxType.OK_CANCEL, OnSure, v, null, null, string.Empty, string.Empty, string.Empty, false, false);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Runs on confirming the paid-chat box; compares the balance taken when the box opened
        /// against CapitalNum, and either shows a not-enough-capital message or sends the stored
        /// text and clears input.
        /// </summary>
        private void OnSure(VarStore varStore)
        {
            if (varStore == null || varStore.GetCount() < 2)
            {
                return;
            }
            string context = varStore.GetString(0);
            string name = varStore.GetString(1);
            long lValue = varStore.GetInt64(2);
            if (lValue < CapitalNum)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UIChatWorldLessMoney", API.Text.GetUIString(name)), SystemType.Text, false);
            }
            else
            {
                API.Chat.SendWorldRoomChat(context);
                if (mPanel != null)
                {
                    mPanel.ClearInput();
                }
            }
        }

        /// <summary>
        /// 发送聊天信息
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnSendMsgHandler(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                BubbleEvent e = bEvent as BubbleEvent;
                if (e != null)
                {
                    if (e.data != null && e.data.GetCount() > 0)
                    {
                        string content = e.data.GetString(0);
                        LogHelper.Log("ChatPanelService.OnSendMsgHandler1, content: " + content);
                        // Checks run in order: level and quota, then cooldown; either one failing
                        // shows its own message and leaves the input text in place.
                        if (!ChatLevel())
                        {
                            return;
                        }
                        if (!ChatCDFree())
                        {
                            return;
                        }
                        // The exact text "/roll" becomes a random roll such as "[roll]42.17",
                        // drawn from 1 to 100 with two decimals.
                        if (!string.IsNullOrEmpty(content) && content.Equals("/roll"))
                        {
                            float number = UnityEngine.Random.Range(1f, 100f);
                            content = "[roll]" + number.ToString("F2");
                        }
                        // World chat goes through the free or paid decision; every other channel
                        // sends straight to its room.
                        if (mCurChatChannel == ChatTypeData.CHATROOMTYPE_WORLD)
                        {
                            if (CanChatWolrd(content))
                            {
                                API.Chat.SendWorldRoomChat(content);
                                if (mPanel != null)
                                {
                                    mPanel.ClearInput();
                                }
                            }
                        }
                        else
                        {
                            // Region chat uses the area send call; every other non-world channel
                            // uses the room send call with the channel's room id.
                            long Id = API.Chat.getRoomId(ChatChannel());
                            if (mCurChatChannel == ChatTypeData.CHATROOMTYPE_REGION)
                            {
                                API.Chat.SendAreaRoomChat(Id, content);
                            }
                            else
                            {
                                API.Chat.SendSignalRoomChat(Id, content);
                            }

                            mPanel.ClearInput();
                        }
                        // Runs for every send that passed both checks, including a world message
                        // held back for the paid prompt.
                        FreshCD();
                    }
                }
            }
        }

        /// <summary>
        /// 当切换聊天面板
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnSwithChatHandler(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                BubbleEvent e = bEvent as BubbleEvent;
                if (e != null)
                {
                    if (e.data != null && e.data.GetCount() > 0)
                    {
                        int channel = e.data.GetInt(0);
                        // Choosing the channel already shown does nothing; otherwise the channel
                        // is broadcast, the panel reloads that channel's messages and the quota
                        // label is rebuilt.
                        if ((int)mCurChatChannel != channel)
                        {
                            mCurChatChannel = (ChatTypeData)channel;
                            VarStore vars = VarStore.CreateVarStore();
                            vars.AddInt((int)(mCurChatChannel));
                            API.Event.Send(EventDefine.OnChatChannelChange, vars);
                            mPanel.OnSwitchChat(GetChatDataList(), mCurChatChannel != ChatTypeData.CHATROOMTYPE_SYSTEM);
                            SetWorldCount();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 防止聊天内容重复
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        private bool Contains(long Key, List<ChatData> list)
        {
            if (list != null && list.Count > 0)
            {
                foreach (var item in list)
                {
                    if (item.Timer == Key)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 获取聊天内容
        /// </summary>
        /// <returns></returns>
        private List<ChatData> GetChatDataList()
        {
            // Returns null when ChatDataService is not running; every caller passes that straight
            // to the panel.
            if (API.DataService.StateRunning<ChatDataService>())
            {
                return API.DataService.Get<ChatDataService>().GetChatDataList(mCurChatChannel);
            }
            return null;
        }

        /// <summary>
        /// 关闭时回调这个函数
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                // Resets the channel so Start picks it up again from ChatDataService.
                mCurChatChannel = ChatTypeData.CHATROOMTYPE_INVALID;
                mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.RemoveEventListener(ChatPanel.ONSWITHCHAT, OnSwithChatHandler);
                mPanel.RemoveEventListener(ChatPanel.SENDMSG, OnSendMsgHandler);
                mPanel.RemoveEventListener(ChatPanel.ONCLICKITEM, OnClickItemHandler);
                mPanel.RemoveEventListener(ChatPanel.OnSHAREPOINT, OnSharePointHandler);
                mPanel.RemoveEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnPanelShowHandler);
                mPanel.RemoveEventListener(ChatPanel.ONCLICKYUYIN, OnClickYuyinHandler);
                API.Role.UnBindProp("WorldChatCount", OnWorldCountChange);
                API.Role.UnBindProp("ContinetChatCount", OnWorldCountChange);
                API.Role.UnBindProp("GuildName", OnPropertyChange);
                API.Role.UnBindProp("GroupName", OnPropertyChange);
                API.Role.UnBindProp("HegemonyFlag", OnPropertyChange);

                // The panel is only hidden here and destroyed in Destroy; setting mPanel to null
                // makes handlers that check it do nothing until the next Start.
                Helper.GUI.HidePanel<ChatPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }
        /// <summary>
        /// 销毁时回调这个函数
        /// </summary>
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                // Reverses Create and Start's longer-lived setup: clears the reconnect flag,
                // destroys the panel, drops the blacklist and server-state handlers and reopens
                // the main panel that Start closed.
                API.Chat.BeOpenReconnect = false;
                Helper.GUI.DestroyPanel<ChatPanel>();
                FriendsDataService service = API.DataService.Get<FriendsDataService>();
                if (service != null)
                {
                    service.UnregisterBlackHandler(OnBlacklistRecordChange);
                }
                API.Event.Remove(EventDefine.Reserved_Message_Define_13, OnOtherSvrStateChange);
                API.UIService.Open<MainPanelService>(null);

                return true;
            }
            return false;
        }
        /// <summary>
        /// 重置时回调这个函数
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
        /// 关闭聊天窗口
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            // Closing goes through the UI service, so Stop runs and the listeners are removed
            // rather than the panel only hiding itself.
            API.UIService.Close<ChatPanelService>();
        }

        /// <summary>
        /// 服务器状态改变
        /// </summary>
        /// <param name="oEvent"></param>
        private void OnOtherSvrStateChange(ObjectEvent oEvent)
        {
            // Payload is a name string followed by an int state; Position is reset so the reads
            // start from the beginning.
            if (oEvent == null || oEvent.data == null || oEvent.data.GetCount() == 0)
            {
                return;
            }
            oEvent.data.Position = 0;
            string name = oEvent.data.GetString(0);
            int state = oEvent.data.GetInt(1);
            // When a panel whose name contains "MainPanel" reports state 2, the main panel service
            // is closed again so it does not stay open over chat.
            if (name != null && name.Contains("MainPanel"))
            {
                if (state == 2)
                {
                    API.UIService.Close<MainPanelService>();
                }
            }
        }
    }
}
