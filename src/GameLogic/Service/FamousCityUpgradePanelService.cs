using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Shows the upgrade panel of a famous city or wonder on the world map (opened from the tile
    /// menu with the tile's WorldBuildInfo and the resources it holds) and asks the server to start
    /// or cancel the upgrade of that tile.
    /// </summary>
    public class FamousCityUpgradePanelService : BaseService
    {
        private FamousCityUpgradePanel mPanel;
        private WorldBuildInfo mBuildInfo;

        public FamousCityUpgradePanelService()
        {
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                mBuildInfo = null;
                if (varStore != null && varStore.GetCount() > 0)
                {
                    mBuildInfo = varStore.GetObject(0) as WorldBuildInfo;
                }
                mPanel = Helper.GUI.ShowPanel<FamousCityUpgradePanel>(varStore);
                mPanel.AddEventListener(FamousCityUpgradePanel.CLICK_UPGRADE, OnUpgradeHandler);
                mPanel.AddEventListener(FamousCityUpgradePanel.CLICK_CANCELUPGRADE, OnCancelHandler);
                mPanel.AddEventListener((int)EventDefine.ClosePanel, OnCloseHandler);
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
                    mPanel.RemoveEventListener(FamousCityUpgradePanel.CLICK_UPGRADE, OnUpgradeHandler);
                    mPanel.RemoveEventListener(FamousCityUpgradePanel.CLICK_CANCELUPGRADE, OnCancelHandler);
                    mPanel.RemoveEventListener((int)EventDefine.ClosePanel, OnCloseHandler);
                    Helper.GUI.HidePanel<FamousCityUpgradePanel>();
                    mPanel = null;
                }
                mBuildInfo = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<FamousCityUpgradePanel>();
                return true;
            }
            return false;
        }

        private void OnUpgradeHandler(BubbleEventBase bEvent)
        {
            SendTileRequest(ClientMsgDefine.CLIENT_CUSTOMMSG_ASK_CCG_UPLEVEL);
        }

        private void OnCancelHandler(BubbleEventBase bEvent)
        {
            SendTileRequest(ClientMsgDefine.CLIENT_CUSTOMMSG_CANCEL_UPLEVEL);
        }

        /// <summary>
        /// The world tile is named by its server coordinates; the panel closes once asked, and the
        /// tile shows the new state when the map refreshes it.
        /// </summary>
        private void SendTileRequest(int msgId)
        {
            if (mBuildInfo == null)
            {
                return;
            }
            VarStore data = VarStore.CreateVarStore();
            data.AddInt(mBuildInfo.ServerX);
            data.AddInt(mBuildInfo.ServerY);
            Helper.Net.SendCustom(msgId, data);
            API.UIService.Close<FamousCityUpgradePanelService>();
        }

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<FamousCityUpgradePanelService>();
        }
    }
}
