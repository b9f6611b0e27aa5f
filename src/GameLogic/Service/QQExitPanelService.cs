/*
 * Shows the QQ exit panel and closes this service when the panel raises its close event. Start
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
    /// QQ退出面板业务
    /// </summary>
    public class QQExitPanelService : BaseService
    {
        private QQExitPanel mPanel;
        public QQExitPanelService()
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
                // Uses ShowPanelExitDeepth with true, not the plain ShowPanel used by most of the
                // other panel services.
                this.mPanel = Helper.GUI.ShowPanelExitDeepth<QQExitPanel>(varStore, true);
                this.mPanel.AddEventListener(EventDefine.QQExitPanelEventClose, OnCloseHandler);
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                this.mPanel.RemoveEventListener(EventDefine.QQExitPanelEventClose, OnCloseHandler);
                Helper.GUI.HidePanel<QQExitPanel>();
                this.mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<QQExitPanel>();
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
            API.UIService.Close<QQExitPanelService>();
        }
    }
}
