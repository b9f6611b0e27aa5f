using Civilization.Launch.Event;

namespace Civilization.Lanuch.Utils
{
    /// <summary>
    /// An event of a fired effect, carrying the effect.
    /// </summary>
    public class EffectInitEvent : BubbleEventBase
    {
        public EffectInit effect { get; private set; }

        public EffectInitEvent(int type, EffectInit effect)
            : base(type)
        {
            this.effect = effect;
        }
    }
}
