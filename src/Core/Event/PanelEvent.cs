using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.Launch.Event;

namespace Civilization.Core.Event
{
    /// <summary>
    /// A step of a panel's life (98001 loaded, 98002 load failed, 98003 start, 98004 show), raised
    /// by the panel itself with the values it was opened with.
    /// </summary>
    public class PanelEvent : BubbleEvent
    {
        private IPanel m_panel;

        public PanelEvent(int type, IPanel panel, VarStore data)
            : base(type, data)
        {
            m_panel = panel;
        }

        public IPanel panel
        {
            get { return m_panel; }
        }
    }
}
