/*
 * Drives the portrait change panel and the request and reply for setting the player's photo. Start
 * opens the panel, listens for its close and confirm events, and registers a handler for the
 * server's set-photo custom message; Stop removes these in reverse order before hiding the panel.
 * A confirm event that carries a PortraitGeneral becomes a custom message holding a sub-message id
 * and the chosen headId. When the server's reply reports result 1, a system text is shown.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Lanuch.SystemText;

namespace Civilization.GameLogic.Service
{
    public class ChangePortraitPanelService : BaseService
    {
        /// <summary>
        /// Assigned in Start and dereferenced in Stop, so Stop relies on Start having run first.
        /// </summary>
        private ChangePortraitPanel mPanel = null;

        public ChangePortraitPanelService():base()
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
            if (!base.Start(varStore))
                return false;
            mPanel = Helper.GUI.ShowPanel<ChangePortraitPanel>(varStore);
            mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);

            mPanel.AddEventListener(ChangePortraitPanel.SureChangeSetPhoto, OnSureChangeSetPhotoHandler);
            // This handler is registered for the message id as a whole, so Stop has to unregister
            // it or replies would still be handled after the panel closes.
            API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_SET_PHOTO, OnRecivedSetPhotoHandler);
            return true;
        }

        public override bool Stop()
        {
            if (!base.Stop())
                return false;
            API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_SET_PHOTO, OnRecivedSetPhotoHandler);
            mPanel.RemoveEventListener(ChangePortraitPanel.SureChangeSetPhoto, OnSureChangeSetPhotoHandler);
            mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
            Helper.GUI.HidePanel<ChangePortraitPanel>();
            mPanel = null;
            return true;
        }

        public override bool Destroy()
        {
            if (!base.Destroy())
                return false;
            Helper.GUI.DestroyPanel<ChangePortraitPanel>();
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
            API.UIService.Close<ChangePortraitPanelService>();
        }

        /// <summary>
        /// 修改头像协议
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnSureChangeSetPhotoHandler(BubbleEventBase bEvent)
        {
            // An event that is not a BubbleEvent, has no data, or whose data is not a
            // PortraitGeneral is ignored, and no message is sent.
            BubbleEvent evt = bEvent as BubbleEvent;
            if (evt == null || evt.data == null)
                return;

            PortraitGeneral portraitGeneral = evt.data.GetObject() as PortraitGeneral;
            if (portraitGeneral == null)
                return;
            // The payload holds the sub-message id followed by the head id; for example, headId 12
            // gives the values 1 and 12.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)CS_SUB_MSG.CS_SUB_MSG_PLAYER_SET_PHOTO);
            varStore.AddInt(portraitGeneral.headId);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_SET_PHOTO, varStore);
        }

        /// <summary>
        /// 服务器返回
        /// </summary>
        /// <param name="args"></param>
        private void OnRecivedSetPhotoHandler(VarStore args)
        {
            // Values before index 2 are skipped. The sub-message id is read at index 2 and the
            // result at index 3, with index advancing after each read.
            int index = 2;
            int sub_msg = args.GetInt(index++);
            // Replies that carry a different sub-message under the same message id are ignored.
            if (sub_msg != (int)SC_SUB_MSG.SC_SUB_MSG_PLAYER_SET_PHOTO)
                return;
            int result = args.GetInt(index++);

            // Only result 1 produces feedback; any other result returns without showing anything.
            if (result == 1)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_ChangePortrait_11"), SystemType.Text, false);
            }
        }

        /// <summary>
        /// Outgoing and incoming sub-message ids are kept in separate enums, and both use 1 for set
        /// photo.
        /// </summary>
        private enum CS_SUB_MSG
        {
            CS_SUB_MSG_PLAYER_SET_PHOTO = 1
        }

        private enum SC_SUB_MSG
        {
            SC_SUB_MSG_PLAYER_SET_PHOTO = 1
        }
    }
}
