using System;
using UnityEngine.Events;

namespace UnityEngine.UI.Extends
{
    /// <summary>
    /// A ToggleGroup of CToggles: one toggle on switches the others off, and every change, on or
    /// off, is reported with the toggle through OnNotifyToggleOnEvent.
    /// </summary>
    [AddComponentMenu("UI/Extends/CToggleGroup", 32)]
    public class CToggleGroup : ToggleGroup
    {
        [Serializable]
        public class NotifyToggleOnEvent : UnityEvent<CToggle> { }

        private NotifyToggleOnEvent m_OnNotifyToggleOnEvent = new NotifyToggleOnEvent();

        public NotifyToggleOnEvent OnNotifyToggleOnEvent
        {
            get { return m_OnNotifyToggleOnEvent; }
        }

        internal void OnToggleChanged(CToggle toggle)
        {
            if (toggle.isOn)
            {
                CToggle[] toggles = GetToggles();
                for (int i = 0; i < toggles.Length; i++)
                {
                    if (toggles[i] != toggle && toggles[i].isOn)
                    {
                        toggles[i].isOn = false;
                    }
                }
            }
            m_OnNotifyToggleOnEvent.Invoke(toggle);
        }

        /// <summary>
        /// Switches on the toggle with this index; no toggle has it, nothing changes.
        /// </summary>
        public void SelectedIndex(int index)
        {
            CToggle[] toggles = GetToggles();
            for (int i = 0; i < toggles.Length; i++)
            {
                if (toggles[i].ToggleIndex == index)
                {
                    toggles[i].isOn = true;
                    return;
                }
            }
        }

        /// <summary>
        /// The index of the toggle that is on, or -1 when none is.
        /// </summary>
        public int GetSelectedIndex()
        {
            CToggle[] toggles = GetToggles();
            for (int i = 0; i < toggles.Length; i++)
            {
                if (toggles[i].isOn)
                {
                    return toggles[i].ToggleIndex;
                }
            }
            return -1;
        }

        private CToggle[] GetToggles()
        {
            return Array.FindAll(GetComponentsInChildren<CToggle>(true), t => t.group == this);
        }
    }
}
