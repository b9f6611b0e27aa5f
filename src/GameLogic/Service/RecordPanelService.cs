/*
 * Shows RecordPanel with the parameters passed to Start, using ShowPanelHigher instead of
 * ShowPanel, and closes the service when the panel raises its close event. Stop removes that
 * listener, hides the panel and clears mPanel, and Destroy releases the panel; Create and Reset
 * add nothing beyond the base class.
 */
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;
using Civilization.Core.Helpers;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.Service
{
    public class RecordPanelService : BaseService
    {
        #region mPanel

        /// <summary>
        /// 记录面板
        /// </summary>
        private RecordPanel mPanel;

        #endregion

        public RecordPanelService() {
            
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
            if (base.Start(varStore))
            {
                // The close listener is attached through mPanel, so mPanel must be set first; Stop
                // later detaches the same delegate.
                mPanel = Helper.GUI.ShowPanelHigher<RecordPanel>(varStore);
                // 添加事件监听
                mPanel.AddEventListener((int)UIEventID.CLOSE, OnCloseHandler);
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // 移除事件监听
                mPanel.RemoveEventListener((int)UIEventID.CLOSE, OnCloseHandler);
                Helper.GUI.HidePanel<RecordPanel>();
                mPanel = null;

                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<RecordPanel>();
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

        #region Handler 窗体回调

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            // The close event asks UIService to close this service rather than hiding the panel
            // here.
            API.UIService.Close<RecordPanelService>();
        }

        #endregion
    }
}
