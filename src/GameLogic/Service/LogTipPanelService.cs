/*
 * Shows a LogTipPanel on the highest GUI layer, but only makes it visible after the panel raises
 * its own start event. Start creates the panel and subscribes to that event, and the handler sets
 * a flag and calls ShowPanel. ShowPanel then shows the panel if it is not already shown. Stop
 * unsubscribes, destroys the panel and clears the flag, and DelayDestroy just calls Stop.
 */
namespace Civilization.GameLogic.Service
{
    using Core.Event;
    using Core.Helpers;
    using Core.Interface;
    using Core.Var;
    using GameLogic.Delegate;
    using GameLogic.UI;
    using Launch.Delegate;
    using Launch.Event;
    using Launch.Helpers;
    using Launch.Utils;
    using Net;

    public class LogTipPanelService : BaseService,IDelayDestroy
    {
        private LogTipPanel mPanel = null;
        public bool Destroied { get; set; }

        /// <summary>
        /// Stays false until the panel raises PANELEVENT_START, so ShowPanel does nothing before
        /// then; Stop resets it, so a restarted service waits for a new start event.
        /// </summary>
        private bool bstart = false;
        public LogTipPanelService()
        {

        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                mPanel = Helper.GUI.ShowPanelHighest<LogTipPanel>(varStore);
                mPanel.AddEventListener(DispatchEventDefine.PANELEVENT_START, OnPaneStartHandler);
                return true;
            }
            return false;
        }

        public void ShowPanel()
        {
            if(mPanel != null && bstart)
            {
                if(!(mPanel.IsShow()))
                {
                    mPanel.OnShow(null); 
                }
            }
        }

        void OnPanelCloseHandler(BubbleEventBase bEvent)
        {
            if(mPanel != null)
            {
                mPanel.OnHide();
            }
        }

        void OnPaneStartHandler(BubbleEventBase bEvent)
        {
            bstart = true;
            ShowPanel();
        }

        public void DelayDestroy()
        {
            Stop();
        }

        public override bool Stop()
        {
            if(base.Stop())
            {
                mPanel.RemoveEventListener(DispatchEventDefine.PANELEVENT_START,OnPaneStartHandler);
                mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnPanelCloseHandler);
                Helper.GUI.DestroyPanel<LogTipPanel>();
                mPanel = null;
                bstart = false;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if(base.Destroy())
            {
                // Destroied is set only here, after the base class accepts the destroy;
                // DelayDestroy goes through Stop and leaves it false.
                Destroied = true;
                return true;
            }
            return false;
        }

        public override bool Reset()
        {
            if(base.Reset())
            {
                return true;
            }
            return false;
        }
    }
}
