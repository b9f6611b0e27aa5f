using Civilization.Core.Var;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// One scrolling broadcast: its text, priority (lower plays first, 0 is a GM broadcast), how
    /// many times it runs and how long one run takes. Finishing a run that is not the last asks
    /// the panel to play it again; Destroy tells the panel it is over.
    /// </summary>
    public class BroadCastInfo : EventDispatcher
    {
        /// <summary>
        /// Event id asking the panel to run the broadcast once more; slot 0 holds the broadcast.
        /// </summary>
        public const int OnPlayAgain = 10002;

        private int mStep = 0;

        public string Content { get; private set; }

        public int Priority { get; private set; }

        public int Count { get; private set; }

        /// <summary>
        /// Seconds one run takes.
        /// </summary>
        public int Timer { get; set; }

        /// <summary>
        /// Runs finished so far.
        /// </summary>
        public int Step
        {
            get { return mStep; }
            set
            {
                mStep = value;
                if (mStep < Count)
                {
                    VarStore varStore = VarStore.CreateVarStore();
                    varStore.AddObject(this);
                    DispatchEvent(new BubbleEvent(OnPlayAgain, varStore));
                }
            }
        }

        public BroadCastInfo(string content, int priority, int count, string timer)
        {
            Content = content;
            Priority = priority;
            Count = count;
            int seconds;
            Timer = int.TryParse(timer, out seconds) ? seconds : 0;
        }

        public override void Destroy()
        {
            DispatchEvent(new BubbleEvent(SystemBroadCastPanel.OnFinish, null));
            base.Destroy();
        }
    }
}
