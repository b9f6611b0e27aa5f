/*
 * Shows the QQ message panel and closes this service when the panel raises its close event. Start
 * hooks that event after showing the panel, and Stop removes it before hiding the panel and
 * dropping the reference. Destroy releases the panel, and each lifecycle override acts only when
 * its base call returns true.
 */
using Civilization.GameLogic.UI;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// QQ消息面页面业务
    /// </summary>
    public class QQMessagePanelService : BaseService
    {
        private QQMessagePanel mPanel;
        public QQMessagePanelService()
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
                // Shown through ShowPanelExitDeepth with true, the same way as the QQ exit panel.
                this.mPanel = Helper.GUI.ShowPanelExitDeepth<QQMessagePanel>(varStore, true);
                this.mPanel.AddEventListener(EventDefine.QQMessagePanelEventClose, OnCloseHandler);
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                this.mPanel.RemoveEventListener(EventDefine.QQMessagePanelEventClose, OnCloseHandler);
                Helper.GUI.HidePanel<QQMessagePanel>();
                this.mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<QQMessagePanel>();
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
            // The close event is routed to the UI service rather than hiding the panel here.
            API.UIService.Close<QQMessagePanelService>();
        }
    }
}
