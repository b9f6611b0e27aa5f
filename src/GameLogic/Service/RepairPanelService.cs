    /*
     * Shows the RepairPanel while this service runs. Start shows it with the given VarStore and
     * listens for its base close event, which asks the UI service to close this service. Stop
     * removes that listener, hides the panel and clears the reference. Destroy removes the panel.
     * Create and Reset only pass the base result through.
     */
    namespace Civilization.GameLogic.Service
{
    using Civilization.Core.Helpers;
    using Civilization.Core.Var;
    using Civilization.GameLogic.UI;
    using Civilization.Launch;
    using Civilization.Launch.Event;
    using UIEvent = Civilization.Core.Event.UIEvent;

    public class RepairPanelService : BaseService
    {
        #region private Value

        private RepairPanel mPanel = null;

        #endregion

        #region public Function

        public RepairPanelService()
        {
        }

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
                mPanel = Helper.GUI.ShowPanel<RepairPanel>(varStore);
                // Stop removes this listener through the mPanel stored here, so it expects a Start
                // that succeeded before it.
                mPanel.AddEventListener(EventDefine.UIEVENT_BASE_CLOSE, OnCloseHandler);
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                mPanel.RemoveEventListener(EventDefine.UIEVENT_BASE_CLOSE, OnCloseHandler);
                Helper.GUI.HidePanel<RepairPanel>();
                // The reference is cleared after hiding so a later Start assigns a fresh panel.
                mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                // Destroy removes the panel entirely, while Stop only hides it.
                Helper.GUI.DestroyPanel<RepairPanel>();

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
            // The close is routed through the UI service by this service's type rather than by
            // hiding the panel here.
            API.UIService.Close<RepairPanelService>();
        }

        #endregion
    }
}
