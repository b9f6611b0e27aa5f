using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;
#if UGUIEXTEND
namespace UnityEngine.UI.Extends
{
    [AddComponentMenu("UI/Extends/CPressButton")]
    public class CPressButton : Button
    {
        [Serializable]
        public class ButtonPressedEvent : UnityEvent<bool> { }

        public CPressButton() { }

        private ButtonPressedEvent m_onPress = new ButtonPressedEvent();

        /// <summary>
        /// Callback executed when the Button is pressed.
        /// </summary>
        public ButtonPressedEvent onPress
        {
            get
            {
                return m_onPress;
            }
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            if(onPress != null && IsActive() && IsInteractable()){
                onPress.Invoke(true);
            }
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
            if(onPress != null){
                onPress.Invoke(false);
            }
        }
    }
}
#endif
