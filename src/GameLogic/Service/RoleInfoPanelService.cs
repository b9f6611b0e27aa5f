/*
 * Shows another player's profile panel, filled from a VarStore whose slot 0 picks the source
 * screen and whose later slots are read differently for each source. Start registers a server
 * player-message callback, shows the panel with fields packed by GetPanelVar, wires the panel's
 * click events, and sends a player-info query by name. The reply is parsed in OnPlayerInfo, cached
 * in mPlayerInfo and pushed to the panel, and OnPanelShow pushes it again when the panel shows.
 * Clicks open the report, mail, detailed lord or alliance views, or jump the world map to a
 * coordinate. Stop unregisters the callbacks and hides the panel, and Destroy clears the profile
 * fields and destroys the panel.
 */
using UnityEngine;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Event;
using Civilization.Launch.Event;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.UI;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.Scene.World;
namespace Civilization.GameLogic.Service
{
    public class RoleInfoPanelService : BaseService 
    {
        /// <summary>
        /// Assigned only when Start gets a non-empty VarStore; the server reply handlers test it
        /// for null and drop replies that arrive when no panel exists.
        /// </summary>
        private RoleInfoPanel mPanel;
        private string mPlayerName = string.Empty;
        private string uid = string.Empty;
        /// <summary>
        /// Latest parsed server reply. It is null until OnPlayerInfo parses one and is cleared
        /// again by Stop, and OnHeadHandler uses it to choose what to pass on.
        /// </summary>
        private OtherLordPanelService.PlayerInfo mPlayerInfo;

        /// <summary>
        /// Read from Start slot 0 and sent back to the panel as the first slot of GetPanelVar.
        /// </summary>
        private SourceType mType;
        private int level;
        private string guildname;
        private string guildposition;

        private int MainCityPosx;
        private int MainCityPosy;
        private int MainCityLevel;

        private string HeadIcon;
        private int HeadFrame;

        /// <summary>
        /// Comes from the chat message context or from Apply slot 2, and is passed on only by
        /// OnInformHandler.
        /// </summary>
        private string BaseInform;
        
        
        
        /// <summary>
        /// The integer values are what callers put in slot 0 of the Start VarStore; for example, 6
        /// selects FromFriend, which reads only the name in slot 1.
        /// </summary>
        public enum SourceType
        {
            FromChat = 0,
            FromMap = 1,
            FromAlliance = 2,
            FromRank = 3,
            FromArena = 4,
            FromApply = 5,
            FromFriend=6,
        };

        public RoleInfoPanelService()
        {
           
        }
        public override bool Create()
        {
            if (!base.Create())
                return false;

            return true;
        }

        public override bool Start(VarStore varStore = null)
        {
            if(!base.Start(varStore))
                return false;

            // Registered before the VarStore check, so the callback exists even when no panel is
            // shown; OnPlayerMsgHandler then returns at its mPanel null test.
            API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_SERVER_PLAYER, OnPlayerMsgHandler); 
            // With an empty or missing VarStore no panel is shown and mPanel stays null. Stop
            // then skips removing the panel listeners.
            if (varStore != null && varStore.GetCount() > 0)
            {
                // Plain integer cast, so a value outside the enum reaches default: no fields are
                // read, but the panel is still shown and the query is still sent.
                mType = (SourceType) varStore.GetInt(0);
                switch (mType)
                {
                    case SourceType.FromChat:
                        // Chat layout: slot 1 is a ChatData, slot 2 the head icon and slot 3 the
                        // head frame. Icon and frame are read even when slot 1 is not a ChatData.
                        ChatData chatData = varStore.GetObject(1) as ChatData;
                        HeadIcon = varStore.GetString(2);
                        HeadFrame = varStore.GetInt(3);
                        if (chatData != null)
                        { 
                           mPlayerName = chatData.Name;
                           uid = chatData.UID;
                           level = chatData.Level;
                           MainCityPosx = chatData.MainCityPosX;
                           MainCityPosy = chatData.MainCityPosY; 
                           MainCityLevel = chatData.MainCityLevel;
                           guildname = chatData.GuildName;
                           guildposition = chatData.RealGuildPositioName;
                           BaseInform=chatData.Context;
                        }
                        break;
                    case SourceType.FromMap: 
                        mPlayerName =  varStore.GetString(1);
                        guildname = varStore.GetString(2);
                        // An empty or null guild name is replaced by the localized text under the
                        // key NoAlliance before it reaches the panel.
                        guildname = string.IsNullOrEmpty(guildname) ? API.Text.GetUIString("NoAlliance") : guildname;
                        MainCityPosx = varStore.GetInt(3);
                        MainCityPosy = varStore.GetInt(4);
                        break;
                    case SourceType.FromAlliance:
                        // Unlike the other sources, Alliance callers pass name and guild as wide
                        // strings, and slot 5 carries the level.
                        mPlayerName = varStore.GetWideStr(1);
                        guildname = varStore.GetWideStr(2);
                        guildname = string.IsNullOrEmpty(guildname) ? API.Text.GetUIString("NoAlliance") : guildname;
                        MainCityPosx = varStore.GetInt(3);
                        MainCityPosy = varStore.GetInt(4);
                        level = varStore.GetInt(5);
                        break;
                    case SourceType.FromRank:
                        mPlayerName = varStore.GetString(1); 
                        break;
                    case SourceType.FromArena:
                        mPlayerName = varStore.GetString(1);
                        HeadIcon = varStore.GetString(2);
                        break;
                    case SourceType.FromFriend:
                        mPlayerName = varStore.GetString(1);
                        break;
                               
                    case SourceType.FromApply:
                        mPlayerName = varStore.GetString(1);
                        BaseInform=varStore.GetString(2);
                        break;
                       
                    default:
                        break;
                }

              
                // Fields the chosen source does not assign keep whatever value they already hold,
                // so the panel can receive defaults or values left from an earlier Start.
                mPanel = Helper.GUI.ShowPanel<RoleInfoPanel>(GetPanelVar());
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.AddEventListener(RoleInfoPanel.SENDEMAIL, OnSendEmailHandler);
                mPanel.AddEventListener(RoleInfoPanel.CLICK_HEAD, OnHeadHandler);
                mPanel.AddEventListener(RoleInfoPanel.CLICK_CORD, OnClickCordHandler);
                mPanel.AddEventListener(RoleInfoPanel.CLICK_INFORM, OnInformHandler);
                mPanel.AddEventListener(RoleInfoPanel.CLICK_GUILD, OnClickGuildHandler);
                mPanel.AddEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnPanelShow);
                
                // Delivers guild info responses to OnResponseOtherAlliance, which opens the
                // other-alliance panel.
                API.Event.Add(EventDefine.SC_GUILD_REQUEST_OTHER_GUILD_INFO, OnResponseOtherAlliance);
                // Sent after mPanel is assigned, because OnPlayerMsgHandler ignores replies while
                // mPanel is null.
                OnQueryPlayerInfo();
            }

            return true;
        }

        private void OnInformHandler(BubbleEventBase bEvent)
        {
            // InformPlayerPanelService expects the name first and BaseInform second, both as wide
            // strings.
            VarStore aVar=VarStore.CreateVarStore();
            aVar.AddWideStr(mPlayerName);
            aVar.AddWideStr(BaseInform);
            API.UIService.Open<InformPlayerPanelService>(aVar);
        }


        private void OnClickGuildHandler(BubbleEventBase bEvent)
        {
            BubbleEvent bubbleEvent = bEvent as BubbleEvent;
            // The panel builds the guild message payload itself, and this service only forwards it
            // unchanged.
            if (bubbleEvent != null && bubbleEvent.data != null)
            {
              
                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, bubbleEvent.data);
            }
        }

        private void OnPanelShow(BubbleEventBase bEvent)
        {
            // OnPlayerInfo caches a reply only while the panel is visible, so this pushes that
            // cached reply again when the panel is shown later.
            if (mPlayerInfo != null)
            {
                mPanel.OnPlayerInfo(mPlayerInfo);
            }
        }

        private void OnQueryPlayerInfo()
        {
            VarStore args = VarStore.CreateVarStore();
            // Request layout is the info type 2 followed by the name. OnPlayerMsgHandler handles
            // replies whose slot 2 holds the same value 2.
            args.AddInt(2);
            args.AddWideStr(mPlayerName);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_PLAYER, args);
        }
        private void OnPlayerMsgHandler(VarStore args)
        {
            if (mPanel == null)
                return;
            // Replies with any other info type in slot 2 are ignored.
            int infoType = args.GetInt(2);
            switch (infoType)
            {
                case 2:
                    OnPlayerInfo(args);
                    break;
            }
        }

       

        private void OnPlayerInfo(VarStore args)
        {
            // Reply fields start at slot 3, after the three header slots.
            int index = 3;
            // Messages with fewer than 10 slots are dropped without touching the cached info.
            if (args.GetCount() < 10) return;
                // A reply that arrives while the panel is hidden is discarded, and mPlayerInfo
                // keeps its previous value.
                if (mPanel != null && mPanel.IsShow())
                {
                    OtherLordPanelService.PlayerInfo info = new OtherLordPanelService.PlayerInfo();
                    info.Alliance = args.GetWideStr(index++);
                    info.Name = args.GetWideStr(index++);
                    info.Peerage = args.GetInt(index++);
                    info.Prestige = args.GetInt(index++);
                    
                    info.GridCount = args.GetInt(index++);
                    info.GridMaxCount = args.GetInt(index++);
                    info.SubCityCount = args.GetInt(index++);
                    info.SubCityMaxCount = args.GetInt(index++);
                    info.ExtraCityCount = args.GetInt(index++);
                    info.ExtraCityMaxCount = args.GetInt(index++);
                    
                    info.Contribution = args.GetInt(index++);
                    info.Exploit = args.GetInt(index++);
                    info.Notice = args.GetWideStr(index++);
                    info.PhotoId = args.GetInt(index++);
                    info.Level = args.GetInt(index++);
                    
                    info.ArmyCount = args.GetInt(index++);
                    info.ArmyMax = args.GetInt(index++);
                    info.SoldierCount = args.GetInt(index++);
                    info.SoldierMax = args.GetInt(index++);
                    info.HeroCount = args.GetInt(index++);
                    info.CityPosX = args.GetInt(index++);
                    info.CityPosY = args.GetInt(index++);
                    info.HonourPeerage = args.GetInt(index++);
                    info.HeadFrame = args.GetInt(index++);
                    info.LastName = args.GetWideStr(index++);
                    info.CampId = args.GetInt(index++);
                    // The fixed fields fill slots 3 to 28, leaving index at 29. Any extra slots
                    // are a 64-bit medal count followed by that many strings; for example, a count
                    // of 2 reads the strings in slots 30 and 31.
                    if (args.GetCount() > index)
                    {
                        long CountMedal = args.GetInt64(index++);
                        info.MedalList = new List<string>((int)CountMedal);
                        for (int i = 0; i < CountMedal; i++)
                        { 
                            info.MedalList.Add(args.GetString(index++)); 
                        }
                    }
                    
                    // Cached for OnPanelShow and OnHeadHandler.
                    mPlayerInfo = info;
                    mPanel.OnPlayerInfo(info);
                }
        }

        private void OnSendEmailHandler(BubbleEventBase bEvent)
        {
            // Returns silently when the chat tool rejects the uid. Only the chat source assigns
            // uid, so for other sources it keeps its earlier value, which starts out empty.
            if (!API.ChatDataTool.CanSendMail2PersonByUID(uid))
                return;
            VarStore varStoreData = VarStore.CreateVarStore();
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(1);
            var.AddWideStr(mPlayerName);
            var.AddString(uid);
            // The outer store holds the id 10002 and then the inner store, which carries 1, the
            // name and the uid. The whole store goes out as a common button click event.
            varStoreData.AddInt(10002);
            varStoreData.AddObject(var);
            API.Event.Send(EventDefine.OnCommonButtonClick, varStoreData);
        }

        private void OnHeadHandler(BubbleEventBase bEvent)
        {
            VarStore args = VarStore.CreateVarStore();
            // Mode 0 hands over the parsed reply object, and mode 1 hands over only the name when
            // no reply has been cached yet.
            if (mPlayerInfo != null)
            {
                args.AddInt(0);
                args.AddObject(mPlayerInfo);
                
            }
            else
            {
                args.AddInt(1);
                args.AddString(mPlayerName);
            }
            API.UIService.Open<OtherLordPanelService>(args);
        }


        private void OnClickCordHandler(BubbleEventBase bEvent)
        {
            BubbleEvent aBubbleEvent = bEvent as BubbleEvent;
            if (aBubbleEvent != null)
            {
                // The click data carries the target coordinates in slots 0 and 1.
                int posX = aBubbleEvent.data.GetInt(0);
                int posY = aBubbleEvent.data.GetInt(1);


                // The coordinates sit in locals before this block runs, because closing this
                // service runs Stop, which clears mPanel while the handler is still executing.
                if (API.UIService.StateRunning<AllianceMemberService>())
                    API.UIService.Close<AllianceMemberService>();
                if (API.UIService.StateRunning<AlliancePanelService>())
                    API.UIService.Close<AlliancePanelService>();
                if (API.UIService.StateRunning<ChatPanelService>())
                    API.UIService.Close<ChatPanelService>();
                if (API.UIService.StateRunning<RoleInfoPanelService>())
                    API.UIService.Close<RoleInfoPanelService>();
                if (API.UIService.StateRunning<MailPanelService>())
                    API.UIService.Close<MailPanelService>();
                if (API.UIService.StateRunning<RankPanelService>())
                    API.UIService.Close<RankPanelService>();
                if (API.UIService.StateRunning<LordPanelService>())
                    API.UIService.Close<LordPanelService>(); 
                if (API.UIService.StateRunning<OtherLordPanelService>())
                    API.UIService.Close<OtherLordPanelService>();
                // Inside the main scene the world map scrolls directly to the position. Otherwise
                // the world scene is loaded at that position.
                if (API.Scene.CurSceneType == SceneManager.SceneType.MainScene)
                    WorldMapManager.Instance.OnWorldMapGotoPos(posX, posY, true);
                else
                    API.CommonUI.GotoWorldScene(posX, posY);
            }
        }

        /// <summary>
        /// This order is the slot layout RoleInfoPanel reads, so inserting or reordering entries
        /// shifts every later slot. BaseInform and the cached reply are not included.
        /// </summary>
        private VarStore GetPanelVar()
        {
            VarStore var = VarStore.CreateVarStore();
            var.AddInt((int)mType);
            var.AddWideStr(mPlayerName);
            var.AddString(uid);
            var.AddInt(level);
            var.AddInt(MainCityPosx);
            var.AddInt(MainCityPosy);
            var.AddInt(MainCityLevel);
            var.AddWideStr(guildname);
            var.AddWideStr(guildposition);
            var.AddString(HeadIcon);
            var.AddInt(HeadFrame);
            return var;
        }
        public override bool Stop()
        {
            if (!base.Stop())
                return false;
            // Unregistered before the mPanel check, because Start registers the callback even when
            // it creates no panel.
            API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_SERVER_PLAYER, OnPlayerMsgHandler);
            //移除监听
            if (mPanel != null)
            {
                mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.RemoveEventListener(RoleInfoPanel.SENDEMAIL, OnSendEmailHandler);
                mPanel.RemoveEventListener(RoleInfoPanel.CLICK_HEAD, OnHeadHandler);
                mPanel.RemoveEventListener(RoleInfoPanel.CLICK_CORD, OnClickCordHandler);
                mPanel.RemoveEventListener(RoleInfoPanel.CLICK_INFORM, OnInformHandler);
                mPanel.RemoveEventListener(RoleInfoPanel.CLICK_GUILD, OnClickGuildHandler);
            }
            // Removed whether or not Start added it.
            API.Event.Remove(EventDefine.SC_GUILD_REQUEST_OTHER_GUILD_INFO, OnResponseOtherAlliance);
            Helper.GUI.HidePanel<RoleInfoPanel>();
            mPanel = null;
            // Cleared so the next Start does not push a stale reply, and so OnHeadHandler falls
            // back to passing the name.
            mPlayerInfo = null;
            return true;
        }

        private void OnResponseOtherAlliance(ObjectEvent oEvent)
        {
            if(oEvent==null)
                return;
            
           
            VarStore args = oEvent.data;
            if(args==null||mPanel==null)
                return;
            
            // The region lookup below needs AllianceService, so without it no alliance panel
            // opens.
            if(!API.DataService.StateRunning<AllianceService>())
                return;
            
            AllianceService  aAllianceService = API.DataService.Get<AllianceService>();      
            
            // Fifteen alliance fields are read from slots 3 through 17.
            int index = 3;
            OtherAlliancePanelService.AllianceInfo info = new OtherAlliancePanelService.AllianceInfo();
            info.Name = args.GetWideStr(index++);
            info.Level = args.GetInt(index++);
            info.CapitalName = args.GetWideStr(index++);
            info.Power = args.GetInt(index++);
            info.MemberCount = args.GetInt(index++);
            info.Relation = args.GetInt(index++);
            info.Apply = args.GetInt(index++);
            info.LeaderName = args.GetWideStr(index++);
            info.Notice = args.GetWideStr(index++);
            info.ShortName = args.GetWideStr(index++);
            info.GuildState = args.GetInt(index++);
            info.CityCount = args.GetInt(index++);
            info.ColorId = args.GetInt(index++);
            info.MemberCountMax = args.GetInt(index++);
            info.regionId= args.GetString(index++);
            // An empty region id gets the localized text under the key UICollect11, and any other
            // id is resolved to a name by AllianceService.
            if (string.IsNullOrEmpty(info.regionId))
            {
                info.regionName=API.Text.GetUIString("UICollect11");
            }
            else
            {
               
                info.regionName=aAllianceService.parseCityName(info.regionId);
                
            }
            VarStore Var=VarStore.CreateVarStore();
            Var.AddObject(info);
            API.UIService.Open<OtherAlliancePanelService>(Var);
        }
        
        public override bool Destroy()
        {
            if (!base.Destroy())
                return false;
            mPlayerName = string.Empty;
            uid = string.Empty;
            level = 0;
            guildname = string.Empty;
            guildposition = string.Empty;
            MainCityPosx = 0;
            MainCityPosy = 0;
            MainCityLevel =0;
            // Only some profile fields are reset here; HeadIcon, HeadFrame, BaseInform and mType
            // keep their values.
            Helper.GUI.DestroyPanel<RoleInfoPanel>();
            return true;
        }

        public override bool Reset()
        {
            if (!base.Reset())
                return false;
            return true;
        }

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            // Closes through UIService, so the service's Stop removes the listeners and hides the
            // panel.
            API.UIService.Close<RoleInfoPanelService>();
        }
    }
}
