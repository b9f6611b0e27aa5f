/*
 * Mirrors the role's GeneralRewardStatus onto the badge. Init copies it before binding the
 * property, and each change copies it again until Destroy unbinds the handler.
 */
using Civilization.GameLogic.Service;

namespace Civilization.GameLogic.RedPoint
{
	public class ChallengeRedPoint : BaseRedPoint
	{
		public ChallengeRedPoint()
			: base(RedPointType.RED_TYPE_CHALLENGEREDPOINT)
		{
		}

		public override bool Init()
		{
	        Value = API.Role.GeneralRewardStatus;
	        API.Role.BindProp("GeneralRewardStatus", OnGeneralAwardChange, false);
			return true;
		}

	    void OnGeneralAwardChange()
	    {
	        Value = API.Role.GeneralRewardStatus;
	    }

		public override void Destroy()
		{
	        API.Role.UnBindProp("GeneralRewardStatus", OnGeneralAwardChange);
	    }
	}
}
