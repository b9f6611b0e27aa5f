/*
 * Shows the guild red packet panel and keeps a table of the packets the server reports, keyed by
 * each packet's string gift UID. Create registers the guild message callback for the whole service
 * lifetime, while Start and Stop attach and detach the panel listeners. Start clears the table,
 * requests packets 0 to 50 and shows the panel. List replies rebuild the table and claim replies
 * update one entry, and both refresh the panel when one is shown. A successful claim also offers
 * to open a draw panel for a fixed item entry.
 */
using System;
using System.Collections.Generic;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.SystemText;
using Civilization.Lanuch.Utils;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.GameLogic.Manager;
using static Civilization.GameLogic.UI.GuidePanel;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// 红包系统
    /// </summary>
    public class RedPacketPanelService : BaseService
    {
        /// <summary>
        /// Set only between Start and Stop; FreshPanel treats null as "no panel shown" and skips
        /// refreshing, so server replies handled while closed only update the table.
        /// </summary>
        private RedPacketPanel mPanel;

        /// <summary>
        /// Event ids raised by the panel; the get-gift event carries the clicked packet's string
        /// UID at index 0, which OnGetGiftHanlder reads.
        /// </summary>
        private const int CloseButtonClick = DispatchEventDefine.UIEVENT_CLOSE;
        private const int ShowEndEvent = DispatchEventDefine.PANELEVENT_SHOW;
        private const int GetGiftButtonClick = RedPacketItem.ONGETGIFT;
       

        #region 所有礼包信息
        /// <summary>
        /// 所有礼包信息
        /// </summary>
        private DictionaryEx<string, RedPacketItemData> Packets = new DictionaryEx<string, RedPacketItemData>();
        #endregion
        public RedPacketPanelService()
        {

        }

        /// <summary>
        /// The guild callback is registered here rather than in Start, so replies are still handled
        /// while the panel is closed; Destroy removes it again.
        /// </summary>
        public override bool Create()
        {
            if (base.Create())
            {
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_GUILD, OnAllianceHandler);
                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // Cleared before the request so packets from an earlier opening are not shown
                // while the new list is pending.
                Packets.Clear();
                //请求礼包列表
                QueryGiftList(0, 50);
                this.mPanel = Helper.GUI.ShowPanel<RedPacketPanel>(varStore);
                this.mPanel.AddEventListener(CloseButtonClick, OnCloseHandler);
                this.mPanel.AddEventListener(ShowEndEvent, OnPanelShowHandler);
                this.mPanel.AddEventListener(GetGiftButtonClick, OnGetGiftHanlder);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Refreshes once the panel has finished showing, which covers a list reply that was
        /// handled before mPanel was set.
        /// </summary>
        private void OnPanelShowHandler(BubbleEventBase bEvent)
        {
            FreshPanel();
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // Listeners come off the same panel instance they were added to, before it is
                // hidden, and mPanel is cleared so later replies no longer refresh it.
                this.mPanel.RemoveEventListener(CloseButtonClick, OnCloseHandler);
                this.mPanel.RemoveEventListener(ShowEndEvent, OnPanelShowHandler);
                this.mPanel.RemoveEventListener(GetGiftButtonClick, OnGetGiftHanlder);
                Helper.GUI.HidePanel<RedPacketPanel>();
                this.mPanel = null;
                return true;
            }
            return false;
        }

        #region 相应服务器的返回
        /// <summary>
        /// 响应服务器的返回
        /// </summary>
        /// <param name="args"></param>
        private void OnAllianceHandler(VarStore args)
        {
            // Index 2 holds the guild sub-message type, and both handled replies read their
            // payload from index 3; any other sub-type is ignored here.
            switch ((AllianceService.SC_SUB_MSG)args.GetInt(2))
            {
                case AllianceService.SC_SUB_MSG.SC_GUILD_LIST_LUCK_GIFT:
                    OnGetGiftList(3, args);
                    break;
                case AllianceService.SC_SUB_MSG.SC_GUILD_REQUEST_LUCK_GIFT:
                    OnGetGift(3,args);
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the whole table from a list reply. The layout from p is a count followed by
        /// seven fields per packet: int64 UID, string UID, wide-string sender, one int that is read
        /// and discarded, current count, max count and the fetch flag. A count of zero or less
        /// leaves the table empty.
        /// </summary>
        private void OnGetGiftList(int p, VarStore varStore)
        {
            Packets.Clear();
            for (int count = varStore.GetInt(p++); count > 0; count--)
            {
                long lGiftUID = varStore.GetInt64(p++);
                string sGiftUID = varStore.GetString(p++);
                string sSender = varStore.GetWideStr(p++);
                varStore.GetInt(p++);
                int lCurCnt = varStore.GetInt(p++);
                int lMaxCnt = varStore.GetInt(p++);
                int nOpenFetch = varStore.GetInt(p++);
                // A full packet (current >= max) is None whatever the flag; otherwise a zero flag
                // gives NoGet and any other value gives HasGet. For example, 3 of 5 with flag 1
                // gives HasGet, and 5 of 5 gives None.
                RedPacketState state = RedPacketState.NoGet;
                if (lCurCnt >= lMaxCnt)
                {
                    state = RedPacketState.None;
                }
                else if (nOpenFetch == 0)
                {
                    state = RedPacketState.NoGet;
                }
                else
                {
                    state = RedPacketState.HasGet;
                }

                RedPacketItemData item = new RedPacketItemData(sSender, lGiftUID, sGiftUID, lCurCnt, lMaxCnt, state);
                // The string UID is the key, so if a UID is repeated within one reply, the later
                // entry replaces the earlier one.
                if (Packets.ContainsKey(item.sGiftUID))
                {
                    Packets[item.sGiftUID] = item;
                }
                else
                {
                    Packets.Add(item.sGiftUID, item);
                }
            }

            FreshPanel();
        }

        /// <summary>
        /// 刷新界面
        /// </summary>
        /// <param name="sGiftUID"></param>
        private void FreshPanel(string sGiftUID = "")
        {
            // Builds the panel list in the table's order, skipping null values, and passes the
            // packet whose UID equals sGiftUID as the selected one. If no UID matches, index stays
            // 0 and the first listed packet is selected. Nothing is sent to the panel when no
            // panel is shown or the table is empty.
            if (mPanel == null)
            {
                return;
            }

            if (Packets != null && Packets.Count > 0)
            {
                List<RedPacketItemData> redpackets = new List<RedPacketItemData>();
                int index = 0;
                RedPacketItemData data = null;
                for (int i = 0; i < Packets.Count;i++ )
                {
                    data = Packets.GetValue(i);
                    if (data != null)
                    {
                        if (data.sGiftUID.Equals(sGiftUID))
                        {
                            index = i;
                        }
                        redpackets.Add(data);
                    }
                }
                mPanel.FreshPanel(redpackets, redpackets[index],sGiftUID);
            }
        }


        /// <summary>
        /// 点击了领取红包
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnGetGiftHanlder(BubbleEventBase bEvent)
        {
            // Only a UIEvent with at least one data value triggers a claim; the string at index 0
            // is taken as the packet UID.
            if (bEvent != null)
            {
                UIEvent be = bEvent as UIEvent;
                if (be != null && be.data != null && be.data.GetCount() > 0)
                {
                    string giftUID = be.data.GetString(0);
                    QueryGift(giftUID);
                }
            }
        }

        /// <summary>
        /// 领取红包的返回
        /// </summary>
        /// <param name="p"></param>
        /// <param name="varStore"></param>
        private void OnGetGift(int p, VarStore varStore)
        {
            // The claim reply layout from p is result code, string UID, current count, max count
            // and fetch flag. The state is derived with the same rule as in OnGetGiftList.
            int nResult = varStore.GetInt(p++);
            string sGiftUID = varStore.GetString(p++);
            int lCurCnt = varStore.GetInt(p++);
            int lMaxCnt = varStore.GetInt(p++);
            int nOpenFetch = varStore.GetInt(p++);
            RedPacketState state = RedPacketState.NoGet;
            if (lCurCnt >= lMaxCnt)
            {
                state = RedPacketState.None;
            }
            else if (nOpenFetch == 0)
            {
                state = RedPacketState.NoGet;
            }
            else
            {
                state = RedPacketState.HasGet;
            }

            // A zero result only explains itself through a system text. The checks run in order:
            // max below 1, then a full packet, then HasGet state. In any other state nothing is
            // shown and the table is left unchanged.
            if (nResult == 0)
            {
                if (lMaxCnt < 1)
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_RedPacket_06"), SystemType.Text);
                }
                //红包已经空了
                else if (lCurCnt >= lMaxCnt)
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_RedPacket_04"), SystemType.Text);
                }
                else if (state == RedPacketState.HasGet)
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_RedPacket_07"), SystemType.Text);
                }
            }
            else
            {
                // A non-zero result updates the stored entry and refreshes the panel with that
                // packet selected. It then opens a confirmation box wired to OnSureOpen and names
                // the sender in a system text. A UID not in the table is ignored entirely.
                if (Packets.ContainsKey(sGiftUID))
                {
                    Packets[sGiftUID].UpdateValue(lCurCnt, lMaxCnt, state);
                    FreshPanel(sGiftUID);
                    API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_RedPacket_8"),MessageBoxType.OK_CANCEL,OnSureOpen);
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_RedPacket_05", Packets[sGiftUID].mSender),SystemType.Text);
                }
            }
        }
        #endregion
        
        /// <summary>
        /// 开启礼包
        /// </summary>
        /// <param name="var"></param>
        private void OnSureOpen(VarStore var)
        {
            // Runs from the message box callback. It looks up the fixed "Packet001" entry in the
            // super item service and passes it, as the first object of a new store, to the common
            // draw panel. Nothing opens if that service is not available.
            if (DSerMgr.Ins.SuperItemSer != null)
            {
                DSuperItemInfo data = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId("Packet001");
                VarStore var2 = VarStore.CreateVarStore();
                var2.AddObject(data);
                API.UIService.Open<CommonDrawRollsPanelService>(var2);
            }
        }
        /// <summary>
        /// 领取红包
        /// </summary>
        /// <param name="sGiftUid"></param>
        private void QueryGift(string sGiftUid)
        {
            //发送请求
            VarStore msg = VarStore.CreateVarStore();
            // The leading int selects the guild request type, and the packet's string UID follows.
            msg.AddInt(65);
            msg.AddString(sGiftUid);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, msg);
        }

        /// <summary>
        /// 查询红包列表
        /// </summary>
        public void QueryGiftList(int begion, int end)
        {

            // Sent on the same guild channel as the claim request; begion and end are passed on
            // exactly as given.
            VarStore msg = VarStore.CreateVarStore();
            msg.AddInt(64); //消息类型
            msg.AddInt(begion); //开始位置
            msg.AddInt(end); //总共位置
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, msg);
        }
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                // Undoes Create: the callback is removed so no reply reaches this service after it
                // is destroyed, and the panel is destroyed rather than hidden.
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_GUILD, OnAllianceHandler);    
                Helper.GUI.DestroyPanel<RedPacketPanel>();
                return true;
            }
            return false;
        }


        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            // Closing goes through the UI service rather than calling Stop directly.
            API.UIService.Close<RedPacketPanelService>();
        }

        public override bool Reset()
        {
            return base.Reset();
        }

     }

}
