/*
 * Updates the gift refresh badge and its count from server CM_UPDATE_REDPOINT pushes of type 8,
 * until Destroy unregisters the callback.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Net;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.RedPoint
{
	/// <summary>
	/// 红色礼包刷新红点
	/// </summary>
	public class HongBaoRedPoint : BaseRedPoint
	{
	    public HongBaoRedPoint()
	        : base(RedPointType.RED_TYPE_HBGIFT)
	    {
	    }

	    public override bool Init()
	    {
	        API.Recived.RegistCustomCallback((int)Custom_Command.CM_UPDATE_REDPOINT, OnRedPointChangeHanlder);
	        return true;
	    }

	    private void OnRedPointChangeHanlder(VarStore args)
	    {
	        // The type sits at index 2, the on/off flag at 3 (1 lights the badge) and the count at
	        // 4, which goes into RedNum. Flag and count are stored as sent, independently of each
	        // other.
	        int i = 2;
	        int type = args.GetInt(i++);
	        if (type != 8)
	        {
	            return;
	        }
	        Value = args.GetInt(i++) == 1;
	        RedNum = args.GetInt(i++);
	    }

	    public override void Destroy()
	    {
	        API.Recived.UnRegistCustomCallback((int)Custom_Command.CM_UPDATE_REDPOINT, OnRedPointChangeHanlder);
	    }
	}
}
