/*
 * Shows the assistant info panel for one general. Start takes the General from slot 1 of its data,
 * asks HeroAssistDataService to query that general's records, and then shows the panel with the
 * same data; closing the panel closes the service.
 */
namespace Civilization.GameLogic.Service
{
	using Civilization.Core.Event;
	using Civilization.Core.Helpers;
	using Civilization.Core.Var;
	using Civilization.GameLogic;
	using Civilization.GameLogic.ServerData;
	using Civilization.GameLogic.UI;
	using Civilization.Launch.Delegate;
	using Civilization.Launch.Event;
	using UnityEngine;

	public class AssistInfoPanelService : BaseService
	{
		public enum ShowType
		{
			Info = 0,
			ShowUpgradeEffect = 1,
			ShowSelJobEffect = 2,
		}

		private AssistInfoPanel mPanel;
		private General mGeneral;

		public AssistInfoPanelService()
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
				// Slot 1, not 0, holds the general, and varStore must not be null. The query is
				// skipped when that slot is not a General or the data service is missing.
				mGeneral = varStore.GetObject(1) as General;
				HeroAssistDataService assistDataService = API.DataService.Get<HeroAssistDataService>();
				if (mGeneral != null && assistDataService != null)
				{
					assistDataService.QueryHeroAJRecordData(mGeneral.objIndex);
				}
				mPanel = Helper.GUI.ShowPanel<AssistInfoPanel>(varStore);
				mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, new OnBubbleEventHandler(OnCloseHandler));
				mPanel.AddEventListener(AssistInfoPanel.AFTER_SHOW_PANEL, new OnBubbleEventHandler(OnAfterShowPanel));
				return true;
			}
			return false;
		}

		public override bool Stop()
		{
			if (base.Stop())
			{
				mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, new OnBubbleEventHandler(OnCloseHandler));
				Helper.GUI.HidePanel<AssistInfoPanel>();
				mPanel = null;
				return true;
			}
			return false;
		}

		public override bool Destroy()
		{
			if (base.Destroy())
			{
				Helper.GUI.DestroyPanel<AssistInfoPanel>();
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
			API.UIService.Close<AssistInfoPanelService>();
		}

		private void OnAfterShowPanel(BubbleEventBase bEvent)
		{
			UpdateUI();
		}

		private void UpdateUI()
		{
		}
	}
}
