/*
 * Shows the full reward panel while the service runs. Start shows it with the given store and
 * routes its close button to a close request on the UI service. Stop unhooks that listener, hides
 * the panel and clears the reference, and Destroy destroys the panel. Create and Reset only
 * forward to the base class.
 */
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.Launch.Helpers;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.Core.Event;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Scene.World;

namespace Civilization.GameLogic.Service
{
    public class FullRewardPanelService : BaseService
    {
        /// <summary>
        /// Non-null only between a successful Start and Stop.
        /// </summary>
        private FullRewardPanel mPanel;

        #region Interface

        /// <summary>
        /// Create this instance.
        /// </summary>
        public override bool Create()
        {
            if (base.Create())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Start this instance.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // The store passes through to the panel unread and may be null.
                mPanel = Helper.GUI.ShowPanel<FullRewardPanel>(varStore);
                mPanel.AddEventListener(EventDefine.UI_Button_Close, OnCloseHandler);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stop this instance.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                // The listener is removed before hiding, so no close event reaches the service
                // after Stop.
                mPanel.RemoveEventListener(EventDefine.UI_Button_Close, OnCloseHandler);
                Helper.GUI.HidePanel<FullRewardPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                // Destroy releases the panel that Stop only hid.
                Helper.GUI.DestroyPanel<FullRewardPanel>();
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

        #endregion

        #region helper method

        /// <summary>
        /// Closing goes through the UI service rather than the panel.
        /// </summary>
        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<FullRewardPanelService>();
        }
        #endregion
    }
}
