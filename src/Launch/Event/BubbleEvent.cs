/*
 * Bubble event with an optional VarStore payload, built from either a raw int type or an
 * EventDefine cast to int.
 */
using Civilization.Core.Var;

namespace Civilization.Launch.Event
{
    public class BubbleEvent : BubbleEventBase
    {
        private VarStore m_data = null;
        public BubbleEvent(int type, VarStore data = null)
            : base(type)
        {
            m_data = data;
        }

        public BubbleEvent(EventDefine type, VarStore data = null)
            : this((int)type, data)
        {
        }

        public VarStore data
        {
            get
            {
                return m_data;
            }
        }

        /// <summary>
        /// EventDispatcher calls Reset before each handler, so rewinding Position to 0 lets every
        /// handler read from the start.
        /// </summary>
        public override void Reset()
        {
            if (m_data != null)
            {
                m_data.Position = 0;
            }
        }
    }
}
