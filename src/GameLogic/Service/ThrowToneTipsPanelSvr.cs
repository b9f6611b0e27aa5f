/*
 * Shows the throw-tone tips panel when started, and closes this service through the UI service
 * when the panel raises its close event. Start also subscribes to the panel's shown event. Stop
 * removes both listeners, hides the panel and clears the reference, and Destroy destroys the
 * panel.
 */
namespace Civilization.GameLogic.Service
{
	using Civilization.Launch.Delegate;
	using Civilization.Launch.Event;
	using Civilization.Core.Var;
	using Civilization.Core.Helpers;
	using Civilization.GameLogic.UI;
	using Civilization.Core.Net;
	using Civilization.GameLogic.Delegate;
	using Civilization.Core.Timer;

     public class ThrowToneTipsPanelSvr : BaseService
	{
		private ThrowToneTipsPanel mPanel = null;

		public ThrowToneTipsPanelSvr()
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
				mPanel = Helper.GUI.ShowPanel<ThrowToneTipsPanel>(varStore);
				mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
				mPanel.AddEventListener(ThrowToneTipsPanel.ShowedEventID, OnAfterShow);
				return true;
			}

			return false;
		}

		private void OnAfterShow(BubbleEventBase bEvent)
		{
			
		}


		public override bool Stop()
		{
			if (base.Stop())
			{
				// Both listeners added in Start are removed before hiding. The reference is then
				// cleared, and the next Start stores the panel again.
				mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
				mPanel.RemoveEventListener(ThrowToneTipsPanel.ShowedEventID, OnAfterShow);
				Helper.GUI.HidePanel<ThrowToneTipsPanel>();
				mPanel = null;
				return true;
			}

			return false;
		}

		public override bool Destroy()
		{
			if (base.Destroy())
			{
				Helper.GUI.DestroyPanel<ThrowToneTipsPanel>();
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
			API.UIService.Close<ThrowToneTipsPanelSvr>();
		}

	}
}
