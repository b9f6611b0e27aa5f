/*
 * Carries event notifications. ObjectListenerEvent keeps an ordered list of OnEventDelegate
 * handlers for each EventDefine value. Send wraps the optional VarStore payload in one ObjectEvent
 * and hands it to every handler registered at that moment. EventBase only stores the event kind,
 * and ObjectEvent adds the payload. Send destroys the payload after dispatch, so handlers must not
 * keep it.
 */
using Civilization.Core.Var;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.GameLogic.Delegate;
using System;
using System.Collections.Generic;

namespace Civilization.GameLogic.Event
{
    public class EventBase
    {
        private EventDefine m_eventType;

        public EventBase(EventDefine eventtype)
        {
            m_eventType = eventtype;
        }

        public EventDefine type
        {
            get
            {
                return m_eventType;
            }
        }
    }

    public class ObjectEvent : EventBase
    {
        private VarStore m_data;

        public ObjectEvent(EventDefine type, VarStore data = null)
            : base(type)
        {
            m_data = data;
        }

        public VarStore data { get { return m_data; } }
    }

    /// <summary>
    /// Per-event handler lists. An event ID has a dictionary entry only while at least one handler
    /// is registered for it.
    /// </summary>
    public class ObjectListenerEvent 
    {
        private Dictionary<EventDefine, List<OnEventDelegate>> m_dic = new Dictionary<EventDefine, List<OnEventDelegate>>();

        public ObjectListenerEvent()
        {
        }

        /// <summary>
        /// There is no duplicate check: adding the same delegate twice makes it run twice per Send,
        /// and Remove then needs two calls.
        /// </summary>
        public void Add(EventDefine eventId, OnEventDelegate handler)
        {
            List<OnEventDelegate> list;
            if (m_dic.ContainsKey(eventId))
            {
                list = m_dic[eventId];
                list.Add(handler);
            }
            else
            {
                list = new List<OnEventDelegate>();
                list.Add(handler);
                m_dic[eventId] = list;
            }
        }

        /// <summary>
        /// List.Remove drops only the first matching delegate. The entry is deleted once its list
        /// empties, so ContainsKey stays a reliable test for listeners.
        /// </summary>
        public void Remove(EventDefine eventId, OnEventDelegate handler)
        {
            if (m_dic.ContainsKey(eventId))
            {
                List<OnEventDelegate> list = m_dic[eventId];
                list.Remove(handler);
                if (list.Count == 0)
                {
                    m_dic.Remove(eventId);
                }
            }
        }

        public void Clear(EventDefine eventId)
        {
            if (m_dic.ContainsKey(eventId))
            {
                m_dic.Remove(eventId);
            }
        }

        public void Send(EventDefine eventId,VarStore data = null)
        {
            if (m_dic.ContainsKey(eventId))
            {
                // Copies the handlers first, so handlers that add or remove listeners during
                // dispatch change later sends, not this one.
                List<OnEventDelegate> list, tmpList = new List<OnEventDelegate>();
                list = m_dic[eventId];

                for (int i = 0; i < list.Count; i++)
                {
                    OnEventDelegate handler = list[i];
                    tmpList.Add(handler);
                }
                ObjectEvent e = new ObjectEvent(eventId, data);

                while (tmpList.Count > 0)
                {
                    OnEventDelegate handler = tmpList[0];
                    try
                    {
                        handler(e);
                    }
                    catch (Exception ex)
                    {
                        // Logging and continuing lets the remaining handlers run after one throws.
                        LogHelper.LogError("ObjectListenerEvent::Send ", ex.Message, " EventID = ", eventId.ToString(), " ", ex.StackTrace);
                    }
                    tmpList.RemoveAt(0);
                }
                // The payload is destroyed after every handler has run, even when some threw, so
                // handlers must copy anything they need. With no listeners for the ID, it is not
                // destroyed here.
                if (data != null)
                {
                    data.Destroy();
                }
            }
        }

        /// <summary>
        /// Nulls the dictionary, so any Add, Remove, Clear or Send afterwards throws
        /// NullReferenceException.
        /// </summary>
        public void Destroy()
        {
            m_dic.Clear();
            m_dic = null;
        }
    }
}
