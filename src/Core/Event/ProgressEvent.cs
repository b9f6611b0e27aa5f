using Civilization.GameLogic.LoadUtils;
using Civilization.Launch.Event;

namespace Civilization.Core.Event
{
    /// <summary>
    /// Progress, completion or failure of a loader: the share done so far and the loader.
    /// </summary>
    public class ProgressEvent : BubbleEventBase
    {
        public float progress;
        public BaseLoader target;

        public ProgressEvent(int type, float progress, BaseLoader target)
            : base(type)
        {
            this.progress = progress;
            this.target = target;
        }
    }
}
