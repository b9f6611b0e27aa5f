/*
 * Mirrors the era-0 help service for HelpEra1Panel, running each lifecycle step only after the
 * base step returns true and returning false otherwise. Start shows the panel with the VarStore it
 * was given and hooks the close event. Stop unhooks it, hides the panel and clears mPanel, and
 * Destroy releases the panel. The close handler closes this service through UIService.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Utils;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    public class HelpEra1PanelService : BaseService
    {
        /// <summary>
        /// Close event id raised by the panel, the same value the era-0 service listens for.
        /// </summary>
        private const int E_CLOSE = 99001;

        private HelpEra1Panel mPanel;

        public HelpEra1PanelService()
        {
        }

        public override bool Create()
        {
            if (false == base.Create())
            {
                return false;
            }

            return true;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (false == base.Start(varStore))
            {
                return false;
            }

            // The panel is built from the VarStore passed to Start, which may be null.
            mPanel = Helper.GUI.ShowPanel<HelpEra1Panel>(varStore);
            mPanel.AddEventListener(E_CLOSE, OnCloseHandler);
            
            return true;
        }

        public override bool Stop()
        {
            if (false == base.Stop())
            {
                return false;
            }

            // This uses the same event id and handler pair that Start registered, so the listener
            // is detached; Stop therefore expects a prior Start.
            mPanel.RemoveEventListener(E_CLOSE, OnCloseHandler);
            Helper.GUI.HidePanel<HelpEra1Panel>();
            // Dropping the reference lets a later Start store a new panel.
            mPanel = null;

            return true;
        }

        public override bool Destroy()
        {
            if (false == base.Destroy())
            {
                return false;
            }

            // Destroy is the only place the panel is destroyed; Stop just hides it.
            Helper.GUI.DestroyPanel<HelpEra1Panel>();
            return true;
        }

        public override bool Reset()
        {
            if (false == base.Reset())
            {
                return false;
            }

            return true;
        }

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<HelpEra1PanelService>();
        }
    }
}
