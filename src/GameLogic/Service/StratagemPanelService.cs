/*
 * Runs the stratagem panel. Start shows it and hooks the close, confirm and random events. On
 * confirm or random, if the event's flag is set, the pick is handed to the DeclaWarPanelService;
 * otherwise a war-stratagem custom message is sent to the server. Either handler closes the
 * service only when the event data holds more than three values. Stop unhooks the listeners and
 * hides the panel.
 */
namespace Civilization.GameLogic.Service
{
	using Civilization.Core.Timer;
	using Civilization.Launch.Delegate;
	using Civilization.Launch.Event;
	using Civilization.Core.Var;
	using Civilization.Core.Event;
	using Civilization.Core.Helpers;
	using Civilization.GameLogic.UI;
	using Civilization.Core.Net;
	using Civilization.GameLogic.Delegate;	

    public class StratagemPanelService : BaseService
	{
		private StratagemPanel mPanel = null;

		public StratagemPanelService()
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
				mPanel = Helper.GUI.ShowPanel<StratagemPanel>(varStore);
				mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
				mPanel.AddEventListener(StratagemPanel.CLICK_ITEM_OK, OnClickItemOk);
				mPanel.AddEventListener(StratagemPanel.CLICK_ITEM_RANDOM, OnClickRandom);

				return true;
			}

			return false;
		}

		public override bool Stop()
		{
			if (base.Stop())
			{
				mPanel.RemoveEventListener(StratagemPanel.CLICK_ITEM_OK, OnClickItemOk);

				mPanel.RemoveEventListener(StratagemPanel.CLICK_ITEM_RANDOM, OnClickRandom);
				mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
				Helper.GUI.HidePanel<StratagemPanel>();
				mPanel = null;
				return true;
			}

			return false;
		}

		public override bool Destroy()
		{
			if (base.Destroy())
			{
				Helper.GUI.DestroyPanel<StratagemPanel>();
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

		private void OnClickItemOk(BubbleEventBase bEvent)
		{
			UIEvent evt = bEvent as UIEvent;
			// Confirm payload: the stratagem value at 0, the flag at 1, a string at 2 and ints at
			// 3 and 4.
			if (evt != null && evt.data!=null && evt.data.GetCount()>3)
			{	
				bool isDecar=evt.data.GetBool(1);
				if (isDecar)
				{
					DeclaWarPanelService declaWarPanelService=API.UIService.Get<DeclaWarPanelService>();
					if (declaWarPanelService!=null)
					{
						// If the DeclaWarPanelService is not found, the pick is dropped, but the
						// service still closes.
						declaWarPanelService.SetStratagem(evt.data.GetInt(0));
					}
				}
				else
				{
					// Message layout: int 1 (the flag is false on this branch), the string as a
					// wide string, the two ints, 0, and then the stratagem value.
					VarStore vPara = VarStore.CreateVarStore();
					vPara.AddInt(isDecar ? 0 : 1);
					vPara.AddWideStr(evt.data.GetString(2));
					vPara.AddInt(evt.data.GetInt(3));
					vPara.AddInt(evt.data.GetInt(4)); 
					vPara.AddInt(0);
					vPara.AddInt(evt.data.GetInt(0));
					Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_WAR_STRATAGEM, vPara);
				}
				// This sits inside the count check, so a payload of three or fewer values leaves
				// the panel open.
				API.UIService.Close<StratagemPanelService>();
	
			}
		}

		//点击随机
		private void OnClickRandom(BubbleEventBase bEvent)
		{
			UIEvent evt = bEvent as UIEvent;
			// The random payload is shifted one slot left from confirm: the flag at 0, the string
			// at 1 and ints at 2 and 3.
			if (evt != null && evt.data!=null && evt.data.GetCount()>3)
			{
				bool isDecar=evt.data.GetBool(0);
				if (isDecar)
				{
					DeclaWarPanelService declaWarPanelService=API.UIService.Get<DeclaWarPanelService>();
					if (declaWarPanelService!=null)
					{
						declaWarPanelService.SetRandomStratagem();
					}
				}
				else
				{
					VarStore vPara = VarStore.CreateVarStore();
	                
					vPara.AddInt(isDecar ? 0 : 1);
					vPara.AddWideStr(evt.data.GetString(1));
					vPara.AddInt(evt.data.GetInt(2));
					vPara.AddInt(evt.data.GetInt(3)); 
					// The fifth field is 1 here where confirm sends 0, and the last field is 0
					// instead of a stratagem value.
					vPara.AddInt(1);
					vPara.AddInt(0);
					Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_WAR_STRATAGEM, vPara);

				}
				API.UIService.Close<StratagemPanelService>();
				
			}

		}

		private void OnCloseHandler(BubbleEventBase bEvent)
		{
			API.UIService.Close<StratagemPanelService>();
		}
	}
}
