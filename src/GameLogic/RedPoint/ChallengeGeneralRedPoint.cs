/*
 * Mirrors the general challenge flag from ChallengeDataService. It is refreshed on ChallengeFlag
 * changes, once in Init, and on every read of Value.
 */
using Civilization.Core.Var;
using Civilization.Launch.Event;
using Civilization.GameLogic.Service;

namespace Civilization.GameLogic.RedPoint
{
	public class ChallengeGeneralRedPoint : BaseRedPoint
	{
	    public ChallengeGeneralRedPoint() : base(RedPointType.RED_TYPE_CGGENERAL)
	    {
	    }

	    public override bool Value
	    {
	        get
	        {
	            // The setter writes straight to base.Value, so refreshing here does not recurse.
	            UpdateVaule();
	            return base.Value;
	        }
	        protected set
	        {
	            base.Value = value;
	        }
	    }
	    
	    public override bool Init()
	    {
	        API.Role.BindProp("ChallengeFlag", UpdateVaule, false);
	        UpdateVaule();
	        return true;
	    }

	    private void UpdateVaule()
	    {
	        // Unlike the other challenge badges, there is no StateRunning check. Only a null
	        // service leaves Value unchanged.
	        ChallengeDataService dataService = API.DataService.Get<ChallengeDataService>();
	        if (dataService != null)
	        {
	            Value = dataService.HasChallengeFlag(ChallengeType.CHALLENGE_GENERAL);
	        }
	    }

	    public override void Destroy()
	    {
	        API.Role.UnBindProp("ChallengeFlag", UpdateVaule);
	        base.Destroy();
	    }

	}
}
