/*
 * Tests NextFrame, which runs a function once after a given number of Updates, optionally passing
 * a VarStore to it. A count below 1 runs on the first Update. Remove cancels every pending
 * scheduling of a function. A function that removes itself while due still runs for each of its
 * schedulings due in that Update, and a function scheduled from inside an Update waits for a later
 * one.
 */
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Tools;
using Xunit;

namespace Civilization.Tests.Framework
{
    public class NextFrameTests
    {
        [Theory]
        [InlineData(1, 1)]
        [InlineData(5, 5)]
        [InlineData(0, 1)]
        [InlineData(-3, 1)]
        public void FunctionRunsOnceOnTheGivenFrame(int frames, int expectedFrame)
        {
            NextFrame next = new NextFrame();
            List<int> ranAt = new List<int>();
            int frame = 0;
            // The delegate captures the loop variable, so it records the number of the Update it
            // ran in.
            next.Add(frames, delegate { ranAt.Add(frame); });

            // Eight Updates, numbered 1 to 8, are run; each case expects exactly one run, for
            // example 0 and -3 both on Update 1.
            for (frame = 1; frame <= 8; frame++)
            {
                next.Update();
            }

            Assert.Equal(new[] { expectedFrame }, ranAt);
        }

        [Fact]
        public void TheStoreGivenIsPassedToTheFunction()
        {
            NextFrame next = new NextFrame();
            VarStore store = VarStore.CreateVarStore();
            store.AddInt(7);
            int read = 0;
            // Scheduled two Updates ahead, the store's first int, 7, is read only on the second
            // Update.
            next.Add(2, delegate (VarStore s) { read = s.GetInt(0); }, store);

            next.Update();
            Assert.Equal(0, read);
            next.Update();
            Assert.Equal(7, read);
        }

        [Fact]
        public void RemoveCancelsEveryWaitingSchedulingOfThatFunction()
        {
            NextFrame next = new NextFrame();
            int calls = 0;
            Civilization.GameLogic.Delegate.OnNextEnterFrameDelegate func = delegate { calls++; };
            // The same function is scheduled for Updates 2 and 3; a single Remove after the first
            // Update cancels both.
            next.Add(2, func);
            next.Add(3, func);
            next.Update();
            next.Remove(func);
            next.Update();
            next.Update();
            Assert.Equal(0, calls);
        }

        [Fact]
        public void AFunctionRemovingItselfWhenDueStillRunsForEachSchedulingDueThatFrame()
        {
            // As ShopArenaPanelService.OnNextEx: each scheduled buy plays its effect once.
            NextFrame next = new NextFrame();
            List<int> shown = new List<int>();
            Civilization.GameLogic.Delegate.OnNextEnterFrameDelegate onNext = null;
            onNext = delegate (VarStore s)
            {
                next.Remove(onNext);
                shown.Add(s.GetInt(0));
            };
            for (int i = 1; i <= 2; i++)
            {
                VarStore store = VarStore.CreateVarStore();
                store.AddInt(i);
                // Both schedulings share the delegate and are due on Update 5, but each carries
                // its own store.
                next.Add(5, onNext, store);
            }

            for (int frame = 0; frame < 6; frame++)
            {
                next.Update();
            }

            // Although the first run removes the delegate, both schedulings run, once each and in
            // the order they were added.
            Assert.Equal(new[] { 1, 2 }, shown);
        }

        [Fact]
        public void AFunctionAddedWhileRunningWaitsForALaterUpdate()
        {
            NextFrame next = new NextFrame();
            List<string> calls = new List<string>();
            // Next schedules a function for the following Update, here with no store.
            next.Next(delegate
            {
                calls.Add("outer");
                next.Next(delegate { calls.Add("inner"); }, null);
            }, null);

            next.Update();
            Assert.Equal(new[] { "outer" }, calls);
            // The inner function, added during the first Update, runs only on the second.
            next.Update();
            Assert.Equal(new[] { "outer", "inner" }, calls);
        }
    }
}
