/*
 * Shows the topmost wait panel and forwards timeout, type, tip text and timeout callback to it.
 * Values passed to SetWaitPanel before the panel reports it is shown are cached in a VarStore and
 * applied by the show handler. A network-timeout event from the panel stops the service. Stop
 * clears both the cache and the shown flag, so the next Start caches again until its own show
 * event.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;
using System;

namespace Civilization.GameLogic.Service {
    public class SystemWaitPanelService : BaseService {
        private SystemWaitPanel mPanel;

        /// <summary>
        /// 等待框是否是显示状态,如果等待框未显示,则先缓存等待框参数
        /// </summary>
        private bool PanelIsShow = false;
        /// <summary>
        /// Holds one pending call as int time, int panel type, string tips and an Action, in that
        /// order. SetWaitPanel clears it first, so only the latest pending call survives.
        /// </summary>
        private VarStore mCaheVar = VarStore.CreateVarStore();

        public SystemWaitPanelService() {

        }

        public override bool Create() {
            if (base.Create()) {

                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null) {
            if (base.Start(varStore)) {
                mPanel = Helper.GUI.ShowPanelHighest<SystemWaitPanel>(varStore, true);
                mPanel.AddEventListener((int)EventID.NETWORK_TIMEOUT, StopService);
                mPanel.AddEventListener((int)EventID.SYSTEMWAIT_PANEL_ON_SHOW, OnPanelShowHandler);
                return true;
            }
            return false;
        }

        private void OnPanelShowHandler(BubbleEventBase bEvent) {
            PanelIsShow = true;
            // A non-zero count means a call is pending. Position is reset to 0 so the reads follow
            // the order in which SetWaitPanel wrote the values.
            if (mCaheVar != null && mCaheVar.GetCount() > 0) {
                mCaheVar.Position = 0;
                int iTime = mCaheVar.GetInt();
                SystemWaitPanel.PANEL_TYPE ePanelType = (SystemWaitPanel.PANEL_TYPE)mCaheVar.GetInt();
                string strTips = mCaheVar.GetString();
                Action fnTimeOut = mCaheVar.GetObject() as Action;
                if (mPanel != null) {
                    mPanel.SetWaitPanel(iTime, ePanelType, strTips, fnTimeOut);
                    // The cache is cleared only when the panel exists. Otherwise the values stay
                    // for a later show event.
                    mCaheVar.Clear();
                }
            }
        }

        /// <summary>
        /// With defaults, a call waits 10 with TYPE_TIPS_CONNECT, an empty tip and no timeout
        /// callback.
        /// </summary>
        public void SetWaitPanel(int iTime = 10, SystemWaitPanel.PANEL_TYPE ePanelType = SystemWaitPanel.PANEL_TYPE.TYPE_TIPS_CONNECT, string strTips = "", Action fnTimeOut = null) {
            if (PanelIsShow) {
                if (mPanel != null) {
                    mPanel.SetWaitPanel(iTime, ePanelType, strTips, fnTimeOut);
                }
            } else {
                mCaheVar.Clear();
                mCaheVar.AddInt(iTime);
                mCaheVar.AddInt((int)ePanelType);
                mCaheVar.AddString(strTips);
                mCaheVar.AddObject(fnTimeOut);
            }
        }

        /// <summary>
        /// All cleanup, including resetting PanelIsShow and the cache, runs only when a panel
        /// exists. It still returns true when the base stop succeeds.
        /// </summary>
        public override bool Stop() {
            if (base.Stop()) {
                if (mPanel != null) {
                    mPanel.RemoveEventListener((int)EventID.NETWORK_TIMEOUT, StopService);
                    mPanel.RemoveEventListener((int)EventID.SYSTEMWAIT_PANEL_ON_SHOW, OnPanelShowHandler);
                    Helper.GUI.DestroyPanel<SystemWaitPanel>();
                    PanelIsShow = false;
                    mCaheVar.Clear();
                    mPanel = null;
                }
                return true;
            }
            return false;
        }

        public override bool Destroy() {
            if (base.Destroy()) {
                Helper.GUI.DestroyPanel<SystemWaitPanel>();
                return true;
            }
            return false;
        }

        public override bool Reset() {
            if (base.Reset()) {

                return true;
            }
            return false;
        }

        /// <summary>
        /// Bound to the panel's NETWORK_TIMEOUT event; it stops the service and destroys the panel.
        /// </summary>
        private void StopService(BubbleEventBase eventbase) {
            Stop();
        }
    }
}
