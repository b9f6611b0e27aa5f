/*
 * Mirrors the new formation challenge flag from ChallengeDataService, reading it once in Init and
 * again on every ChallengeFlag change until Destroy unbinds the handler.
 */
using Civilization.Core.Var;
using Civilization.Launch.Event;
using Civilization.GameLogic.Service;

namespace Civilization.GameLogic.RedPoint
{
	public class ChallengNewFomationRedPoint : BaseRedPoint
	{
	    public ChallengNewFomationRedPoint() : base(RedPointType.RED_TYPE_NEW_FOMATION)
	    {
	    }

	    public override bool Init()
	    {
	        API.Role.BindProp("ChallengeFlag", UpdateVaule, false);
	        UpdateVaule();
	        return true;
	    }

	    private void UpdateVaule()
	    {
	        // If the service is not running or Get returns null, nothing is written and the badge
	        // keeps its last state.
	        if (API.DataService.StateRunning<ChallengeDataService>())
	        {
	            ChallengeDataService dataService = API.DataService.Get<ChallengeDataService>();
	            if (dataService != null)
	            {
	                Value = dataService.HasChallengeFlag(ChallengeType.CHALLENGE_FORMATION_NEW);
	            }
	        }
	    }

	    public override void Destroy()
	    {
	        API.Role.UnBindProp("ChallengeFlag", UpdateVaule);
	        base.Destroy();
	    }

	}
}
