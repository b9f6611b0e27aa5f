using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Shows the list of the role's armies that went into a fight (opened from the main screen's
    /// alert arrow with the list of FightArmyItemData). Choosing an army has already moved the map
    /// to it, so its notice is cleared and the panel closes; the close button closes it too.
    /// </summary>
    public class FightNoticePanelService : BaseService
    {
        private FightNoticePanel mPanel;

        public FightNoticePanelService()
        {
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                mPanel = Helper.GUI.ShowPanel<FightNoticePanel>(varStore);
                mPanel.AddEventListener(FightNoticePanel.CLICK_SELECTEARMY, OnSelectArmyHandler);
                mPanel.AddEventListener(UIEventType.UI_HIDE, OnCloseHandler);
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                if (mPanel != null)
                {
                    mPanel.RemoveEventListener(FightNoticePanel.CLICK_SELECTEARMY, OnSelectArmyHandler);
                    mPanel.RemoveEventListener(UIEventType.UI_HIDE, OnCloseHandler);
                    Helper.GUI.HidePanel<FightNoticePanel>();
                    mPanel = null;
                }
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<FightNoticePanel>();
                return true;
            }
            return false;
        }

        /// <summary>The army chosen has been seen: its notice is cleared from the HUD.</summary>
        private void OnSelectArmyHandler(BubbleEventBase bEvent)
        {
            Civilization.Core.Event.UIEvent evt = bEvent as Civilization.Core.Event.UIEvent;
            FightArmyItemData item = evt != null && evt.data != null ? evt.data.GetObject(0) as FightArmyItemData : null;
            if (item != null && API.UIService.StateRunning<MainPanelService>())
            {
                API.UIService.Get<MainPanelService>().OnClearFightNoctice(item);
            }
            OnCloseHandler(bEvent);
        }

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<FightNoticePanelService>();
        }
    }
}
