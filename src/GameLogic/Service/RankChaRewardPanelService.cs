    /*
     * Shows the RankChaRewardPanel while this service runs and lets the panel close the service.
     * Start shows the panel with the given VarStore and subscribes to its base close event, which
     * asks the UI service to close this service. Stop unsubscribes, hides the panel and drops the
     * reference. Destroy removes the panel itself. Create and Reset only pass the base result
     * through.
     */
    namespace Civilization.GameLogic.Service
{
    using Civilization.Core.Helpers;
    using Civilization.Core.Var;
    using Civilization.GameLogic.UI;
    using Civilization.Launch;
    using Civilization.Launch.Event;
    using UIEvent = Civilization.Core.Event.UIEvent;

    public class RankChaRewardPanelService : BaseService
    {
        #region private Value

        private RankChaRewardPanel mPanel = null;

        #endregion

        #region public Function

        public RankChaRewardPanelService()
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
                mPanel = Helper.GUI.ShowPanel<RankChaRewardPanel>(varStore);
                // This listener is removed in Stop, which uses the mPanel stored here, so Stop
                // expects a Start that succeeded before it.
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
                Helper.GUI.HidePanel<RankChaRewardPanel>();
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
                Helper.GUI.DestroyPanel<RankChaRewardPanel>();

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
            API.UIService.Close<RankChaRewardPanelService>();
        }

        #endregion
    }
}
