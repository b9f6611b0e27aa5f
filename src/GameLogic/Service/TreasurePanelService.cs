/*
 * Shows the treasure panel when started, and closes this service through the UI service when the
 * panel raises its close event. Stop removes that listener, hides the panel and clears the
 * reference. Destroy destroys the panel.
 */
namespace Civilization.GameLogic.Service
{
	using Civilization.Launch.Delegate;
	using Civilization.Launch.Event;
	using Civilization.Core.Var;
	using Civilization.Core.Helpers;
	using Civilization.GameLogic.UI;

     public class TreasurePanelService : BaseService
	{
		private TreasurePanel mPanel = null;

		public TreasurePanelService()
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
				mPanel = Helper.GUI.ShowPanel<TreasurePanel>(varStore);
				mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
				
				return true;
			}

			return false;
		}

		public override bool Stop()
		{
			if (base.Stop())
			{
				// Uses the panel stored by Start, then clears the reference once the panel is
				// hidden.
				mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
				Helper.GUI.HidePanel<TreasurePanel>();
				mPanel = null;
				return true;
			}

			return false;
		}

		public override bool Destroy()
		{
			if (base.Destroy())
			{
				Helper.GUI.DestroyPanel<TreasurePanel>();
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
			API.UIService.Close<TreasurePanelService>();
		}

	}
}
