/*
 * Shows the assist skill info panel while the service runs and closes the service when the panel
 * raises its close event. Start forwards the start store to the panel and subscribes the close
 * handler. Stop removes that handler, hides the panel and drops the reference, so Stop depends on
 * Start having set mPanel.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;

namespace Civilization.GameLogic.Service
{
    public class AssistSkillInfoPanelService : BaseService
    {
        private const int EventClose = 99001;

        private AssistSkillInfoPanel mPanel = null;

        public AssistSkillInfoPanelService()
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

            // The start store goes to the panel as is; this service reads nothing from it.
            mPanel = Helper.GUI.ShowPanel<AssistSkillInfoPanel>(varStore);

            // 关闭界面
            mPanel.AddEventListener(EventClose, OnCloseHandler);

            return true;
        }

        public override bool Stop()
        {
            if (!base.Stop())
            {
                return false;
            }

            mPanel.RemoveEventListener(EventClose, OnCloseHandler);

            Helper.GUI.HidePanel<AssistSkillInfoPanel>();
            mPanel = null;
            return true;
        }
        public override bool Destroy()
        {
            if (!base.Destroy())
            {
                return false;
            }

            Helper.GUI.DestroyPanel<AssistSkillInfoPanel>();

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

        #region MyRegion
        /// <summary>
        /// Asks the UI service to close this service instead of hiding the panel itself.
        /// </summary>
        private void OnCloseHandler(BubbleEventBase bEvent)
        {

            API.UIService.Close<AssistSkillInfoPanelService>();
        }

        private void OnAfterShowPanel(BubbleEventBase bEvent)
        {
            UpdateUI();
        }

        #endregion

        private void UpdateUI()
        {
        }
    }
}
