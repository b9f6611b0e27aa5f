/*
 * Manages CollectionsPanel as a service. Start shows the panel and listens for its close event,
 * which closes this service through the UI service. Stop removes the listener and hides the panel.
 * Destroy destroys the panel and then refreshes role buff data.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    public class CollectionsPanelService : BaseService
    {
        CollectionsPanel mPanel;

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
                mPanel = Helper.GUI.ShowPanel<CollectionsPanel>(varStore);
                mPanel.AddEventListener((int)InnerUIEvent.CLOSE, OnCloseHandler);
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                mPanel.RemoveEventListener((int)InnerUIEvent.CLOSE, OnCloseHandler);

                Helper.GUI.HidePanel<CollectionsPanel>();
                mPanel = default;
                return true;
            }
            return false;
        }

        /// <summary>
        /// After destroying the panel, asks LordDataService to requery the role's buffs, but only
        /// if that data service is running.
        /// </summary>
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<CollectionsPanel>();
                if (API.DataService.StateRunning<LordDataService>())
                {
                    API.DataService.Get<LordDataService>().RequeryRoleBuff();
                }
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
            API.UIService.Close<CollectionsPanelService>();
        }
    }
}
