/*
 * Combines a server-pushed flag with GeneralInfoService.HeroRedPoint(), and the badge is lit if
 * either is true. CM_UPDATE_REDPOINT pushes of type 2 update the stored flag from the int at index
 * 3.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Net;
using Civilization.Launch.Event;
using Civilization.GameLogic.Service;

namespace Civilization.GameLogic.RedPoint
{
	/// <summary>
	/// 武将红点
	/// </summary>
	public class HeroRedPoint : BaseRedPoint
	{
	    public HeroRedPoint()
	        : base(RedPointType.RED_TYPE_HERO)
	    {
	    }

	    public override bool Value
	    {
	        get
	        {
	            GeneralInfoService service = API.DataService.Get<GeneralInfoService>();            
	            // Example: a server flag of 0 while the service reports true still shows the
	            // badge; both must be false to clear it.
	            return _value || service.HeroRedPoint();
	        }
	        protected set
	        {
	            _value = value;
	        }
	    }

	    private bool _value;

	    public override bool Init()
	    {
	        API.Recived.RegistCustomCallback((int)Custom_Command.CM_UPDATE_REDPOINT, OnRedPointChangeHanlder);
	        return true;
	    }

	    private void OnRedPointChangeHanlder(VarStore args)
	    {
	        int i = 2;
	        int type = args.GetInt(i++);
	        if (type != 2)
	        {
	            return;
	        }
	        // Only the stored server half changes here; the service half is reread on every get.
	        _value = args.GetInt(i++) == 1;
	    }

	    public override void Destroy()
	    {
	        API.Recived.UnRegistCustomCallback((int)Custom_Command.CM_UPDATE_REDPOINT, OnRedPointChangeHanlder);
	    }
	}
}
