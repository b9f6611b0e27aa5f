/*
 * Shows a dialog panel with the data passed to Start. It closes itself through the UI service when
 * the panel reports either a finished dialog or a close request. While it runs, other code can
 * push content through UpdateUI and InsertDialog; both do nothing when no panel is open.
 */
using Civilization.GameLogic.UI;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.Serializer;
using Civilization.Launch;
using Civilization.Launch.Tools;
using Civilization.GameLogic.ServerData;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    public class CDialogPanelService : BaseService
    {
        public CDialogPanelService()
        {
        }
        /// <summary>
        /// Set in Start and cleared in Stop. It is public to read so callers can reach the live
        /// panel.
        /// </summary>
        public CDialogPanel mPanel
        {
            get;
            private set;
        }
        public override bool Create()
        {
            if (base.Create())
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// The start data goes to the panel unchanged, so its layout must be what CDialogPanel
        /// reads.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                mPanel = Helper.GUI.ShowPanel<CDialogPanel>(varStore);
                mPanel.AddEventListener(BubbleEventType.VIEW_TASK_DIALOG, OnOverDia);
                mPanel.AddEventListener(BubbleEventType.CLOSE_PANEL, OnCloseHandler);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Finishing the task dialog closes the service the same way a close request does.
        /// </summary>
        void OnOverDia(BubbleEventBase bEvent)
        {
            API.UIService.Close<CDialogPanelService>();
        }
        /// <summary>
        /// Stop hides the panel; Destroy destroys it.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                mPanel.RemoveEventListener(BubbleEventType.CLOSE_PANEL, OnCloseHandler);
                mPanel.RemoveEventListener(BubbleEventType.VIEW_TASK_DIALOG, OnOverDia);
                Helper.GUI.HidePanel<CDialogPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<CDialogPanel>();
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
        void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<CDialogPanelService>();
        }

        /// <summary>
        /// Forwards only while the panel exists, so calls made before Start or after Stop are
        /// dropped.
        /// </summary>
        public void UpdateUI(VarStore varstore)
        {
            if (mPanel != null)
            {
                mPanel.UpdateUI(varstore);
            }
        }

        public void InsertDialog(VarStore varstore)
        {
            if (mPanel != null)
            {
                mPanel.InsertDialog(varstore);
            }
        }
    }
}
