/*
 * Shows the assistant interaction panel after asking HeroAssistDataService to query the officer
 * records and all heroes' records. An optional General is kept from slot 0 of the start data.
 * RefreshSelect lets AssistChoicePanelService set the panel's selection after a hire, or clear it
 * with -1 after a relieve request.
 */
namespace Civilization.GameLogic.Service
{
	using Civilization.Core.Event;
	using Civilization.Core.Helpers;
	using Civilization.Core.Var;
	using Civilization.GameLogic;
	using Civilization.GameLogic.Delegate;
	using Civilization.GameLogic.Define;
	using Civilization.GameLogic.Event;
	using Civilization.GameLogic.ServerData;
	using Civilization.GameLogic.UI;
	using Civilization.Launch;
	using Civilization.Launch.Delegate;
	using Civilization.Launch.Event;
	using UnityEngine;

	public class AssistInteractPanelService : BaseService
	{
		private AssistInteractPanel mPanel;
		private General mGeneral;

		public AssistInteractPanelService()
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
				HeroAssistDataService assistDataService = API.DataService.Get<HeroAssistDataService>();
				if (assistDataService != null)
				{
					assistDataService.mHeroOfficerRecord.QueryData();
					assistDataService.QueryAllHeroAJRecordData();
				}
				mPanel = Helper.GUI.ShowPanel<AssistInteractPanel>(varStore);
				mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, new OnBubbleEventHandler(OnCloseHandler));
				mPanel.AddEventListener(AssistInteractPanel.AFTER_SHOW_PANEL, new OnBubbleEventHandler(OnAfterShowPanel));
				// The start data may be null or empty here; mGeneral then keeps whatever value it
				// had before.
				if (varStore != null && varStore.GetCount() >= 1)
				{
					mGeneral = varStore.GetObject(0) as General;
				}
				return true;
			}
			return false;
		}

		public override bool Stop()
		{
			if (base.Stop())
			{
				mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, new OnBubbleEventHandler(OnCloseHandler));
				Helper.GUI.HidePanel<AssistInteractPanel>();
				mPanel = null;
				return true;
			}
			return false;
		}

		public override bool Destroy()
		{
			if (base.Destroy())
			{
				Helper.GUI.DestroyPanel<AssistInteractPanel>();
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
			API.UIService.Close<AssistInteractPanelService>();
		}

		private void OnAfterShowPanel(BubbleEventBase bEvent)
		{
			UpdateUI();
		}

		/// <summary>
		/// Does nothing while the panel is not shown, so callers may call it at any time, including
		/// after Stop.
		/// </summary>
		public void RefreshSelect(int heroPos)
		{
			if (mPanel == null)
			{
				return;
			}
			mPanel.RefreshSelect(heroPos);
		}

		private void UpdateUI()
		{
		}
	}
}
