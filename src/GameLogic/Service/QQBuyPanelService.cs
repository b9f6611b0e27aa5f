/*
 * Shows the QQ purchase panel and has it open a link once it is displayed. Start shows the panel,
 * hooks its close and show events and takes the link as the next string of the start store. The
 * show handler then passes that link to the panel. Stop unhooks both events and hides the panel,
 * and OpenUrl does nothing while no panel is bound.
 */
using System.Text;
using Civilization.GameLogic.UI;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// QQ购买面板业务
    /// </summary>
    public class QQBuyPanelService : BaseService
    {
        private QQBuyPanel mPanel;
        /// <summary>
        /// 购买物品
        /// </summary>
        private string mUrl;
        public QQBuyPanelService()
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
                this.mPanel = Helper.GUI.ShowPanel<QQBuyPanel>(varStore);
                this.mPanel.AddEventListener(EventDefine.QQBuyPanelEventClose, OnCloseHandler);
                this.mPanel.AddEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnShowHandler);
                // Stop never clears mUrl, so a Start without a store keeps the link from the
                // previous run.
                if (varStore != null)
                {
                    this.mUrl = varStore.GetString();
                }
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                this.mPanel.RemoveEventListener(EventDefine.QQBuyPanelEventClose, OnCloseHandler);
                this.mPanel.RemoveEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnShowHandler);
                Helper.GUI.HidePanel<QQBuyPanel>();
                this.mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<QQBuyPanel>();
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
            API.UIService.Close<QQBuyPanelService>();
        }

        private void OnShowHandler(BubbleEventBase bEvent)
        {
            // Each show event passes the stored link to the panel again.
            OpenUrl(this.mUrl);
        }

        /// <summary>
        /// 打开连接
        /// </summary>
        /// <param name="url"></param>
        public void OpenUrl(string url)
        {
            if (this.mPanel != null)
            {
                this.mPanel.OpenUrl(url);
            }
        }
    }
}
