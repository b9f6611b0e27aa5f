/*
 * Keeps a red point on while the shipyard building exists at level 2 or higher. Init subscribes to
 * building-state changes and computes the flag at once. When a change names the shipyard, a
 * 0.7-second timer reruns the same check. Destroy removes the subscription.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.Launch.Event;
using Civilization.Logic.InnerCity;
using ClientNet.VirtualObejct;

namespace Civilization.GameLogic.RedPoint
{
    public class SearborneTradeRedPoint : BaseRedPoint
    {
        public SearborneTradeRedPoint() : base(RedPointType.RED_TYPE_RANK_SEABORNETRADE)
        {
        }

        public override bool Init()
        {
            API.Event.Add(EventDefine.OnBuildState_Change, new GameLogic.Delegate.OnEventDelegate(OnBuildStateChange));
            UpdateVaule();
            return true;
        }

        /// <summary>
        /// Resets to false first, so a missing data service or shipyard record leaves the point
        /// off. For example, a shipyard at level 1 gives false and one at level 2 gives true.
        /// </summary>
        void UpdateVaule()
        {
            Value = false;
            var dataService = API.DataService.Get<MainCityDataService>();
            if (dataService != null)
            {
                SBuildingInfo sBuildingInfo = dataService.GetSBuildingInfo((int) BuildType.BUILD_TYPE_SHIPYARD);
                if (sBuildingInfo != null && sBuildingInfo.mBuildLevel >= 2)
                {
                    Value = true;
                }
            }
        }

        void DelayUpdateValue(VarStore var)
        {
            UpdateVaule();
        }

        void OnBuildStateChange(GameLogic.Event.ObjectEvent oEvent)
        {
            if (oEvent != null)
            {
                var buildType = (BuildType) oEvent.data.GetInt(0);
                var buildState = (BuildState) oEvent.data.GetInt(1);
                // Only shipyard changes trigger a recheck, and other building types are ignored.
                if (buildType == BuildType.BUILD_TYPE_SHIPYARD)
                {
                    // The check runs after a 0.7-second delay rather than inside the event
                    // handler.
                    Helper.Timer.CreateNormalTimer("UpdateVaule", 0.7f, DelayUpdateValue);
                }
            }
        }

        public override void Destroy()
        {
            API.Event.Remove(EventDefine.OnBuildState_Change, new GameLogic.Delegate.OnEventDelegate(OnBuildStateChange));
            base.Destroy();
        }
    }
}
