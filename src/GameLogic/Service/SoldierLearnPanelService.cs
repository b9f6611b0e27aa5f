/*
 * Runs the soldier learn panel. Start asks HeroSoldierDataService to query all hero soldier
 * records, then shows the panel and hooks its close, learn and switch events. Learn and switch
 * each send a hero-cultivate custom message made of a leading int code and the panel's event data,
 * then close the service. Learn also schedules a follow-up cultivate request 0.3 seconds later.
 * Stop unhooks all three listeners and hides the panel.
 */
namespace Civilization.GameLogic.Service
{	
	using Civilization.Launch.Delegate;
	using Civilization.Launch.Event;
	using Civilization.Core.Var;
	using Civilization.Core.Event;
	using Civilization.Core.Helpers;
	using Civilization.GameLogic.UI;
	using Civilization.Core.Net;
	using Civilization.Core.Timer;
	using Civilization.GameLogic.Delegate;

	public class SoldierLearnPanelService : BaseService
	{	
		//! 学习类型
		public enum LearnType:int
		{
			Learn=0,
			Switch=1,
		}

		private SoldierLearnPanel mPanel = null;

		public SoldierLearnPanelService()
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
				HeroSoldierDataService heroSoldierDataServ = API.DataService.Get<HeroSoldierDataService>();
				if (heroSoldierDataServ!=null)
				{
					// The query is issued before the panel is shown; if the data service is not
					// found, the panel still opens.
					heroSoldierDataServ.QueryAllHeroSoldiersRecordData(true);
				}	
				mPanel = Helper.GUI.ShowPanel<SoldierLearnPanel>(varStore);
				mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
				mPanel.AddEventListener(SoldierLearnPanel.OnClickLearnH, OnClickLearnHandler);
				mPanel.AddEventListener(SoldierLearnPanel.OnClickSwitchH, OnClickSwitchHandler);
				return true;
			}

			return false;
		}

		public override bool Stop()
		{
			if (base.Stop())
			{
				mPanel.RemoveEventListener(SoldierLearnPanel.OnClickLearnH, OnClickLearnHandler);
				mPanel.RemoveEventListener(SoldierLearnPanel.OnClickSwitchH, OnClickSwitchHandler);
				mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
				Helper.GUI.HidePanel<SoldierLearnPanel>();
				mPanel = null;
				return true;
			}

			return false;
		}

		public override bool Destroy()
		{
			if (base.Destroy())
			{   
				Helper.GUI.DestroyPanel<SoldierLearnPanel>();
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

		
		//点击学习
		private void OnClickLearnHandler(BubbleEventBase bEvent)
		{
			//! 发送学习协议
			UIEvent evt = bEvent as UIEvent;
			if (evt != null && evt.data!=null)
			{
				VarStore vPara = VarStore.CreateVarStore();
                vPara.AddInt(12);
                // The panel's values are appended after the leading code, so their order is the
                // order the panel packed.
                vPara.Append(evt.data);
                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_HERO_CULTIVATE, vPara);
				
				// After 0.3 seconds the timer passes the same event data to
				// DelayRequestSoldierInfo, which reads its first value as a string, so the learn
				// payload must start with a string.
				Helper.Timer.CreateNormalTimer("RequestSoldierInfo", 0.3f, DelayRequestSoldierInfo, evt.data);
			}

			// Closes even when the event carried no data, in which case nothing is sent.
			API.UIService.Close<SoldierLearnPanelService>();
		}

		private void DelayRequestSoldierInfo(VarStore pVar)
		{
			VarStore vPara = VarStore.CreateVarStore();
			vPara.AddInt(6);
			// The follow-up request carries only a different leading code and that first string.
			vPara.AddString(pVar.GetString(0));
			Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_HERO_CULTIVATE, vPara);
		}
		
		//点击切换
		private void OnClickSwitchHandler(BubbleEventBase bEvent)
		{   
			//! 发送切换协议
			UIEvent evt = bEvent as UIEvent;
			if (evt != null && evt.data!=null)
			{
				VarStore vPara = VarStore.CreateVarStore();
                // Same layout as learn but with a different leading code and no follow-up request.
                vPara.AddInt(13);
                vPara.Append(evt.data);
                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_HERO_CULTIVATE, vPara);
			}

			API.UIService.Close<SoldierLearnPanelService>();

		}


		private void OnCloseHandler(BubbleEventBase bEvent)
		{
			API.UIService.Close<SoldierLearnPanelService>();
		}
	}
}
