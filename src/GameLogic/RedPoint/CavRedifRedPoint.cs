/*
 * Keeps a badge lit while either of two cavalry redif buildings, main or sub, is idle in the given
 * virtual city. Init reads both buildings' recruit records once, and afterwards build-state events
 * keep the value current. Destroy removes the event handler.
 */
using ClientNet.VirtualObejct;
using Civilization.GameLogic.Event;
using Civilization.Launch.Event;
using Civilization.GameLogic.ServerData;
using Civilization.Core.Var;
using Civilization.Logic.InnerCity;

namespace Civilization.GameLogic.RedPoint
{
	public class CavRedifRedPoint : BaseRedPoint {

	    /// <summary>
	    /// Supplies the recruit record read by Init and by the event handler, and is held for the
	    /// badge's lifetime.
	    /// </summary>
	    VirtualCityObject virtualCity;

	    public CavRedifRedPoint(VirtualCityObject cityObject)
	        : base(RedPointType.RED_TYPE_CAVREDIF)
	    {
	        this.virtualCity = cityObject;
	    }

	    public override bool Init()
	    {
	        API.Event.Add(EventDefine.OnBuildState_Change, OnBuildStateChange);

	        // A missing record leaves Value at whatever the base class holds.
	        BuildingRecruitData redifDate = this.virtualCity.GetBuildingRecruitRecord.GetData((int)BuildType.BUILD_TYPE_REDIF_CAVALRY);
	        if (redifDate != null)
	        {
	            Value = redifDate.RecruitEndTime == 0;
	        }
	        // The sub building is checked only when the main one is not idle. Example: main
	        // RecruitEndTime 500 gives false, then sub RecruitEndTime 0 sets true.
	        if (!this.Value)
	        {
	            BuildingRecruitData redifDate2 = this.virtualCity.GetBuildingRecruitRecord.GetData((int)BuildType.BUILD_TYPE_SUB_REDIF_CAVALRY);
	            if (null != redifDate2) 
	            {
	                Value = redifDate2.RecruitEndTime == 0;
	            }
	        }
	        return true;
	    }

	    private void OnBuildStateChange(ObjectEvent oEvent)
	    {
	        if (oEvent != null)
	        {
	            // Event data carries the building type at index 0 and its new state at index 1.
	            BuildType btype = (BuildType)oEvent.data.GetInt(0);
	            BuildState curSate = (BuildState)oEvent.data.GetInt(1);
	            if (BuildType.BUILD_TYPE_REDIF_CAVALRY == btype || BuildType.BUILD_TYPE_SUB_REDIF_CAVALRY == btype)
	            {
	                // If one building starts recruiting, the badge stays lit while the other
	                // building is still idle.
	                if (BuildState.Recruiting != curSate)
	                {
	                    Value = true;
	                }
	                else
	                {
	                    BuildType otherType = BuildType.BUILD_TYPE_REDIF_CAVALRY == btype ? BuildType.BUILD_TYPE_SUB_REDIF_CAVALRY : BuildType.BUILD_TYPE_REDIF_CAVALRY;
	                    BuildingRecruitData otherData = this.virtualCity.GetBuildingRecruitRecord.GetData((int)otherType);
	                    // A missing record for the other building counts as not idle.
	                    Value = otherData != null && otherData.RecruitEndTime == 0;
	                }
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
