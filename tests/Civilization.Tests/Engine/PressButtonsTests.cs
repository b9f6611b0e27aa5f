/*
 * Drives the prefab press buttons through pointer events. A player "click" is expected to give
 * CPressButton a press, a release and then a click, in that order. CPressTimeButton is held
 * instead by sending pointerDown and pointerUp directly, with engine ticks between them, so its
 * hold event can fire only once the delay has passed. The Frames collection keeps these ticks from
 * running alongside other tests that tick the engine.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI.Extends;
using Xunit;

namespace Civilization.Tests.EngineAttached
{
    /// <summary>
    /// The press buttons of the prefabs, driven by the pointer events the input module sends: a tap
    /// through the Player's click, and a held press as separate down and up events with frames
    /// between them.
    /// </summary>
    [Collection("Frames")]
    public class PressButtonsTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own host; its output
        /// goes to a StringWriter that no test reads.
        /// </summary>
        private readonly PlayerHost mPlayer = new PlayerHost(new StringWriter());

        private static PointerEventData Pointer()
        {
            // Builds fresh left-button pointer data on the current event system, in the form the
            // down and up handlers receive for a real press.
            return new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
        }

        [Fact]
        public void PressButtonReportsPressAndReleaseAndStillClicks()
        {
            // The icon sits under the panel so that the player command can address it by the path
            // PressPanel/SkillIcon.
            GameObject panel = new GameObject("PressPanel", typeof(RectTransform));
            GameObject icon = new GameObject("SkillIcon", typeof(RectTransform));
            icon.transform.SetParent(panel.transform, false);
            CPressButton button = icon.AddComponent<CPressButton>();
            List<string> seen = new List<string>();
            // onPress passes true on the press and false on the release; both are recorded as
            // strings so the order can be checked against the click.
            button.onPress.AddListener(down => seen.Add(down ? "down" : "up"));
            button.onClick.AddListener(() => seen.Add("click"));

            mPlayer.Execute("click PressPanel/SkillIcon");

            Assert.Equal(new[] { "down", "up", "click" }, seen);
            Object.DestroyImmediate(panel);
        }

        [Fact]
        public void PressTimeButtonFiresTheHoldOnceAfterTheDelay()
        {
            GameObject panel = new GameObject("TimePanel", typeof(RectTransform));
            GameObject add = new GameObject("BtnAdd", typeof(RectTransform));
            add.transform.SetParent(panel.transform, false);
            CPressTimeButton button = add.AddComponent<CPressTimeButton>();
            button.delay = 0.2f;
            List<string> seen = new List<string>();
            button.onClickDown.AddListener(() => seen.Add("down"));
            button.onPress.AddListener(() => seen.Add("hold"));
            button.onCUp.AddListener(() => seen.Add("up"));

            // A click releases before any tick runs, so ten ticks of 0.05 s (0.5 s in all) still
            // show no hold.
            mPlayer.Execute("click TimePanel/BtnAdd");
            for (int i = 0; i < 10; i++)
                UnityEngine.Engine.Tick(0.05f);
            Assert.Equal(new[] { "down", "up" }, seen);

            seen.Clear();
            // From here the down is sent alone, so the button stays held across the ticks that
            // follow.
            ExecuteEvents.Execute(add, Pointer(), ExecuteEvents.pointerDownHandler);
            // Three ticks are 0.15 s, which is under the 0.2 s delay, so only the down is seen.
            for (int i = 0; i < 3; i++)
                UnityEngine.Engine.Tick(0.05f);
            Assert.Equal(new[] { "down" }, seen);
            // Twenty more ticks bring the hold to 1.15 s, yet exactly one hold is expected, not
            // one for every 0.2 s.
            for (int i = 0; i < 20; i++)
                UnityEngine.Engine.Tick(0.05f);
            Assert.Equal(new[] { "down", "hold" }, seen);
            // The release is reported during the handler call itself, with no tick needed.
            ExecuteEvents.Execute(add, Pointer(), ExecuteEvents.pointerUpHandler);
            Assert.Equal(new[] { "down", "hold", "up" }, seen);
            Object.DestroyImmediate(panel);
        }
    }
}
