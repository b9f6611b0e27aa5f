/*
 * Handles server CM_UPDATE_REDPOINT pushes of type 0 for the alliance badge. It then passes the
 * result to the alliance panel when that service is running, broadcasts it as OnRedPointChange and
 * sends CM_ASK_SHOW_REDPOINT back to the server.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Service;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.RedPoint
{
	/// <summary>
	/// 联盟红点
	/// </summary>
	public class GuildRedPoint : BaseRedPoint
	{
		public GuildRedPoint()
			: base(RedPointType.RED_TYPE_GUILD)
		{
		}

		public override bool Init()
		{
			API.Recived.RegistCustomCallback((int)Custom_Command.CM_UPDATE_REDPOINT, OnRedPointChangeHanlder);
			return true;
		}

		private void OnRedPointChangeHanlder(VarStore args)
		{
			int i = 2;
			int notifyType = args.GetInt(i++);
			if (notifyType != 0)
			{
				return;
			}
			// After the type at index 2, the notify subtype sits at index 3 and the flag at index
			// 4. A flag of 1 lights the badge.
			S2C_ALI_NOITIFY_TYPE commandType = (S2C_ALI_NOITIFY_TYPE)args.GetInt(i++);
			Value = args.GetInt(i++) == 1;

			if (API.UIService.StateRunning<AlliancePanelService>())
			{
				AlliancePanelService service = API.UIService.Get<AlliancePanelService>();
				if (service != null)
				{
					// Value is assigned first, so the panel and the broadcast below both get the
					// new state.
					service.UpdateMemberRedPoint(commandType, Value);
				}
			}

			VarStore var = VarStore.CreateVarStore();
			var.AddInt((int)RedPointType.RED_TYPE_GUILD);
			var.AddBool(Value);
			API.Event.Send(EventDefine.OnRedPointChange, var);

			VarStore request = VarStore.CreateVarStore();
			request.AddInt(9);//请求建筑红点更新
			Helper.Net.SendCustom((int)Custom_Command.CM_ASK_SHOW_REDPOINT, request);
		}

		public override void Destroy()
		{
			API.Recived.UnRegistCustomCallback((int)Custom_Command.CM_UPDATE_REDPOINT, OnRedPointChangeHanlder);
		}
	}
}
