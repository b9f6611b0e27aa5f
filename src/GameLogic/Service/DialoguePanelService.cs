/*
 * Shows a dialogue panel on the topmost layer, passing it whatever VarStore Start receives. The
 * service closes itself through API.UIService when the panel reports either the end of the
 * dialogue or a close. Reaching the end of the dialogue also ends the current guide when
 * GuideDataService is running.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.Launch;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    public class DialoguePanelService : BaseService
    {
        public DialoguePanelService()
        {
        }

        public UI.DialoguePanel mPanel { get; private set; }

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
                // mPanel is used without a null check here and in Stop, so ShowPanelHighest is
                // expected to return the panel.
                mPanel = Helper.GUI.ShowPanelHighest<DialoguePanel>(varStore, true);
                mPanel.AddEventListener(
                    (int)UI.DialoguePanel.UIEventID.OverDialogue, OnOverDia);
                mPanel.AddEventListener((int)MessageBox.eClose, OnCloseHandler);
                return true;
            }
            return false;
        }

        private void OnOverDia(BubbleEventBase bEvent)
        {
            if (API.DataService.StateRunning<GuideDataService>())
            {
                // The current guide is ended only when GuideDataService is running, and the
                // service closes either way.
                API.DataService.Get<GuideDataService>().EndCurGuide();
            }
            API.UIService.Close<DialoguePanelService>();
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                mPanel.RemoveEventListener((int)MessageBox.eClose, OnCloseHandler);
                mPanel.RemoveEventListener(
                    (int)UI.DialoguePanel.UIEventID.OverDialogue, OnOverDia);
                // Stop only hides the panel, and Destroy destroys it.
                Helper.GUI.HidePanel<UI.DialoguePanel>();
                mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<UI.DialoguePanel>();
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
            API.UIService.Close<DialoguePanelService>();
        }
    }
}
