/*
 * Turns clicks on the Button of this object into a bubble event with no data, hooking it in
 * OnStart and unhooking it in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// The chat button of the main panel; a click is passed on to the owner as ClickEventId.
    /// </summary>
    public class MainPanelChat : ISubUI
    {
        public const int ClickEventId = 299;

        private Button mButton;

        public MainPanelChat(GameObject go) : base(go)
        {
        }

        public override void OnStart()
        {
            mButton = GetComponent<Button>();
            // Without a Button on this object no listener is added, so the part never raises its
            // event.
            if (mButton != null)
            {
                mButton.onClick.AddListener(OnClickChat);
            }
            base.OnStart();
        }

        private void OnClickChat()
        {
            DispatchEvent(new BubbleEvent(ClickEventId, null));
        }

        public override void OnDestroy()
        {
            if (mButton != null)
            {
                mButton.onClick.RemoveListener(OnClickChat);
                // Clearing the field makes a repeated OnDestroy skip the removal.
                mButton = null;
            }
            base.OnDestroy();
        }
    }
}
