/*
 * Shows one log button that toggles the log panel. OnStart finds the button and keeps it hidden,
 * OnShow reveals it, each click closes LogPanelService if it is running and opens it otherwise,
 * and OnDestroy unhooks the click listener.
 */
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class LogTipPanel : IPanel
    {
        #region Prop Fields    
        public const string PanelName = "LogTipPanel";

        private CButton mLogBtn = null;
        #endregion

        #region Ctor    
        public LogTipPanel() : base(PanelName, true)
        {

        }
        #endregion

        #region Interface 
        public override void OnStart()
        {
            base.OnStart();
            // Expects a child named "LogButton" that carries a CButton; if it is missing, the next
            // line throws on the null result.
            mLogBtn = GetChild(typeof(CButton), "LogButton") as CButton;
            mLogBtn.onClick.AddListener(OnClickLogBtn);
            // The button stays inactive until OnShow runs, so it appears only while the panel is
            // shown.
            mLogBtn.gameObject.SetActive(false);
        }

        void ClosePanel()
        {
            this.DispatchEvent(new Core.Event.UIEvent((int)Core.Event.UIEvent.EventType.ClosePanel, null));
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);
            mLogBtn.gameObject.SetActive(true);
        }

        public override void OnDestroy()
        {
            if (null != mLogBtn)
            {
                mLogBtn.onClick.RemoveListener(OnClickLogBtn);
                mLogBtn = null;
            }
            base.OnDestroy();
        }

        #endregion

        #region Helper
        private void OnClickLogBtn()
        {
            // A running LogPanelService is closed; otherwise it is opened with no arguments.
            if (API.UIService.StateRunning<LogPanelService>())
            {
                API.UIService.Close<LogPanelService>();
            }
            else
            {
                API.UIService.Open<LogPanelService>(null);
            }
        }

        #endregion
    }
}
