/*
 * Runs the guide overlay. Start shows the guide panel and listens for its close, finish and shown
 * events, and guide steps arrive through ShowGuide. Until the panel reports it is shown, ShowGuide
 * only stores the latest VarStore, and OnShowPanel replays that stored store once the panel is up,
 * so a step requested early is not lost. Finishing ends the current guide in GuideDataService and
 * reports it to the server, while closing asks UIService to close this service. Stop removes the
 * listeners and hides the panel, and Destroy clears the buffered store and destroys the panel.
 */
using Civilization.Core;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.ServerData;
namespace Civilization.GameLogic.Service
{
    public class GuidePanelService : BaseService
    {
        private GuidePanel mPanel = null;
        private VarStore mVarStore = null;
        /// <summary>
        /// Set when the panel raises SHOW_PANEL and cleared only in Destroy. ShowGuide forwards
        /// directly to the panel only while this is true.
        /// </summary>
        private bool bShow = false;
        public GuidePanelService()
        {
        }

        public override bool Create()
        {
            if (!base.Create())
            {
                return false;
            }

            return true;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (!base.Start(varStore))
            {
                return false;
            }
            mVarStore = varStore;
            mPanel = Helper.GUI.ShowPanelGuide<GuidePanel>(null, true);
            mPanel.AddEventListener(EventDefine.BtnClickClose, OnCloseHandler);
            mPanel.AddEventListener(EventDefine.BtnClickOver, OnClickOver);
            mPanel.AddEventListener(EventDefine.SHOW_PANEL, OnShowPanel);

            return true;
        }

        private void OnShowPanel(BubbleEventBase bEvent)
        {
            bShow = true;
            if (mPanel != null)
            {
                // Only the last VarStore stored before the panel appeared is shown here, because
                // each earlier call to ShowGuide overwrote the one before it.
                if (mVarStore != null)
                {
                    mPanel.ShowGuide(mVarStore);
                }
            }
        }
        private void OnClickOver(BubbleEventBase bEvent)
        {
            // The end calls are made only while the guide data service is running. Otherwise the
            // click does nothing.
            if(API.DataService.StateRunning<GuideDataService>())
            {
                API.DataService.Get<GuideDataService>().EndCurGuide();
                // The current guide is ended locally first, and then the end is sent to the
                // server.
                API.DataService.Get<GuideDataService>().OnSendEndGuideToSvr();
            }
        }
        public void RemoveGuide(GuidestepInfo info)
        {
            if (mPanel != null)
            {
                mPanel.RemoveGuide(info);
            }
        }
        public void ShowGuide(VarStore var)
        {
            if (mPanel != null && bShow)
            {
                mPanel.ShowGuide(var);
            }
            else
            {
                // While the panel is missing or not yet shown, each call replaces the pending
                // store, so only the newest guide step is kept for OnShowPanel.
                mVarStore = var;
            }
        }

        public void CantClick()
        {
            if (mPanel != null)
            {
                mPanel.CantClick();
            }
        }

        public void CanClick()
        {
            if (mPanel != null)
            {
                mPanel.CanClick();
            }
        }

        public override bool Stop()
        {
            if (!base.Stop())
            {
                return false;
            }
            mPanel.RemoveEventListener(EventDefine.BtnClickClose, OnCloseHandler);
            mPanel.RemoveEventListener(EventDefine.BtnClickOver, OnClickOver);
            mPanel.RemoveEventListener(EventDefine.SHOW_PANEL, OnShowPanel);
            Helper.GUI.HidePanel<GuidePanel>();
            // With the panel nulled, RemoveGuide, CantClick and CanClick do nothing and ShowGuide
            // only buffers until the next Start.
            mPanel = null;
            return true;
        }

        public override bool Destroy()
        {
            if (!base.Destroy())
            {
                return false;
            }
            LogHelper.LogWarning(new object[] { "Close GuidePanelServer" });
            // Clearing the flag makes ShowGuide buffer again until a new panel reports that it is
            // shown.
            bShow = false;
            if (mVarStore != null)
            {
                mVarStore.Clear();
                mVarStore = null;
            }
            Helper.GUI.DestroyPanel<GuidePanel>();
            return true;
        }

        public override bool Reset()
        {
            if (!base.Reset())
            {
                return false;
            }

            return true;
        }
        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<GuidePanelService>();
        }
    }
}
