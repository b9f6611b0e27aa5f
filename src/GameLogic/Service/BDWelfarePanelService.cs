/*
 * Shows the welfare panel as soon as the service is created and keeps it until the service is
 * destroyed. Start hooks the panel's close event, and that event asks the UI service to close this
 * service. Stop leaves the panel and its listener in place. Only Destroy unhooks the listener,
 * destroys the panel and clears the reference.
 */
using Civilization.Core.Interface;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    public class BDWelfarePanelService : BaseService
    {
        /// <summary>
        /// Set in Create, and cleared only in Destroy, so Start, Stop and Reset all work on the
        /// same panel instance.
        /// </summary>
        BDWelfarePanel mWelfarePanel = null;
        public BDWelfarePanelService()
            : base()
        {
        }

        public override bool Create()
        {
            if (base.Create())
            {
                // The panel is shown in Create rather than Start, so it already exists when Start
                // attaches the close listener.
                mWelfarePanel = Helper.GUI.ShowPanel<BDWelfarePanel>((VarStore)null);
                return true;
            }
            return base.Create();
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                if (mWelfarePanel != null)
                {
                    mWelfarePanel.AddEventListener(BDWelfarePanel.ClosePanelEvent, OnClosePanel);
                }
                return true;
            }

            return base.Start(varStore);
        }

        public override bool Stop()
        {
            if (base.Stop())
            {

                return true;
            }

            return base.Stop();
        }

        /// <summary>
        /// Reset runs this type's Stop and then Start. Because neither of them recreates the panel,
        /// the existing panel is kept and its close listener is attached again.
        /// </summary>
        public override bool Reset()
        {
            if (base.Reset())
            {
                this.Stop();
                this.Start(null);
                return true;
            }
            return base.Reset();
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                if (mWelfarePanel != null)
                {
                    // The listener is removed before the panel is destroyed, and the field is
                    // nulled after that. A second Destroy then skips this block.
                    mWelfarePanel.RemoveEventListener(BDWelfarePanel.ClosePanelEvent, OnClosePanel);
                    Helper.GUI.DestroyPanel<BDWelfarePanel>();
                    mWelfarePanel = null;
                }
                return true;
            }
            return base.Destroy();
        }

        /// <summary>
        /// Closing goes through the UI service, so the panel is torn down by that service's own
        /// lifecycle calls and not directly here.
        /// </summary>
        void OnClosePanel(BubbleEventBase bEvent)
        {
            API.UIService.Close<BDWelfarePanelService>();
        }

        void OnPanelShow(BubbleEventBase bEvent)
        {
        }
    }
}
