/*
 * Shows the assistant choice panel for one officer type and turns its hire and fire clicks into
 * server requests. Start needs a VarStore whose slot 0 holds the officer type. Hire sends the
 * general's index, that type and the general's assist job. Fire sends the index and the current
 * officer post, asking for confirmation first if the general has accepted. Both paths update the
 * selection on AssistInteractPanelService when it is running, and then close this panel.
 */
namespace Civilization.GameLogic.Service
{
	using Civilization.Core.Event;
	using Civilization.Core.Helpers;
	using Civilization.Core.Var;
	using Civilization.GameLogic;
	using Civilization.GameLogic.Define;
	using Civilization.GameLogic.ServerData;
	using Civilization.GameLogic.UI;
	using Civilization.Launch.Delegate;
	using Civilization.Launch.Event;
	using UnityEngine;

	public class AssistChoicePanelService : BaseService
	{
		private AssistChoicePanel mPanel;
		private HeroAssistDef.OfficerType mChoiceOfficeType;

		public AssistChoicePanelService()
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
				mPanel = Helper.GUI.ShowPanel<AssistChoicePanel>(varStore);
				mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, new OnBubbleEventHandler(OnCloseHandler));
				mPanel.AddEventListener(AssistChoicePanel.AFTER_SHOW_PANEL, new OnBubbleEventHandler(OnAfterShowPanel));
				mPanel.AddEventListener(AssistChoicePanel.ON_CLICK_HIRE, new OnBubbleEventHandler(OnClickHire));
				mPanel.AddEventListener(AssistChoicePanel.ON_CLICK_FIRE, new OnBubbleEventHandler(OnClickFire));
				// Read after the panel is shown. varStore must not be null here, and hire requests
				// send this value.
				mChoiceOfficeType = (HeroAssistDef.OfficerType)varStore.GetInt(0);
				return true;
			}
			return false;
		}

		public override bool Stop()
		{
			if (base.Stop())
			{
				mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, new OnBubbleEventHandler(OnCloseHandler));
				mPanel.RemoveEventListener(AssistChoicePanel.AFTER_SHOW_PANEL, new OnBubbleEventHandler(OnAfterShowPanel));
				mPanel.RemoveEventListener(AssistChoicePanel.ON_CLICK_HIRE, new OnBubbleEventHandler(OnClickHire));
				mPanel.RemoveEventListener(AssistChoicePanel.ON_CLICK_FIRE, new OnBubbleEventHandler(OnClickFire));
				Helper.GUI.HidePanel<AssistChoicePanel>();
				mPanel = null;
				return true;
			}
			return false;
		}

		public override bool Destroy()
		{
			if (base.Destroy())
			{
				Helper.GUI.DestroyPanel<AssistChoicePanel>();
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
			API.UIService.Close<AssistChoicePanelService>();
		}

		private void OnAfterShowPanel(BubbleEventBase bEvent)
		{
			UpdateUI();
		}

		/// <summary>
		/// The panel closes even when the event carries no data, but it stays open if slot 0 is not
		/// a General.
		/// </summary>
		private void OnClickHire(BubbleEventBase bEvent)
		{
			UIEvent uiEvent = bEvent as UIEvent;
			if (uiEvent != null && uiEvent.data != null)
			{
				General general = uiEvent.data.GetObject(0) as General;
				if (general == null)
				{
					return;
				}
				VarStore msg = VarStore.CreateVarStore();
				msg.AddInt(general.objIndex);
				msg.AddInt((int)mChoiceOfficeType);
				msg.AddInt((int)general.AssistJob);
				Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_OM_ASK_TAKEOFFICE, msg);
				// Selects the hired general's index in the interaction panel.
				if (API.UIService.StateRunning<AssistInteractPanelService>())
				{
					API.UIService.Get<AssistInteractPanelService>().RefreshSelect(general.objIndex);
				}
			}
			API.UIService.Close<AssistChoicePanelService>();
		}

		private void OnClickFire(BubbleEventBase bEvent)
		{
			UIEvent uiEvent = bEvent as UIEvent;
			if (uiEvent == null || uiEvent.data == null)
			{
				return;
			}
			General general = uiEvent.data.GetObject(0) as General;
			if (general == null)
			{
				return;
			}
			VarStore msg = VarStore.CreateVarStore();
			msg.AddInt(general.objIndex);
			msg.AddInt((int)general.CurOfficer);
			// A general in the accepted state needs confirmation, and the prepared message is
			// handed to ConfirmFire on OK; any other general's request is sent at once.
			if (general.AJState == General.AJStateEnum.AJS_ACCEPT)
			{
				API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_HeroGPInter18"), MessageBoxType.OK_CANCEL, new MessagePanel.MsgOkCallBack(ConfirmFire), msg, null, null, string.Empty, string.Empty, string.Empty, false, false);
			}
			else
			{
				ConfirmFire(msg);
			}
		}

		/// <summary>
		/// Clears the interaction panel's selection with -1, then sends the relieve request and
		/// closes.
		/// </summary>
		private void ConfirmFire(VarStore var)
		{
			if (API.UIService.StateRunning<AssistInteractPanelService>())
			{
				API.UIService.Get<AssistInteractPanelService>().RefreshSelect(-1);
			}
			Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_OM_ASK_RELIEVE, var);
			API.UIService.Close<AssistChoicePanelService>();
		}

		private void UpdateUI()
		{
		}
	}
}
