/*
 * Shows the equipment compound panel while the service runs, and turns the panel's close button
 * into a close request to the UI service. Start shows the panel and hooks the button, Stop unhooks
 * it, hides the panel and drops the reference, and Destroy destroys the panel. Create and Reset
 * only forward to the base class.
 */
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.Launch.Helpers;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Event;
using Civilization.Core.Event;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Delegate;


namespace Civilization.GameLogic.Service
{
    public class EquipCompoundPanelService : BaseService
    {

        #region Data memeber

        /// <summary>
        /// Set only between a successful Start and Stop; null before and after.
        /// </summary>
        private EquipCompoundPanel mPanel;
        
        #endregion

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
            // The store, which may be null, is passed to the panel unread.
            if (base.Start(varStore))
            {
				mPanel = Helper.GUI.ShowPanel<EquipCompoundPanel>(varStore);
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
				// The listener is removed before hiding, so a close event cannot reach this
				// service after Stop.
				mPanel.RemoveEventListener(EventDefine.UI_Button_Close, OnCloseHandler);
				Helper.GUI.HidePanel<EquipCompoundPanel>();
				mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
			if (base.Destroy())
			{
				// Destroy releases the panel itself, which Stop only hides.
				Helper.GUI.DestroyPanel<EquipCompoundPanel>();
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

        #region helper methods

        /// <summary>
        /// The close button does not hide the panel itself; it asks the UI service to close this
        /// service.
        /// </summary>
        private void OnCloseHandler(BubbleEventBase bEvent)
        {
			API.UIService.Close<EquipCompoundPanelService>();
        }



        #endregion

    }
}
