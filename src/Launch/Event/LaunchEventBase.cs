/*
 * Event objects for the launch channel: LaunchEventBase fixes a LaunchEventDefine type at
 * construction, and LaunchObjectEvent adds an optional VarStore payload.
 * LaunchObjectEventListener.Send calls Destroy on that payload once its handlers return.
 */
using Civilization.Core.Event;
using Civilization.Core.Var;

namespace Civilization.Launch.Event
{
    public class LaunchEventBase
    {
        private LaunchEventDefine m_eventType;
        public LaunchEventBase(LaunchEventDefine eventtype)
        {
            m_eventType = eventtype;
        }

        public LaunchEventDefine type
        {
            get { return m_eventType; }
        }
    }
    
    public class LaunchObjectEvent: LaunchEventBase
    {

        private VarStore m_data = null;
        public LaunchObjectEvent(LaunchEventDefine type, VarStore data = null) : base(type)
        {
            m_data = data;
        }

        public VarStore data
        {
            get
            {
                return m_data;
            }
        }
        
        
    }
}
