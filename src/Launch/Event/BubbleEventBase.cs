/*
 * Abstract root of bubble events: holds the int type used as the dispatch key and an empty,
 * overridable Reset hook.
 */
namespace Civilization.Launch.Event
{
    public abstract class BubbleEventBase
    {
        private int m_eventType;
        public BubbleEventBase(int eventtype)
        {
            m_eventType = eventtype;
        }

        public int type
        {
            get { return m_eventType; }
        }

        public virtual void Reset()
        {
        }
    }
}
