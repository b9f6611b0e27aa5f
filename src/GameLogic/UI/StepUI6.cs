/*
 * Final deactivation step. Its only button raises StepUI6Event1, which the panel treats as NextUI;
 * since this is the last index, that closes the panel and returns to login.
 */
namespace Civilization.GameLogic.UI
{
    using Civilization.Launch.Event;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI.Extends;

    public class StepUI6 : ISubUI
    {
        public const int StepUI6Event1 = 0x4e21;
        private CButton mNextBtn;

        public StepUI6(GameObject go) : base(go, 0, false, false)
        {
        }

        private void NextBtnClick()
        {
            Civilization.Launch.Event.BubbleEvent bEvent = new Civilization.Launch.Event.BubbleEvent(StepUI6Event1, null);
            base.DispatchEvent(bEvent);
        }

        public override void OnDestroy()
        {
            if (this.mNextBtn != null)
            {
                this.mNextBtn.onClick.RemoveListener(new UnityAction(this.NextBtnClick));
            }
            base.OnDestroy();
        }

        public override void OnStart()
        {
            // If "NextBtn" is missing, the only way out is the panel's close button, which on this
            // step also returns to login.
            this.mNextBtn = base.GetChild<CButton>("NextBtn");
            if (this.mNextBtn != null)
            {
                this.mNextBtn.onClick.AddListener(new UnityAction(this.NextBtnClick));
            }
        }
    }
}
