/*
 * Shows the got-mail panel in one of two ways: from Start with the store it receives, or from
 * ShowGotMailPanel with a count. Closing destroys the panel directly rather than closing the
 * service.
 */
using Civilization.GameLogic.UI;
using Civilization.Core.Helpers;
using Civilization.Core.Var;

namespace Civilization.GameLogic.Service
{
    public class GotMailPanelService : BaseService
    {
        GotMailPanel mPanel;

        public GotMailPanelService()
            : base()
        { }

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
                // An empty or missing store shows nothing and returns false, even though
                // base.Start has already run.
                if (varStore != null && varStore.GetCount() > 0)
                {
                    mPanel = Helper.GUI.ShowPanelHigher<GotMailPanel>(varStore,true);
                    mPanel.AddEventListener(GameConst.BUTTON_CLOSE, OnCloseHandler);
                    return true;
                }
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                mPanel.RemoveEventListener(GameConst.BUTTON_CLOSE, OnCloseHandler);
                Helper.GUI.HidePanel<GotMailPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<GotMailPanel>();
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

        /// <summary>
        /// Destroys the panel without closing the service, so the service stays started until it is
        /// closed elsewhere.
        /// </summary>
        void OnCloseHandler(Launch.Event.BubbleEventBase bEvent)
        {
            Helper.GUI.DestroyPanel<GotMailPanel>();
        }

        /// <summary>
        /// Shows the panel through ShowPanel with a single count argument, independently of Start.
        /// It replaces mPanel and adds the close listener again.
        /// </summary>
        public void ShowGotMailPanel(int count)
        {
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(count);
            mPanel = Helper.GUI.ShowPanel<GotMailPanel>(var);
            mPanel.AddEventListener(GameConst.BUTTON_CLOSE, OnCloseHandler);
        }
    }
}
