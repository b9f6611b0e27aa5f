/*
 * Shows the reward preview panel and closes it automatically when a module whose name contains the
 * full reward panel's type name reports a stop. Start shows the panel, routes its close button to
 * a close request on the UI service, and subscribes to a module-state event. Stop unhooks the
 * button and hides the panel. The state-event listener is removed only in Destroy, so it stays
 * registered while the service is stopped.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.Launch.Helpers;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Delegate;
using Civilization.Core.Event;

namespace Civilization.GameLogic.Service
{
    public class GuaRewardPreviewPanelService : BaseService
    {
        #region Data memeber

        /// <summary>
        /// Non-null only between a successful Start and Stop.
        /// </summary>
        private GuaRewardPreviewPanel mPanel;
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
            if (base.Start(varStore))
            {
                mPanel = Helper.GUI.ShowPanel<GuaRewardPreviewPanel>(varStore);
				mPanel.AddEventListener(EventDefine.UI_Button_Close, OnCloseHandler);

                // Registered in Start but removed in Destroy, not Stop.
                API.Event.Add(EventDefine.Reserved_Message_Define_13, OnOtherSvrStateChange);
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
                mPanel.RemoveEventListener(EventDefine.UI_Button_Close, OnCloseHandler);
                Helper.GUI.HidePanel<GuaRewardPreviewPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }

		public override bool Destroy()
		{
			if (base.Destroy())
			{
                // The state listener is removed here before the panel is destroyed.
                API.Event.Remove(EventDefine.Reserved_Message_Define_13, OnOtherSvrStateChange);
				Helper.GUI.DestroyPanel<GuaRewardPreviewPanel>();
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

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
			API.UIService.Close<GuaRewardPreviewPanelService>();
        }

        /// <summary>
        /// Ignores missing or empty data. It rewinds the store's Position to 0, then reads the
        /// module name at index 0 and the state at index 1. The match uses Contains on the type
        /// name, so "FullRewardPanelService" matches just as "FullRewardPanel" does. Only the STOP
        /// state closes this service; every other state is ignored.
        /// </summary>
        private void OnOtherSvrStateChange(ObjectEvent oEvent)
        {
            if (oEvent == null || oEvent.data == null || oEvent.data.GetCount() == 0) return;
            oEvent.data.Position = 0;
            string moduleName = oEvent.data.GetString(0);
            int state = oEvent.data.GetInt(1);
            if (moduleName != null && moduleName.Contains(typeof(FullRewardPanel).Name))
            {
                switch (state)
                {
                    case BaseService.PANEL_STATUS.STOP:
						API.UIService.Close<GuaRewardPreviewPanelService>();
                        break;

                    default: break;
                }
            }
        }
        #endregion
    }
}
