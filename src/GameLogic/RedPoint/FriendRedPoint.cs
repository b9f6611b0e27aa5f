/*
 * Sets the friend badge from FriendApplyRecord_Change events, taking the bool at index 0 of the
 * event data, until Destroy removes the handler.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Event;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.RedPoint
{
	/// <summary>
	/// 好友审核红点
	/// </summary>
	public class FriendRedPoint : BaseRedPoint
	{
		public FriendRedPoint()
			: base(RedPointType.RED_TYPE_FRIEND)
		{
		}

		public override bool Init()
		{
			API.Event.Add(EventDefine.FriendApplyRecord_Change,OnRedPointChangeHanlder);
			return true;
		}

		private void OnRedPointChangeHanlder(ObjectEvent oEvent)
		{
			if (oEvent != null && oEvent.data != null)
			{
				Value = oEvent.data.GetBool(0);
	            // Rebroadcasts the same flag as an OnRedPointChange event tagged with
	            // RED_TYPE_FRIEND, so listeners of that event also see it.
	            VarStore args = VarStore.CreateVarStore();
	            args.AddInt((int)RedPointType.RED_TYPE_FRIEND);
	            args.AddBool(oEvent.data.GetBool(0));
	            API.Event.Send(EventDefine.OnRedPointChange, args);
			}
		}

		public override void Destroy()
		{
			API.Event.Remove(EventDefine.FriendApplyRecord_Change,OnRedPointChangeHanlder);
		}
	}
}
