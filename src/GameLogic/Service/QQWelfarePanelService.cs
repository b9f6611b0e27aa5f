/*
 * Manages a panel that is shown as soon as the service is created rather than when it starts.
 * Create shows the panel with no parameters and keeps it in mWelfarePanel, Start attaches the OK
 * handler that closes the service, and Destroy detaches that handler, destroys the panel and
 * clears the field. Stop leaves the panel and its listener in place, and Reset runs Stop and then
 * Start(null) after the base reset succeeds.
 */
using UnityEngine;
using Civilization.Core.Helpers;
using Civilization.GameLogic.UI;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// QQ礼包面板逻辑
    /// </summary>
    public class QQWelfarePanelService : BaseService
    {
        private QQWelfarePanel mWelfarePanel;

        /// <summary>
        /// 构造函数
        /// </summary>
        public QQWelfarePanelService()
        {

        }

        /// <summary>
        /// 创建
        /// </summary>
        public override bool Create()
        {
            if(base.Create())
            {
                mWelfarePanel = Helper.GUI.ShowPanel<QQWelfarePanel>(null);
                return true;
            }
            return base.Create();
        }

        public override bool Start(VarStore varStore = null)
        {
            if(base.Start(varStore))
            {
                // mWelfarePanel is set only if Create succeeded, so Start checks it before
                // attaching the listener.
                if (null != mWelfarePanel)
                {
                    mWelfarePanel.AddEventListener((int)UIEventID.OK, OnClosePanel);
                }

                return true;
            }
            return base.Start(varStore);
        }

        public override bool Stop()
        {
            if(base.Stop())
            {


                return true;
            }
            return base.Stop();
        }

        public override bool Reset()
        {
            if(base.Reset())
            {
                // Start is given null here, so parameters from an earlier Start are not reused.
                Stop();
                Start(null);
                return true;
            }
            return base.Reset();
        }

        /// <summary>
        /// 销毁
        /// </summary>
        /// <returns></returns>
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                if (null != mWelfarePanel)
                {
                    mWelfarePanel.RemoveEventListener((int)UIEventID.OK, OnClosePanel);
                    // 销毁
                    Helper.GUI.DestroyPanel<QQWelfarePanel>();

                    mWelfarePanel = null;
                }
                return true;
            }
            return base.Destroy();
        }

        /// <summary>
        /// 关闭面板
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnClosePanel(BubbleEventBase bEvent)
        {
            // Pressing OK goes through UIService to close this service rather than hiding the
            // panel directly.
            API.UIService.Close<QQWelfarePanelService>();
        }

        private void OnPanelShow(BubbleEventBase bEvent)
        {
        }
    }
}
