/*
 * Manages CityDeclarePanel as a service. Start shows the panel with the incoming store and listens
 * for its close and shown events; the close event closes this service through the UI service. Stop
 * removes both listeners, hides the panel and drops the reference, and Destroy destroys the panel.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    public class CityDeclarePanelSvr : BaseService
    {
        CityDeclarePanel mPanel;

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
                mPanel = Helper.GUI.ShowPanel<CityDeclarePanel>(varStore);
                mPanel.AddEventListener((int)InnerUIEvent.CLOSE, OnCloseHandler);
                mPanel.AddEventListener(CityDeclarePanel.ShowedEventID, OnAfterShow);
                return true;
            }
            return false;
        }

        void OnAfterShow(BubbleEventBase bEvent)
        {
        }

        /// <summary>
        /// Needs the panel set in Start. Listeners are removed with the same event ids and handlers
        /// they were added with, before the panel is hidden.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                mPanel.RemoveEventListener((int)InnerUIEvent.CLOSE, OnCloseHandler);
                mPanel.RemoveEventListener(CityDeclarePanel.ShowedEventID, OnAfterShow);

                Helper.GUI.HidePanel<CityDeclarePanel>();
                mPanel = default;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<CityDeclarePanel>();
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
            API.UIService.Close<CityDeclarePanelSvr>();
        }
    }
}
