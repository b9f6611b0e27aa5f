/*
 * Shows HelpPanel when started and closes itself through UIService when the panel raises its close
 * event. Unlike the era help services, Start gives the panel no data, and Stop destroys the panel
 * instead of hiding it, so every Start builds a new one. The listener is attached only when a
 * panel was returned, and Stop checks mHelpPanel before touching it. Reset rebuilds the panel by
 * running Stop and then Start.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    public class HelpPanelService : BaseService
    {
        /// <summary>
        /// Close event id this panel raises; it differs from the 99001 close id the other services
        /// use.
        /// </summary>
        private const int E_HELP_CLOSE = 10001;

        private HelpPanel mHelpPanel;

        public HelpPanelService() { }

        public override bool Create()
        {
            if (base.Create())
            {
                return true;
            }

            return base.Create();
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // Null is passed, so the VarStore given to Start reaches only the base class and
                // never the panel.
                mHelpPanel = Helper.GUI.ShowPanel<HelpPanel>(null);
                if (null != mHelpPanel)
                {
                    // Only registered when a panel came back, which is why Stop checks the same
                    // field before removing it.
                    mHelpPanel.AddEventListener(E_HELP_CLOSE, OnCloseBtnClick);
                }
                return true;
            }

            return base.Start(varStore);
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // Skips teardown when Start got no panel or Stop already cleared the field.
                if (null != mHelpPanel)
                {
                    mHelpPanel.RemoveEventListener(E_HELP_CLOSE, OnCloseBtnClick);
                    // Destroying rather than hiding means the next Start creates a new panel
                    // instance.
                    Helper.GUI.DestroyPanel<HelpPanel>();
                    mHelpPanel = null;
                }

                return true;
            }

            return base.Stop();
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                // Stop then Start tears the panel down and shows a new one; Start is called with
                // no VarStore, which is harmless because Start never gives its VarStore to the
                // panel.
                Stop();
                Start();
                return true;
            }

            return base.Reset();
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                return true;
            }

            return base.Destroy();
        }

        /// <summary>
        /// 关闭按钮
        /// </summary>
        private void OnCloseBtnClick(BubbleEventBase bEvent)
        {
            // Closes by service type, so the close goes through UIService rather than calling Stop
            // directly.
            API.UIService.Close<HelpPanelService>();
        }
    }
}
