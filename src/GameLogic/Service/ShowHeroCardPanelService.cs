/*
 * Shows the hero card panel at the highest layer with whatever VarStore the opener passes, and
 * closes its own service when the panel raises Close. Start adds the single listener that Stop
 * removes. Stop hides the panel and drops the reference, Destroy frees the panel, and Create and
 * Reset only defer to the base class.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    public class ShowHeroCardPanelService : BaseService
    {
        private ShowHeroCardPanel mPanel = null;
        
        public ShowHeroCardPanelService()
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
            if(base.Start(varStore))
            {
                // The caller's store goes to the panel unchanged; the service reads nothing from
                // it.
                mPanel = Helper.GUI.ShowPanelHighest<ShowHeroCardPanel>(varStore, true);
                mPanel.AddEventListener(EventDefine.Close, OnCloseHandler);

                return true;
            }

            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // mPanel must still be set here, so Stop relies on a successful Start having run.
                mPanel.RemoveEventListener(EventDefine.Close, OnCloseHandler);

                Helper.GUI.HidePanel<ShowHeroCardPanel>();
                mPanel = null;

                return true;
            }

            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<ShowHeroCardPanel>();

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
            API.UIService.Close<ShowHeroCardPanelService>();
        }
    }
}
