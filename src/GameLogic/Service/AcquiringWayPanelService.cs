/*
 * Shows the acquiring-way panel through ShowPanelHigh when started, and closes this service
 * through the UI service when the panel raises its close event. Stop removes that listener, hides
 * the panel and clears the reference. Destroy destroys the panel.
 */
namespace Civilization.GameLogic.Service
{
	using Civilization.Launch.Delegate;
	using Civilization.Launch.Event;
	using Civilization.Core.Var;
	using Civilization.Core.Helpers;
	using Civilization.GameLogic.UI;

    public class AcquiringWayPanelService : BaseService
	{
		private AcquiringWayPanel mPanel = null;

		public AcquiringWayPanelService()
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
				mPanel = Helper.GUI.ShowPanelHigh<AcquiringWayPanel>(varStore,true);
				mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
				return true;
			}

			return false;
		}

		public override bool Stop()
		{
			if (base.Stop())
			{
				// Uses the panel stored by Start. The reference is cleared after hiding, and a
				// later Start stores the panel again.
				mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
				Helper.GUI.HidePanel<AcquiringWayPanel>();
				mPanel = null;
				return true;
			}

			return false;
		}

		public override bool Destroy()
		{
			if (base.Destroy())
			{
				Helper.GUI.DestroyPanel<AcquiringWayPanel>();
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
			// Closing is requested through the UI service for this service type, not by hiding the
			// panel directly.
			API.UIService.Close<AcquiringWayPanelService>();
		}
	}
}
