/*
 * Manages CollectionsDonatePanel as a service. Start shows the panel with the incoming store and
 * listens for its close event, which closes this service through the UI service. Stop removes that
 * listener, hides the panel and clears the reference, and Destroy destroys the panel.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    public class CollectionsDonatePanelService : BaseService
    {
        CollectionsDonatePanel mPanel;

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
                mPanel = Helper.GUI.ShowPanel<CollectionsDonatePanel>(varStore);
                mPanel.AddEventListener((int)InnerUIEvent.CLOSE, OnCloseHandler);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Needs the panel set in Start; it clears the reference only after the listener is removed
        /// and the panel is hidden.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                mPanel.RemoveEventListener((int)InnerUIEvent.CLOSE, OnCloseHandler);

                Helper.GUI.HidePanel<CollectionsDonatePanel>();
                mPanel = default;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<CollectionsDonatePanel>();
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
            API.UIService.Close<CollectionsDonatePanelService>();
        }
    }
}
