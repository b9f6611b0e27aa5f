/*
 * Hosts the red packet list. OnShow fills the scroll from a List<RedPacketItemData> passed as
 * object 0 of its VarStore. Claim clicks from RedPacketItem cells reach the scroll rect as
 * ONGETGIFT and are re-dispatched unchanged from the panel, so whoever listens to the panel
 * handles the claim. The send button shows a message box whose confirm callback may open the shop
 * panel. OnDestroy detaches the scroll and send listeners and clears the cells.
 */
namespace Civilization.GameLogic.UI
{
	using UnityEngine.UI.Extends;
	using System.Collections.Generic;
	using UnityEngine.UI;
	using Core.Interface;
	using Core.Var;
	using Core.Event;
	using Scene.World;
	using System;
	using Core.Net;
	using Service;
	using Launch.Event;
	using Civilization.GameLogic.Define;
	using Define;
	using Launch.Delegate;
	using GameLogic;
	using Civilization.Launch.Event;

	public class RedPacketPanel : IPanel
	{
		private Button mSendBtn;
		private CButton mCloseBtn;
		private CButton mClose;

		private LoopVerticalScrollRect scrollRect;

		public RedPacketPanel() : base("RedPacketPanel", true) { }
		
		public override void OnStart()
		{
			mCloseBtn = this.GetChild<UnityEngine.UI.Extends.CButton>("shade");
			mCloseBtn.onClick.AddListener(OnCloseHandler);

			mClose = this.GetChild<UnityEngine.UI.Extends.CButton>("UI/Frame/btnClose");
			mClose.onClick.AddListener(OnCloseHandler);

			scrollRect = this.GetChild<UnityEngine.UI.Extends.LoopVerticalScrollRect>("UI/RewardArea/Scroll");
			scrollRect.SetCellClass<RedPacketItem>();

			scrollRect.AddEventListener(RedPacketItem.ONGETGIFT, OnGetGiftHanlder);
			mSendBtn = this.GetChild<Button>("BtnSend");
			mSendBtn.onClick.AddListener(OnClickSend);
		}

		private void OnGetGiftHanlder(Launch.Event.BubbleEventBase bEvent)
		{
			DispatchEvent(bEvent);
		}
		private void OnCloseHandler()
		{
			DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
		}
		public override void OnShow(VarStore varStore = null)
		{
			base.OnShow();
			if (varStore != null && varStore.GetCount() > 0)
			{
				List<RedPacketItemData> list = varStore.GetObject(0) as List<RedPacketItemData>;
				FreshPanel(list);
			}

		}


		/// <summary>
		/// With an empty sGiftUID, the list is cleared and refilled from list, and a null list
		/// leaves it empty. Otherwise list is ignored, and every cell returned by GetAllScrollBase
		/// whose bound data has that UID is rebound to itemData. A null itemData changes nothing.
		/// </summary>
		public void FreshPanel(List<RedPacketItemData> list, RedPacketItemData itemData = null, string sGiftUID = "")
		{
			if (scrollRect == null) return;

			if (string.IsNullOrEmpty(sGiftUID))
			{
				scrollRect.ClearCells();
				if (list != null)
				{
					scrollRect.SetObjectsToFill(new System.Collections.ArrayList(list));
				}

				scrollRect.RefillCells();
			}
			else
			{
				RedPacketItem[] items = scrollRect.GetAllScrollBase<RedPacketItem>();
				if (itemData != null)
				{
					RedPacketItemData data = null;
					for (int i = 0; i < items.Length; i++)
					{
						data = items[i].GetData() as RedPacketItemData;
						if (data != null && data.sGiftUID.Equals(sGiftUID))
						{
							items[i].SetData(itemData);
						}

					}
				}

			}

		}

		void OnClickSend()
		{
			API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_RedPacket_12"), MessageBoxType.OK, OnGoTo, null, null, null, API.Text.GetUIString("UI_RedPacket_13"), string.Empty, string.Empty, false, false);
		}

		void OnGoTo(VarStore var)
		{
			// The StateRunning check stops a second shop panel from opening. The config value must
			// be exactly the string "1" for the shop to open.
			if (API.UIService.StateRunning<Service.ShopPanelService>() == false && API.Text.GetGameConfigString("OpenPayPanel") == "1")
			{
				API.UIService.Open<ShopPanelService>(null);
			}

		}

		public override void OnHide()
		{
			base.OnHide();
		}

		public override void OnDestroy()
		{
			if (mCloseBtn != null)
			{
				mCloseBtn.onClick.RemoveListener(OnCloseHandler);
				mCloseBtn = null;
			}

			if (scrollRect != null)
			{
				scrollRect.RemoveEventListener(RedPacketItem.ONGETGIFT, OnGetGiftHanlder);
				scrollRect.ClearCells();
				scrollRect = null;
			}

			if (mSendBtn != null)
			{
				mSendBtn.onClick.RemoveListener(OnClickSend);
				mSendBtn = null;
			}


			base.OnDestroy();
		}
	}
}
