/*
 * Shows the CityStatePanel with the store passed to Start, and closes itself through the UI
 * service when the panel raises CANCEL. Stop removes that one listener and hides the panel, while
 * Destroy destroys it.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Core.Net;
using Civilization.Core.Var;
using UnityEngine;

namespace Civilization.GameLogic.Service
{
    public class CityStatePanelService : BaseService
    {
        /// <summary>
        /// Non-null only between Start and Stop.
        /// </summary>
        private CityStatePanel mPanel;
     
        public CityStatePanelService()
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
                // The store goes to the panel as passed, including null.
                mPanel = Helper.GUI.ShowPanel<CityStatePanel>(varStore);
                mPanel.AddEventListener((int)CityStatePanel.CustomEventID.CANCEL, OnCloseHandler);

                return true;
            }

            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // Removes the single listener added in Start before the panel is hidden and the
                // reference cleared.
                mPanel.RemoveEventListener((int)CityStatePanel.CustomEventID.CANCEL, OnCloseHandler);
                Helper.GUI.HidePanel<CityStatePanel>();
                mPanel = null;
                return true;
            }

            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                // Stop only hides the panel, and this call destroys it.
                Helper.GUI.DestroyPanel<CityStatePanel>();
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

        void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<CityStatePanelService>();
        }

    }
}
