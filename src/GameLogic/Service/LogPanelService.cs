/*
 * Shows the log panel with the caller's start data under the shared service lifecycle, and each
 * override acts only when its base call returns true. Start shows the panel and listens for its
 * close event, which closes this service through the UI service. Stop removes the listener, hides
 * the panel and clears the reference, and Destroy destroys the panel.
 */
using UnityEngine;
using Civilization.Core.Helpers;
using Civilization.Core.Var;

using Civilization.GameLogic.UI;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    public class LogPanelService : BaseService
    {
        /// <summary>
        /// Set by Start and cleared by Stop. Stop reads it without a null check, so it relies on a
        /// successful Start.
        /// </summary>
        private LogPanel mPanel = null;

        public LogPanelService()
        { }

        public override bool Create()
        {
            if (base.Create() == true)
            {
                return true;
            }

            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore) == true)
            {
                mPanel = Helper.GUI.ShowPanel<LogPanel>(varStore);
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);

                return true;
            }

            return false;
        }

        public override bool Stop()
        {
            if (base.Stop() == true)
            {
                mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                Helper.GUI.HidePanel<LogPanel>();
                mPanel = null;

                return true;
            }

            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy() == true)
            {
                Helper.GUI.DestroyPanel<LogPanel>();
                return true;
            }

            return false;
        }

        public override bool Reset()
        {
            if (base.Reset() == true)
            {
                return true;
            }

            return false;
        }

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<LogPanelService>();
        }
    }

}
