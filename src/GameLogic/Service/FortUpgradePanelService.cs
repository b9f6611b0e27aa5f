/*
 * Drives the fort upgrade panel for one map position. Start takes x and y, sends two requests, and
 * shows the panel only after both replies arrive. Replies come back through custom server
 * callbacks that Create registers and Destroy removes, so they stay active while the service is
 * stopped. Each reply fills shared fields and sets GetRes or GetFortLevel, and OpenPanel checks
 * both flags, so whichever reply lands second opens the panel. Upgrade and cancel clicks send a
 * request for the same position and close the service at once, without waiting for an answer.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.GameLogic.Service
{
    public class FortUpgradePanelService : BaseService
    {
        /// <summary>
        /// Resource entries from the union reply, keyed by the int resource type. It is cleared on
        /// Start, on Stop and on each new reply.
        /// </summary>
        Dictionary<int, ResourceInfo> ResDic = new Dictionary<int, ResourceInfo>();
        /// <summary>
        /// Map position of the fort. Only Start sets it, and only when given at least two values.
        /// Stop never resets it, so Reset reuses the last position.
        /// </summary>
        int nDataX;
        int nDataY;
        int Type;
        int Level;
        long Time;
        /// <summary>
        /// One readiness flag per reply. OpenPanel shows the panel only when both are true.
        /// </summary>
        bool GetRes;
        bool GetFortLevel;
        FortUpgradePanel mPanel;

        public FortUpgradePanelService()
            : base()
        {

        }

        public override bool Create()
        {
            if (base.Create())
            {
                // These are registered here rather than in Start, so they persist across Stop and
                // Start and are registered once per service life.
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_FORT, OnFortHandler);
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_UNION, OnUnionHandler);
                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // With fewer than two values, as in Reset's call with no store, the position from
                // the previous Start stays in use.
                if (varStore != null && varStore.GetCount() > 1)
                {
                    nDataX= varStore.GetInt(0);
                    nDataY= varStore.GetInt(1);
                } 
                // All reply state is cleared before sending, so the panel waits for answers to
                // these new requests.
                GetRes = false;
                GetFortLevel = false;
                Type = 0;
                Level = 0;
                Time = 0;
                ResDic.Clear();
                //请求资源
                QueryResList();
                QueryFortLevelInfo();
                // Both flags were just cleared, so this call shows nothing. The panel appears from
                // the handler of whichever reply arrives second.
                OpenPanel();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Union-channel request carrying sub-code 5 and the position. Its reply is read by
        /// OnUnionHandler and OnQueryRes.
        /// </summary>
        void QueryResList()
        {
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(5);
            var.AddInt(nDataX);
            var.AddInt(nDataY);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_UNION, var);
        }

        /// <summary>
        /// Fort-channel request with sub-code 6. Code 5 on this channel is what UpgradeFort sends,
        /// while 5 on the union channel is QueryResList, so the channel decides what a code means.
        /// </summary>
        void QueryFortLevelInfo()
        {
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(6);
            var.AddInt(nDataX);
            var.AddInt(nDataY);
            Helper.Net.SendCustom((int)NetMessage.C2S_MSG_FORT, var);
        }

        /// <summary>
        /// Closes the service straight after sending. No reply to the upgrade is awaited here.
        /// </summary>
        void UpgradeFort()
        {
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(5);
            var.AddInt(nDataX);
            var.AddInt(nDataY);
            Helper.Net.SendCustom((int)NetMessage.C2S_MSG_FORT, var);
            API.UIService.Close<FortUpgradePanelService>();
        }

        void CancleUpgradeFort()
        {
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(7);
            var.AddInt(nDataX);
            var.AddInt(nDataY);
            Helper.Net.SendCustom((int)NetMessage.C2S_MSG_FORT, var);
            API.UIService.Close<FortUpgradePanelService>();
        }

        void OnUnionHandler(VarStore args)
        {
            // Reading starts at slot 2, so slots 0 and 1 of each reply are skipped. Slot 2 holds
            // the sub-message type, and the payload follows it.
            int index = 2;
            var msgtype= (AllianceFortMainPanelService.SC_SUB_MSG_UNION)args.GetInt(index++);
            // Other union sub-messages are ignored by this service.
            switch (msgtype)
            {
                case AllianceFortMainPanelService.SC_SUB_MSG_UNION.SC_SUB_MSG_QUERY_RES:
                    OnQueryRes(index, args);
                    break;
            }
        }

        /// <summary>
        /// The payload starts at slot p: a count, then for each entry an int type, an Int64 current
        /// amount and an Int64 maximum. For example, a count of 2 consumes 1 + 2×3 = 7 slots. When
        /// a type repeats, the first entry is kept and later ones are skipped.
        /// </summary>
        void OnQueryRes(int p, VarStore args)
        {
            ResDic.Clear();
            int len = args.GetInt(p++);
            for (int i = 0; i < len; ++i)
            {
                ResourceInfo info = new ResourceInfo();
                int type = args.GetInt(p++);
                info.sType = (ResType)type;
                info.lNum = args.GetInt64(p++);
                info.lMaxNum = args.GetInt64(p++);
                if (!ResDic.ContainsKey(type))
                {
                    this.ResDic.Add(type, info);
                }
            }
            GetRes = true;
            OpenPanel();
        }

        void OnFortHandler(VarStore args)
        {
            int index = 2;
            var msgtype = (AllianceFortMainPanelService.SC_SUB_MSG)args.GetInt(index++);
            switch (msgtype)
            {
                case AllianceFortMainPanelService.SC_SUB_MSG.SC_SUB_MSG_FORT_LEVEL_INFO:
                    OnReceiveLevelInfo(index, args);
                    break;
            }
        }

        /// <summary>
        /// The payload order is Int64 time, then level, then type. Reading in any other order would
        /// misplace every value.
        /// </summary>
        void OnReceiveLevelInfo(int p, VarStore args)
        {
            Time = args.GetInt64(p++);
            Level = args.GetInt(p++);
            Type = args.GetInt(p++);
            GetFortLevel = true;
            OpenPanel();
        }

        /// <summary>
        /// The panel receives x, y, type, level, the Int64 time and the dictionary as one object,
        /// in that order. Once both flags are set, any further reply runs this block again and
        /// reshows the panel with the current fields.
        /// </summary>
        void OpenPanel()
        {
            if (GetRes && GetFortLevel)
            {
                VarStore local = VarStore.CreateVarStore();
                local.AddInt(nDataX);
                local.AddInt(nDataY);
                local.AddInt(Type);
                local.AddInt(Level);
                local.AddInt64(Time);
                local.AddObject(ResDic);
                mPanel = Helper.GUI.ShowPanel<FortUpgradePanel>(local);
                mPanel.AddEventListener(GameConst.BUTTON_CLOSE, OnCloseHandler);
                mPanel.AddEventListener(FortUpgradePanel.CLICK_UPGRADE, OnUpgrade);
                mPanel.AddEventListener(FortUpgradePanel.CLICK_CANCELUPGRADE, CancleUpgrade);
            }
        }

        void OnUpgrade(Launch.Event.BubbleEventBase bEvent)
        {
            UpgradeFort();
        }

        void CancleUpgrade(Launch.Event.BubbleEventBase bEvent)
        {
            CancleUpgradeFort();
        }

        /// <summary>
        /// Clears the reply state so that a single late reply can't show the panel while stopped.
        /// Listeners are removed only if a panel exists, since OpenPanel may never have shown one.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                GetRes = false;
                GetFortLevel = false;
                Type = 0;
                Level = 0;
                Time = 0;
                this.ResDic.Clear();
                if (mPanel != null)
                {
                    this.mPanel.RemoveEventListener(GameConst.BUTTON_CLOSE, OnCloseHandler);
                    mPanel.RemoveEventListener(FortUpgradePanel.CLICK_UPGRADE, OnUpgrade);
                    mPanel.RemoveEventListener(FortUpgradePanel.CLICK_CANCELUPGRADE, CancleUpgrade);
                }
                Helper.GUI.HidePanel<FortUpgradePanel>();
                mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_FORT, OnFortHandler);
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_UNION, OnUnionHandler);
                Helper.GUI.DestroyPanel<FortUpgradePanel>();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs Stop, then Start with no store. The position is kept, both requests are sent again,
        /// and the panel reappears once both answers return.
        /// </summary>
        public override bool Reset()
        {
            if (base.Reset())
            {
                this.Stop();
                this.Start();
                return true;
            }
            return false;
        }

        void OnCloseHandler(Launch.Event.BubbleEventBase bEvent)
        {
            API.UIService.Close<FortUpgradePanelService>();
        }
    }
}
