/*
 * Sets the era badge from server CM_UPDATE_REDPOINT pushes whose type field is 4, using the int
 * that follows as the on/off flag. Destroy unregisters the callback.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Net;
using Civilization.Launch.Event;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.RedPoint
{
	public class EraRedPoint : BaseRedPoint
	{
	    public EraRedPoint() : base(RedPointType.RED_TYPE_ERA)
	    {
	        
	    }

	    public override bool Init()
	    {
	        API.Recived.RegistCustomCallback((int)Custom_Command.CM_UPDATE_REDPOINT, OnRedPointChangeHanlder);
	        return true;
	    }

	    private void OnRedPointChangeHanlder(VarStore args)
	    {
	        // The type sits at index 2 and the flag at index 3. Any flag other than 1 clears the
	        // badge, and pushes of other types leave it untouched.
	        int i = 2;
	        int type = args.GetInt(i++);
	        if (type != 4)
	        {
	            return;
	        }
	        Value = args.GetInt(i++) == 1;
	    }

	    public override void Destroy()
	    {
	        API.Recived.UnRegistCustomCallback((int)Custom_Command.CM_UPDATE_REDPOINT, OnRedPointChangeHanlder);
	    }
	}
}
