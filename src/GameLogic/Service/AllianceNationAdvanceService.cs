/*
 * Shows the AllianceNationAdvance panel for as long as the service runs and closes the service
 * when the panel raises its close event. Start creates the panel and adds the close listener, Stop
 * removes the listener and hides the panel, and Destroy destroys it.
 */
using Civilization.Core.Var;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    public class AllianceNationAdvanceService : BaseService
    {
        /// <summary>
        /// Set in Start and cleared in Stop, so it is only usable between those two calls.
        /// </summary>
        private Civilization.GameLogic.UI.AllianceNationAdvance mPanel;

        public AllianceNationAdvanceService() { }

        #region BaseService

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
            mPanel = Civilization.Core.Helpers.Helper.GUI.ShowPanel<Civilization.GameLogic.UI.AllianceNationAdvance>(varStore);
            mPanel.AddEventListener((int)Civilization.GameLogic.UI.AllianceNationAdvance.EventID.close, OnCloseHandler);
            return true;
        }

        public override bool Stop()
        {
            if (!base.Stop())
                return false;

            // The listener is removed before the panel is hidden and the reference dropped, so the
            // hidden panel no longer calls into this service.
            mPanel.RemoveEventListener((int)Civilization.GameLogic.UI.AllianceNationAdvance.EventID.close, OnCloseHandler);
            Civilization.Core.Helpers.Helper.GUI.HidePanel<Civilization.GameLogic.UI.AllianceNationAdvance>();
            mPanel = null;
            return true;
        }

        public override bool Destroy()
        {
            if (!base.Destroy())
                return false;
            Civilization.Core.Helpers.Helper.GUI.DestroyPanel<Civilization.GameLogic.UI.AllianceNationAdvance>();
            return true;
        }

        public override bool Reset()
        {
            if (!base.Reset())
                return false;
            return true;
        }

        #endregion

        /// <summary>
        /// Closes this service through the UI service when the panel signals close.
        /// </summary>
        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<AllianceNationAdvanceService>();
        }
    }
}
