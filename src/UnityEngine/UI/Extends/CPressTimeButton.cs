/*
 * Turns raw pointer input into three events. onClickDown fires on pointer down; onPress fires once
 * per hold, from Update, after the pointer stays down longer than delay seconds; onCUp fires on
 * release. isDown, lastIsDownTime and doPressEvent carry the hold between these calls.
 */
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extends
{
    public class CPressTimeButton : MonoBehaviour , IPointerDownHandler , IPointerUpHandler
    {
        public class ClickEvent : UnityEvent { }
        public class PressEvent : UnityEvent { }
        public class ClickUpEvent : UnityEvent { }

        private ClickEvent m_onClickDown = new ClickEvent();

        /// <summary>
        /// Callback executed when the Button is pressed.
        /// </summary>
        public ClickEvent onClickDown
        {
            get
            {
                return m_onClickDown;
            }
            set
            {
                m_onClickDown = value;
            }
        }

        private PressEvent m_onPress = new PressEvent();

        /// <summary>
        /// Callback executed when the Button has been held longer than the delay.
        /// </summary>
        public PressEvent onPress
        {
            get
            {
                return m_onPress;
            }
            set
            {
                m_onPress = value;
            }
        }

        private ClickUpEvent m_onCUp = new ClickUpEvent();

        /// <summary>
        /// Callback executed when the Button is released.
        /// </summary>
        public ClickUpEvent onCUp
        {
            get
            {
                return m_onCUp;
            }
            set
            {
                m_onCUp = value;
            }
        }

        private bool isDown;
        private bool doPressEvent;
        private float lastIsDownTime;
        public float delay = 0.2f;

        private void Update()
        {
            // The comparison is strict and checked once per frame. With delay 0.2 and a press at
            // t=1.0, onPress fires on the first frame after t=1.2. doPressEvent then blocks
            // repeats until pointer up resets it.
            if (isDown && Time.time - lastIsDownTime >delay)
            {
                if (!doPressEvent)
                {
                    lastIsDownTime = Time.time;
                    doPressEvent = true;
                    m_onPress.Invoke();
                }
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            isDown = true;
            lastIsDownTime = Time.time;
            m_onClickDown.Invoke();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            isDown = false;
            doPressEvent = false;
            onCUp.Invoke();
        }

        /// <summary>
        /// Ends the hold and re-arms onPress without raising onCUp.
        /// </summary>
        public void OnPointerExit(PointerEventData eventData)
        {
            isDown = false;
            if (doPressEvent == true)
            {
                doPressEvent = false;
            }
        }
    }
}
