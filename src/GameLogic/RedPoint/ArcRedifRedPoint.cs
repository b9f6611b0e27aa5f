/*
 * Lights a badge when either archer recruiting building, the main or the sub one, is idle, judged
 * by a RecruitEndTime of zero. Init sets the first value from the city's recruit records and
 * subscribes to building state changes. Destroy removes that subscription.
 */
using ClientNet.VirtualObejct;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.ServerData;
using Civilization.Logic.InnerCity;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.RedPoint
{
    public class ArcRedifRedPoint : BaseRedPoint
    {
        private VirtualCityObject virtualCity;
        public ArcRedifRedPoint(VirtualCityObject cityObject) : base(RedPointType.ED_TYPE_ARCREDIF)
        {
            virtualCity = cityObject;
        }

        public override bool Init()
        {
            API.Event.Add(EventDefine.OnBuildState_Change, OnBuildStateChange);
            // The main building is checked first, and the sub building only when the badge is
            // still off, so either idle building is enough.
            BuildingRecruitData Data = virtualCity.GetBuildingRecruitRecord.GetData((int)BuildType.BUILD_TYPE_REDIF_ARCHER);
            if (Data != null)
            {
                Value = (Data.RecruitEndTime == 0);

            }
            if(!Value)
            {
                BuildingRecruitData dataDeputy = virtualCity.GetBuildingRecruitRecord.GetData((int)BuildType.BUILD_TYPE_SUB_REDIF_ARCHER);
                if (dataDeputy != null)
                 Value = (dataDeputy.RecruitEndTime == 0);
            }

            return true;
        }
        void OnBuildStateChange(ObjectEvent oEvent)
        {
            if (oEvent != null)
            {
                // Event data holds the building type at 0 and its new state at 1; events for other
                // building types leave the badge unchanged.
                BuildType type = (BuildType)oEvent.data.GetInt(0);
                BuildState state = (BuildState)oEvent.data.GetInt(1);

                if (type == BuildType.BUILD_TYPE_REDIF_ARCHER || type == BuildType.BUILD_TYPE_SUB_REDIF_ARCHER)
                {
                    // A recruiting building leaves the badge lit while the other building is idle.
                    bool idle = (state != BuildState.Recruiting);
                    if (!idle)
                    {
                        BuildType other = type == BuildType.BUILD_TYPE_REDIF_ARCHER ? BuildType.BUILD_TYPE_SUB_REDIF_ARCHER : BuildType.BUILD_TYPE_REDIF_ARCHER;
                        BuildingRecruitData otherData = virtualCity.GetBuildingRecruitRecord.GetData((int)other);
                        // A missing record for the other building counts as busy, so the badge
                        // goes off.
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
