/*
 * Steps UTweenAlpha through Engine.Tick frames and checks where its alpha lands. On a
 * RenderTweenAlphaHandler object it reaches the child sprites' colors, and on a plain panel it
 * reaches the CanvasGroup. The Frames collection turns off parallel runs, so no other collection's
 * tests run while these step frames, and each test destroys its objects when done.
 */
using Civilization.GameLogic.UI;
using UnityEngine;
using Xunit;

namespace Civilization.Tests.UI
{
    [CollectionDefinition("Frames", DisableParallelization = true)]
    public class FramesCollection
    {
    }

    /// <summary>
    /// The soldier formation's fade: a UTweenAlpha passes its alpha through the object's
    /// RenderTweenAlphaHandler to the sprites under it, frame by frame.
    /// </summary>
    [Collection("Frames")]
    public class UTweenAlphaTests
    {
        [Fact]
        public void FadeRunsOverFramesIntoTheSpritesThenStopsAndPlaysBack()
        {
            GameObject info = new GameObject("Info");
            SpriteRenderer soldier = new GameObject("Soldier").AddComponent<SpriteRenderer>();
            soldier.transform.SetParent(info.transform, false);
            info.AddComponent<RenderTweenAlphaHandler>();
            UTweenAlpha tween = info.AddComponent<UTweenAlpha>();
            tween.from = 0f;
            tween.to = 1f;
            tween.duration = 0.4f;
            // tweenFactor 0 starts forward play at from, and each 0.1 s tick adds 0.1 / 0.4 = 0.25
            // to the alpha.
            tween.tweenFactor = 0f;
            tween.PlayForward();
            Assert.Equal(0f, soldier.color.a);

            Engine.Tick(0.1f);
            Assert.Equal(0.25f, soldier.color.a, 3);
            Engine.Tick(0.1f);
            Assert.Equal(0.5f, soldier.color.a, 3);
            Assert.True(tween.enabled);

            // A 0.3 s tick goes past the 0.4 s end, so alpha clamps at 1 and the tween disables
            // itself; the following tick changes nothing.
            Engine.Tick(0.3f);
            Assert.Equal(1f, soldier.color.a, 3);
            Assert.False(tween.enabled);
            Engine.Tick(0.1f);
            Assert.Equal(1f, soldier.color.a, 3);

            tween.Cache();
            // Reverse play runs from 1 back to 0 over the same 0.4 s: 0.2 s gives 0.5, and 0.4 s
            // gives 0 and disables the tween.
            tween.PlayReverse();
            Engine.Tick(0.2f);
            Assert.Equal(0.5f, soldier.color.a, 3);
            Engine.Tick(0.2f);
            Assert.Equal(0f, soldier.color.a, 3);
            Assert.False(tween.enabled);
            Object.DestroyImmediate(info);
        }

        [Fact]
        public void PanelFadeGoesToItsCanvasGroupAfterTheDelay()
        {
            GameObject panel = new GameObject("Panel");
            CanvasGroup group = panel.AddComponent<CanvasGroup>();
            UTweenAlpha tween = panel.AddComponent<UTweenAlpha>();
            tween.from = 0f;
            tween.to = 1f;
            tween.duration = 0.2f;
            // The first two 0.1 s ticks use up the 0.2 s delay and leave alpha at 0. The third
            // tick is 0.1 s into the 0.2 s fade, which gives 0.5.
            tween.delay = 0.2f;
            tween.PlayForward();

            Engine.Tick(0.1f);
            Engine.Tick(0.1f);
            Assert.Equal(0f, group.alpha);
            Engine.Tick(0.1f);
            Assert.Equal(0.5f, group.alpha, 3);
            Object.DestroyImmediate(panel);
        }
    }
}
