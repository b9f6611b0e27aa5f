/*
 * Opens the alliance settings panel while this service runs. The service hides the panel on Stop,
 * destroys it on Destroy, and closes itself through API.UIService when the panel raises its close
 * event.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Service;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;

/***
 * 
 * @Desc: 军团服务
 * 
 * **/
namespace Civilization.GameLogic.Service
{
    public class AllianceSettingService : BaseService
    {
        private AllianceSetting mPanel;

        public AllianceSettingService() : base()
        {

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
                // Runs only after the base class has moved the status to running, so a refused
                // Start never opens the panel.
                mPanel = Helper.GUI.ShowPanel<AllianceSetting>(varStore);
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                return true;
            }

            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // The close listener is removed before the panel is hidden and the reference
                // cleared, so a closed panel cannot call back into a stopped service.
                mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                Helper.GUI.HidePanel<AllianceSetting>();
                mPanel = null;
                return true;
            }

            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<AllianceSetting>();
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

        /// <summary>
        /// Routes the panel's close event through the UI service rather than calling Stop directly,
        /// so the service's lifecycle is driven from one place.
        /// </summary>
        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<AllianceSettingService>();
        }
    }
}
