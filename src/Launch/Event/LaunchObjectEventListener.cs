/*
 * A lazily created singleton that maps each LaunchEventDefine to a handler list and broadcasts
 * LaunchObjectEvents to those handlers. Send snapshots the list, wraps the optional VarStore in
 * one event shared by all handlers, and calls them in registration order. It logs and swallows
 * each handler's exception, so a failing handler does not stop the rest. After the handlers run,
 * the payload is destroyed, so a sender gives up the VarStore it passes. Destroy must be the last
 * call: it leaves the table null while Ins keeps returning the same instance.
 */
using System;
using System.Collections.Generic;
using Civilization.Core.Event;
using Civilization.Launch.Helpers;
using Civilization.Core.Var;

namespace Civilization.Launch.Event
{
    public class LaunchObjectEventListener
    {
        public static LaunchObjectEventListener _ins;

        private Dictionary<LaunchEventDefine, List<OnLaunchEventDelegate>> m_dic =
            new Dictionary<LaunchEventDefine, List<OnLaunchEventDelegate>>();

        private LaunchObjectEventListener()
        {
        }

        public static LaunchObjectEventListener Ins
        {
            get
            {
                if (_ins == null)
                {
                    _ins = new LaunchObjectEventListener();
                }
                return _ins;
            }
        }

        public void Add(LaunchEventDefine eventId, OnLaunchEventDelegate handler)
        {
            List<OnLaunchEventDelegate> temp = null;

            if (m_dic.ContainsKey(eventId))
            {
                temp = m_dic[eventId];
                // Duplicates are not filtered: adding one handler twice makes Send call it twice,
                // and Remove drops only one copy.
                temp.Add(handler);
            }
            else
            {
                temp = new List<OnLaunchEventDelegate>();
                temp.Add(handler);
                m_dic[eventId] = temp;
            }
        }

        public void Remove(LaunchEventDefine eventId, OnLaunchEventDelegate handler)
        {
            if (m_dic.ContainsKey(eventId))
            {
                List<OnLaunchEventDelegate> sEventList = m_dic[eventId];
                sEventList.Remove(handler);
                // Empty lists are removed, so a key present in the table always has at least one
                // handler.
                if(sEventList.Count == 0)
                {
                    m_dic.Remove(eventId);
                }
            }
        }

        public void Clear(LaunchEventDefine eventId)
        {
            if (m_dic.ContainsKey(eventId))
            {
                m_dic.Remove(eventId);
            }
        }

        public void Send(LaunchEventDefine eventId, VarStore data = null)
        {
            List<OnLaunchEventDelegate> temp = null;
            if (m_dic.ContainsKey(eventId))
            {
                // Copying first means handlers that call Add or Remove during Send do not change
                // who is called in this pass.
                List<OnLaunchEventDelegate> vArray = new List<OnLaunchEventDelegate>();
                temp = m_dic[eventId];
                for (int i = 0; i < temp.Count; i++)
                {
                    OnLaunchEventDelegate hander = temp[i];
                    vArray.Add(hander);
                }
                LaunchObjectEvent oEvent = new LaunchObjectEvent(eventId, data);
                while (vArray.Count > 0)
                {
                    OnLaunchEventDelegate hander = vArray[0];
                    try
                    {
                        hander(oEvent);
                    }
                    catch (System.Exception e)
                    {
                        LogHelper.LogError("LaunchLaunchObjectEventListener::Send ", e.Message, " EventID = ", eventId.ToString(), " ", e.StackTrace);
                    }
                    vArray.RemoveAt(0);
                }

                // The payload is destroyed only when a list exists for eventId; with no listeners
                // the caller still holds it.
                if(data != null)
                {
                    data.Destroy();
                }
            }
            else
            {
                // do nothing.
            }
        }

        public void Destroy()
        {
            m_dic.Clear();
            m_dic = null;
        }
        
        public delegate void OnLaunchEventDelegate(LaunchObjectEvent oEvent);
    }
}
