/*
 * Opens the world treasure panel when the service starts and hands it the start VarStore
 * unchanged. When the panel raises UIEVENT_CLOSE, the service closes itself through the UI
 * service. Stop unhooks that listener, hides the panel and clears the reference, and Destroy
 * destroys the panel. Each step runs only when its base call returns true.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Shows a world treasure tile (data x, data y and treasure resource id in varStore); the panel's close request closes it.
    /// </summary>
    public class WorldTreasurePanelService : BaseService
    {
        private WorldTreasurePanel mPanel;

        public WorldTreasurePanelService()
        {
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                mPanel = Helper.GUI.ShowPanel<WorldTreasurePanel>(varStore);
                // This panel signals closing with UIEVENT_CLOSE rather than ON_PANEL_CLOSE, and
                // Stop must remove the same id and handler.
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // mPanel is still null if Start failed, and then only the base stop takes effect.
                if (mPanel != null)
                {
                    mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                    Helper.GUI.HidePanel<WorldTreasurePanel>();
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
                Helper.GUI.DestroyPanel<WorldTreasurePanel>();
                return true;
            }
            return false;
        }

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            // Closing the service here leads to Stop only through the UI service; the panel is not
            // hidden directly.
            API.UIService.Close<WorldTreasurePanelService>();
        }
    }
}
