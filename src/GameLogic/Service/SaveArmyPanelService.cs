/*
 * Shows SaveArmyPanel with the caller's VarStore passed through unchanged, and closes the service
 * when the panel raises its close event. Stop removes the listener and hides the panel, and
 * Destroy destroys it.
 */
using UnityEngine;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Event;
using Civilization.Launch.Event;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.UI;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.Service
{
    public class SaveArmyPanelService : BaseService 
    {
        private SaveArmyPanel mPanel;
         public SaveArmyPanelService()
        {
           
        }
        public override bool Create()
        {
            if (!base.Create())
                return false;

            return true;
        }

        public override bool Start(VarStore varStore = null)
        {
            if(!base.Start(varStore))
                return false;
            // The Start VarStore reaches the panel as given, including null, so the caller decides
            // the panel's data layout.
            mPanel = Helper.GUI.ShowPanel<SaveArmyPanel>(varStore);
            mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
            return true;
        }

        public override bool Stop()
        {
            if (!base.Stop())
                return false;

            mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
            Helper.GUI.HidePanel<SaveArmyPanel>();
            // Cleared so no reference to the hidden panel remains; the next Start assigns a fresh
            // one.
            mPanel = null;
            return true;
        }

        public override bool Destroy()
        {
            if (!base.Destroy())
                return false;
            Helper.GUI.DestroyPanel<SaveArmyPanel>();
            return true;
        }

        public override bool Reset()
        {
            if (!base.Reset())
                return false;
            return true;
        }

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            // Closes through UIService so Stop removes the close listener and hides the panel.
            API.UIService.Close<SaveArmyPanelService>();
        }
    }
}
