/*
 * Shows DailyTaskLinkInPanel and closes it from either of its buttons. Both buttons close this
 * service through API.UIService. The go button first closes OperationActivityService too. Stop
 * detaches the listeners, destroys the panel and clears the reference, and Reset rebuilds the
 * panel by stopping and starting again.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Net;
using Civilization.Launch;
using Civilization.Launch.Event;
using UnityEngine;


namespace Civilization.GameLogic.Service
{
    /// <summary>@brief 每日任务关联面板，注意此面板触发方式注意切换场景的UI处理</summary>
    public class DailyTaskLinkInPanelService : BaseService
    {
        private DailyTaskLinkInPanel mDailyTaskLinkInPanel;

        public DailyTaskLinkInPanelService()
        {

        }

        public override bool Create()
        {
            if (base.Create() == true)
            {
                return true;
            }
            return base.Create();
        }

        /// @brief 界面入口
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore) == true)
            {
                mDailyTaskLinkInPanel = Core.Helpers.Helper.GUI.ShowPanel<DailyTaskLinkInPanel>(null);
                // If ShowPanel returns null, Start still returns true, but no button listeners are
                // attached.
                if (mDailyTaskLinkInPanel != null)
                {
                    mDailyTaskLinkInPanel.AddEventListener(DailyTaskLinkInPanel.OnGoBtnClickEvent, OnPanelGoBtn);
                    mDailyTaskLinkInPanel.AddEventListener(DailyTaskLinkInPanel.OnPanelCloseEvent, OnPanelCloseBtn);
                }
                return true;
            }
            return base.Start(varStore);
        }

        public override bool Stop()
        {
            if (base.Stop() == true)
            {
                // The null check lets Stop succeed after a show that returned null, or after an
                // earlier Stop already cleared the panel.
                if (mDailyTaskLinkInPanel != null)
                {
                    mDailyTaskLinkInPanel.RemoveEventListener(DailyTaskLinkInPanel.OnGoBtnClickEvent, OnPanelGoBtn);
                    mDailyTaskLinkInPanel.RemoveEventListener(DailyTaskLinkInPanel.OnPanelCloseEvent, OnPanelCloseBtn);
                    Core.Helpers.Helper.GUI.DestroyPanel<DailyTaskLinkInPanel>();
                    mDailyTaskLinkInPanel = null;
                }
                return true;
            }
            return base.Stop();
        }

        /// <summary>
        /// On base success, this tears the panel down and builds a new one with a null store, so
        /// the listeners are attached again.
        /// </summary>
        public override bool Reset()
        {
            if (base.Reset())
            {
                Stop();
                Start(null);
                return true;
            }
            return base.Reset();
        }

        public override bool Destroy()
        {
            if (base.Destroy() == true)
            {
                return true;
            }
            return base.Destroy();
        }

        /// <summary>
        /// The activity service is closed before this one, so both are shut when the go button is
        /// pressed.
        /// </summary>
        void OnPanelGoBtn(BubbleEventBase bEvent)
        {
            //Close activity panel.
            API.UIService.Close<OperationActivityService>();

            //Stop this service.
            API.UIService.Close<DailyTaskLinkInPanelService>();
        }

        void OnPanelCloseBtn(BubbleEventBase bEvent)
        {
            //Stop this service.
            API.UIService.Close<DailyTaskLinkInPanelService>();
        }
    }
}
