/*
 * Keeps a badge lit while either of two infantry redif buildings, main or sub, is idle in the
 * given virtual city. Init checks the two recruit records once and subscribes to build-state
 * events, which keep the value current until Destroy removes the handler. A null city skips the
 * record reads in Init.
 */
using ClientNet.VirtualObejct;
using Civilization.GameLogic.Event;
using Civilization.Launch.Event;
using Civilization.Logic.InnerCity;

namespace Civilization.GameLogic.RedPoint
{
	public class InfRedifRedPoint : BaseRedPoint
	{
	    /// <summary>
	    /// Source of recruit records; may be null, and every read checks for that.
	    /// </summary>
	    VirtualCityObject virtualCity;

	    public InfRedifRedPoint(VirtualCityObject cityObject)
	        : base(RedPointType.RED_TYPE_INFREDIF)
	    {
	        this.virtualCity = cityObject;
	    }

	    public override bool Init()
	    {
	        API.Event.Add(EventDefine.OnBuildState_Change, OnBuildStateChange);
	        if (virtualCity != null)
	        {
	            Civilization.GameLogic.ServerData.BuildingRecruitData redifDate =
	            this.virtualCity.GetBuildingRecruitRecord.GetData((int)BuildType.BUILD_TYPE_REDIF_INFANTRY);
	            if (redifDate != null)
	            {
	                Value = redifDate.RecruitEndTime == 0;
	            }
	            // The sub building is read whenever Value is still false after the main check,
	            // including when the main record is missing.
	            if (!this.Value)
	            {
	                Civilization.GameLogic.ServerData.BuildingRecruitData redifDate2 = this.virtualCity.GetBuildingRecruitRecord.GetData((int)BuildType.BUILD_TYPE_SUB_REDIF_INFANTRY);
	                if (null != redifDate2)
	                {
	                    Value = redifDate2.RecruitEndTime == 0;
	                }
	            }
	        }
	      
	        return true;
	    }

	    private void OnBuildStateChange(ObjectEvent oEvent)
	    {
	        if (oEvent != null)
	        {
	            BuildType btype = (BuildType)oEvent.data.GetInt(0);
	            BuildState curSate = (BuildState)oEvent.data.GetInt(1);
	            if (BuildType.BUILD_TYPE_REDIF_INFANTRY == btype || BuildType.BUILD_TYPE_SUB_REDIF_INFANTRY == btype)
	            {
	                // A non-Recruiting state lights the badge at once, while a Recruiting state
	                // defers to the other building. Example: the sub building starts recruiting
	                // while main has RecruitEndTime 0, so idle stays true.
	                bool idle = BuildState.Recruiting != curSate;
	                if (!idle && virtualCity != null)
	                {
	                    BuildType other = BuildType.BUILD_TYPE_REDIF_INFANTRY == btype ? BuildType.BUILD_TYPE_SUB_REDIF_INFANTRY : BuildType.BUILD_TYPE_REDIF_INFANTRY;
	                    Civilization.GameLogic.ServerData.BuildingRecruitData otherData = this.virtualCity.GetBuildingRecruitRecord.GetData((int)other);
	                    // With no city or no record for the other building, idle stays false and
	                    // the badge clears.
	                    idle = otherData != null && otherData.RecruitEndTime == 0;
	                }
	                Value = idle;
	            }

	        }
	    }

	    public override void Destroy()
	    {
	        API.Event.Remove(EventDefine.OnBuildState_Change, OnBuildStateChange);
	        base.Destroy();
	    }
	}
}
