using Civilization.Core.Helpers;
using Civilization.Core.Timer;
using Civilization.Core.Var;

namespace Civilization.GameLogic
{
    /// <summary>
    /// Runs a callback once after the given seconds, with the store handed in, on a one-shot timer
    /// of its own.
    /// </summary>
    public class Delay
    {
        private static Delay mInstance;
        public static Delay Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new Delay();
                }
                return mInstance;
            }
        }

        private int mNextId;

        public bool AddDelay(float fDelay, OnTimerEvent onEvent, VarStore varStore = null)
        {
            return Helper.Timer.CreateNormalTimer("Delay" + (++mNextId), fDelay, onEvent, varStore);
        }
    }
}
