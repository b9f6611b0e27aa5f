using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Var;

namespace Civilization.GameLogic.Utils
{
    /// <summary>
    /// Calls the target's DelayDestroy once the given seconds have passed after Start, unless Reset
    /// or Destroy comes first or the target is already destroyed. Start while counting begins the
    /// count again.
    /// </summary>
    public class ServiceDelayAction
    {
        private static int mNextId;

        private IDelayDestroy mTarget;
        private float mDelay;
        private string mTimerName;

        public ServiceDelayAction(IDelayDestroy target, float delay)
        {
            mTarget = target;
            mDelay = delay;
            mTimerName = "ServiceDelayAction" + (++mNextId);
        }

        public void Start()
        {
            Reset();
            if (mTarget != null)
            {
                Helper.Timer.CreateNormalTimer(mTimerName, mDelay, OnDelayEnd);
            }
        }

        public void Reset()
        {
            if (Helper.Timer != null && Helper.Timer.IsHaveTimer(mTimerName))
            {
                Helper.Timer.DestroyTimer(mTimerName);
            }
        }

        public void Destroy()
        {
            Reset();
            mTarget = null;
        }

        private void OnDelayEnd(VarStore varStore)
        {
            if (mTarget != null && !mTarget.Destroied)
            {
                mTarget.DelayDestroy();
            }
        }
    }
}
