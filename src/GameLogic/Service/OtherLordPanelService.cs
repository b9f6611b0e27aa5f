/*
 * Shows another player's lord details. Start may send a query by player name, and the server's
 * reply is parsed into a PlayerInfo that is handed to OtherLordPanel. Requests and replies use the
 * player custom message channel, with sub-type 2 marking lord info in both directions. The parsed
 * record is cached in mPlayerInfo, so OnPanelShow can push it again whenever the panel raises its
 * show event.
 */
using System.Collections.Generic;

using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.UI;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;

using Civilization.GameLogic.Scene.World;
namespace Civilization.GameLogic.Service
{
    public class OtherLordPanelService : BaseService
    {
        /// <summary>
        /// Parsed lord record; MedalList stays null unless the reply carries entries beyond the
        /// fixed fields.
        /// </summary>
        public class PlayerInfo
        {
            public int HeadFrame;
            public int PhotoId;
            public string Alliance;
            public string Name;
            public string LastName;

            public int Peerage;
            public int HonourPeerage;
            public int Prestige;
            public int GridCount;
            public int GridMaxCount;
            public int SubCityCount;
            public int SubCityMaxCount;
            public int ExtraCityCount;
            public int ExtraCityMaxCount;
            public int Contribution;
            public int Exploit;
            public string Notice;
            public int Level;
            public int ArmyCount;
            public int ArmyMax;
            public int SoldierCount;
            public int SoldierMax;
            public int HeroCount;
            public int CityPosX;
            public int CityPosY;
            public List<string> MedalList;
            public int CampId = -1;
        }

        private OtherLordPanel mPanel;

        private PlayerInfo mPlayerInfo;

        public OtherLordPanelService()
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

            // Entry 0 selects the mode. Only mode 1 carries a player name at entry 1 and sends a
            // query; other modes, and an empty name, just show the panel with the given store.
            int iType = varStore.GetInt(0);
            if (iType == 1)
            {
                string playerName = varStore.GetString(1);
                if (!string.IsNullOrEmpty(playerName))
                {
                    OnQueryPlayerInfo(playerName);
                }
            }

            mPanel = Helper.GUI.ShowPanel<OtherLordPanel>(varStore);
            mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
            mPanel.AddEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnPanelShow);
            // Replies arrive through this callback, which Stop unregisters.
            API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_SERVER_PLAYER, OnPlayerMsgHandler);

            return true;
        }

        public override bool Stop()
        {
            if (base.Stop() == false)
            {
                return false;
            }

            // LordDataService is closed in both Stop and Destroy.
            API.DataService.Close<LordDataService>();
            API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_SERVER_PLAYER, OnPlayerMsgHandler);
            mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
            Helper.GUI.HidePanel<OtherLordPanel>();
            // With mPanel cleared, replies that arrive after Stop stop at the null check in
            // OnPlayerMsgHandler.
            mPanel = null;

            return true;
        }

        public override bool Destroy()
        {
            if (base.Destroy() == false)
            {
                return false;
            }

            API.DataService.Close<LordDataService>();
            Helper.GUI.DestroyPanel<OtherLordPanel>();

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

        private void OnPanelShow(BubbleEventBase bEvent)
        {
            // Nothing is pushed until a reply has been parsed; afterwards every show event resends
            // the cached record.
            if (mPlayerInfo != null)
            {
                mPanel.OnPlayerInfo(mPlayerInfo);
            }
        }

        private void OnPlayerMsgHandler(VarStore args)
        {
            if (mPanel == null)
                return;

            // Entry 2 holds the sub-type; only 2 is parsed, and every other value is ignored.
            int nSubType = args.GetInt(2);
            switch (nSubType)
            {
                case 2:            //领主信息
                    {
                        OnPlayerInfo(args);
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        private void OnQueryPlayerInfo(string playerName)
        {
            VarStore store = VarStore.CreateVarStore();

            // Request layout is sub-type 2 followed by the player name as a wide string, matching
            // the sub-type that OnPlayerMsgHandler parses.
            store.AddInt(2);
            store.AddWideStr(playerName);

            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_PLAYER, store);
        }

        private void OnPlayerInfo(VarStore args)
        {
            // Fields are read in a fixed order starting at entry 3, so this order must match the
            // reply layout exactly. The 26 reads cover entries 3 to 28 and leave pos at 29.
            int pos = 3;

            PlayerInfo info = new PlayerInfo();

            info.Alliance = args.GetWideStr(pos++);
            info.Name = args.GetWideStr(pos++);
            info.Peerage = args.GetInt(pos++);
            info.Prestige = args.GetInt(pos++);
            info.GridCount = args.GetInt(pos++);
            info.GridMaxCount = args.GetInt(pos++);
            info.SubCityCount = args.GetInt(pos++);
            info.SubCityMaxCount = args.GetInt(pos++);
            info.ExtraCityCount = args.GetInt(pos++);
            info.ExtraCityMaxCount = args.GetInt(pos++);
            info.Contribution = args.GetInt(pos++);
            info.Exploit = args.GetInt(pos++);
            info.Notice = args.GetWideStr(pos++);
            info.PhotoId = args.GetInt(pos++);
            info.Level = args.GetInt(pos++);
            info.ArmyCount = args.GetInt(pos++);
            info.ArmyMax = args.GetInt(pos++);
            info.SoldierCount = args.GetInt(pos++);
            info.SoldierMax = args.GetInt(pos++);
            info.HeroCount = args.GetInt(pos++);
            info.CityPosX = args.GetInt(pos++);
            info.CityPosY = args.GetInt(pos++);
            info.HonourPeerage = args.GetInt(pos++);
            info.HeadFrame = args.GetInt(pos++);
            info.LastName = args.GetWideStr(pos++);
            info.CampId = args.GetInt(pos++);
            // Optional tail: if entries remain after entry 28, entry 29 is an Int64 medal count
            // and that many strings follow. For example, a 32-entry store with a count of 2 has
            // medals at entries 30 and 31.
            if (args.GetCount() > pos)
            {
                long medalCount = args.GetInt64(pos++);
                info.MedalList = new List<string>((int)medalCount);
                for (int index = 0; index < medalCount; index++)
                {
                    info.MedalList.Add(args.GetString(pos++));
                }
            }
            // Cached before notifying the panel, so a later show event can send it again.
            mPlayerInfo = info;
            mPanel.OnPlayerInfo(info);
        }

        private void OnCloseHandler(BubbleEventBase bEvent = null)
        {
            API.UIService.Close<OtherLordPanelService>();
        }
    }
}
