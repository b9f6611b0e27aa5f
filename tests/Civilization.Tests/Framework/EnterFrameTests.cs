/*
 * Tests EnterFrame and LateEnterFrame, which keep functions per owner and call each of them on
 * every Update with an event of their own type. Remove drops all the functions of one owner, and
 * Has reports whether that owner still has any. A removal made during an Update already applies to
 * that pass, while an owner added during the pass first runs on the next Update. Destroy ends all
 * further calls.
 */
using System.Collections.Generic;
using Civilization.GameLogic.Tools;
using Civilization.Launch.Event;
using Xunit;

namespace Civilization.Tests.Framework
{
    public class EnterFrameTests
    {
        [Fact]
        public void AddedFunctionRunsEveryFrameUntilItsOwnerIsRemoved()
        {
            EnterFrame frame = new EnterFrame();
            EventDispatcher owner = new EventDispatcher();
            int calls = 0;
            // Every call receives an event whose type is ENTER_FRAME.
            frame.Add(owner, delegate (BubbleEventBase e) { calls++; Assert.Equal(DispatchEventDefine.ENTER_FRAME, e.type); });

            frame.Update();
            frame.Update();
            Assert.Equal(2, calls);
            Assert.True(frame.Has(owner));

            frame.Remove(owner);
            frame.Update();
            Assert.Equal(2, calls);
            Assert.False(frame.Has(owner));
        }

        [Fact]
        public void RemoveDropsEveryFunctionOfThatOwnerOnly()
        {
            EnterFrame frame = new EnterFrame();
            EventDispatcher main = new EventDispatcher();
            EventDispatcher attack = new EventDispatcher();
            List<string> calls = new List<string>();
            // The owner main has two functions, and one Remove drops both of them while leaving
            // attack's function in place.
            frame.Add(main, delegate { calls.Add("update"); });
            frame.Add(main, delegate { calls.Add("late"); });
            frame.Add(attack, delegate { calls.Add("attack"); });

            frame.Remove(main);
            frame.Update();

            Assert.Equal(new[] { "attack" }, calls);
        }

        [Fact]
        public void ChangesDuringAFrameTakeEffectAtOnce()
        {
            EnterFrame frame = new EnterFrame();
            EventDispatcher first = new EventDispatcher();
            EventDispatcher second = new EventDispatcher();
            EventDispatcher added = new EventDispatcher();
            List<string> calls = new List<string>();
            // The first removes the second before its turn and adds a new owner.
            frame.Add(first, delegate
            {
                calls.Add("first");
                frame.Remove(second);
                if (!frame.Has(added))
                {
                    frame.Add(added, delegate { calls.Add("added"); });
                }
            });
            frame.Add(second, delegate { calls.Add("second"); });

            // In the first pass, second is removed before its turn and is skipped, and added is
            // not called although first has just added it.
            frame.Update();
            Assert.Equal(new[] { "first" }, calls);

            frame.Update();
            // In the second pass, first sees that added is already present and does not add it
            // again, so added runs exactly once.
            Assert.Equal(new[] { "first", "first", "added" }, calls);
        }

        [Fact]
        public void DestroyStopsEverything()
        {
            LateEnterFrame frame = new LateEnterFrame();
            EventDispatcher owner = new EventDispatcher();
            int calls = 0;
            // The late variant sends LATE_ENTER_FRAME instead of ENTER_FRAME.
            frame.Add(owner, delegate (BubbleEventBase e) { calls++; Assert.Equal(DispatchEventDefine.LATE_ENTER_FRAME, e.type); });
            frame.Update();
            // After Destroy, further Updates call nothing, so the count stays at 1.
            frame.Destroy();
            frame.Update();
            Assert.Equal(1, calls);
        }
    }
}
