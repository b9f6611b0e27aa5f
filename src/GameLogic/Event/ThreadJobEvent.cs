using Civilization.Launch.Event;
using Civilization.GameLogic.Tools;

namespace Civilization.GameLogic.Event
{
    /// <summary>
    /// Raised by ThreadPools on the job itself once the job has finished.
    /// </summary>
    public class ThreadJobEvent : BubbleEventBase
    {
        public ThreadJobEvent(int type, ThreadJob job)
            : base(type)
        {
            threadJob = job;
        }

        public ThreadJob threadJob { get; private set; }
    }
}
