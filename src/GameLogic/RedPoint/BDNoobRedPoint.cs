/*
 * Lights the badge while the role has a positive BJLevel and BjType and BJIsDrawNewGift is
 * anything but 1. Init binds three role properties to one handler and computes the state once.
 * Destroy unbinds the same names before the base cleanup.
 */
namespace Civilization.GameLogic.RedPoint
{
	public class BDNoobRedPoint : BaseRedPoint
	{
		public BDNoobRedPoint()
			: base(RedPointType.BD_Noob)
		{
		}

		public override bool Init()
		{
			API.Role.BindProp("BJ_IsDrawNewGift", OnPropChange, false);
			API.Role.BindProp("BJ_Level", OnPropChange, false);
			API.Role.BindProp("BJ_Type", OnPropChange, false);
			SetState();
			return true;
		}
	    void OnPropChange()
	    {
	        SetState();
	    }

	    void SetState()
	    {
	        // Example: level 2, type 1 and flag 0 lights the badge; flag 1 with the same level and
	        // type clears it.
	        if (API.Role.BJIsDrawNewGift != 1 && API.Role.BJLevel > 0 && API.Role.BjType > 0)
	        {
	            Value = true;
	        }
	        else
	        {
	            Value = false;
	        }
	    }
	    
		public override void Destroy()
		{
	        API.Role.UnBindProp("BJ_IsDrawNewGift", OnPropChange);
	        API.Role.UnBindProp("BJ_Level", OnPropChange);
	        API.Role.UnBindProp("BJ_Type", OnPropChange);
			base.Destroy();
		}
	}
}
