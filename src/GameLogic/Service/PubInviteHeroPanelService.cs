/*
 * Shows the pub panel for inviting heroes and listens for pub messages from the server while it
 * runs. Start registers the network callback before showing the panel and hooking its close and
 * show events. Stop unregisters and unhooks them before hiding the panel. QuerySPHeroList sends
 * the request for invitable heroes, and the message handler acts only on type-8 messages while a
 * panel is bound.
 */
using System.Collections.Generic;
using System.Text;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.UI;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    public class PubInviteHeroPanelService : BaseService
    {
        private PubInviteHeroPanel mPanel;
        public PubInviteHeroPanelService()
            : base()
        { }

        public override bool Create()
        {
            if (base.Create())
            {
                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // Registered before the panel is assigned, so a message in between finds mPanel
                // null and is dropped by the handler.
                API.Recived.RegistCustomCallback((ushort)NetCustomCMD.SPO_PUB_MSG, OnPubMsgHandler);
                this.mPanel = Helper.GUI.ShowPanel<PubInviteHeroPanel>(varStore);

                this.mPanel.AddEventListener(EventDefine.PubInviteHeroPanelEventClose, OnCloseHandler);
                this.mPanel.AddEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnAfterShowHandler);
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                API.Recived.UnRegistCustomCallback((ushort)NetCustomCMD.SPO_PUB_MSG, OnPubMsgHandler);
                this.mPanel.RemoveEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnAfterShowHandler);
                this.mPanel.RemoveEventListener(EventDefine.PubInviteHeroPanelEventClose, OnCloseHandler);
                Helper.GUI.HidePanel<PubInviteHeroPanel>();
                this.mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<PubInviteHeroPanel>();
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

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<PubInviteHeroPanelService>();
        }

        private void OnAfterShowHandler(BubbleEventBase bEvent)
        {
        }

        public void QuerySPHeroList()
        {
            VarStore args = VarStore.CreateVarStore();
            // The single int 5 selects the query kind. The message handler below reacts only to
            // messages whose type is 8.
            args.AddInt(5);   //可邀请英雄
            Helper.Net.SendCustom((ushort)NetCustomCMD.SPO_C_QUERY_SP_PUB_INFO, args);
        }

        private void OnPubMsgHandler(VarStore args)
        {
            // Messages arriving after Stop has cleared mPanel, or before Start assigns it, are
            // dropped.
            if (this.mPanel == null)
            {
                return;
            }
            // The message type is read at index 2, past the first two entries.
            int pos = 2;
            int msgType = args.GetInt(pos++);
            if (msgType != 8)   //邀请英雄列表
            {
                return;
            }
            List<string> arr = new List<string>();           
            for (; pos < args.GetCount(); pos++)
            {
                arr.Add(args.GetString(pos++));
            }
        }
    }
}
