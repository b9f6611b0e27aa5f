/*
 * Manages ConfirmChangeSoldierPanel as a service. Start shows the panel and routes its close event
 * to closing this service. Stop removes the listener and hides the panel, and Destroy destroys the
 * panel.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Core.Helpers;
namespace Civilization.GameLogic.Service
{
	public class ConfirmChangeSoldierPanelService : BaseService
	{
		ConfirmChangeSoldierPanel mPanel;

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
				mPanel = Helper.GUI.ShowPanel<ConfirmChangeSoldierPanel>(varStore);
				mPanel.AddEventListener((int)InnerUIEvent.CLOSE, OnCloseHandler);
				return true;
			}
			return false;
		}

		public override bool Stop()
		{
			if (base.Stop())
			{
				mPanel.RemoveEventListener((int)InnerUIEvent.CLOSE, OnCloseHandler);
				Helper.GUI.HidePanel<ConfirmChangeSoldierPanel>();
				mPanel = default;
				return true;
			}
			return false;
		}

		public override bool Destroy()
		{
			if (base.Destroy())
			{
				Helper.GUI.DestroyPanel<ConfirmChangeSoldierPanel>();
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
			API.UIService.Close<ConfirmChangeSoldierPanelService>();
		}
	}
}
