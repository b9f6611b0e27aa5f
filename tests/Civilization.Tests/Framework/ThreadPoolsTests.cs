/*
 * Tests ThreadPools, a component that runs ThreadJobs on worker threads and raises each job's
 * THREAD_JOB_COMPLETE on the thread that calls its Update. The pool's private Update is invoked by
 * reflection, which steps the pool without running the rest of the scene. CountJob records the
 * thread it ran on, how often it counted and whether Stop reached it, and its equality by Key lets
 * the pool recognise a duplicate waiting job. Frames are stepped until the expected completions
 * arrive, for up to ten real seconds.
 */
using System.Collections.Generic;
using System.Threading;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Tools;
using Civilization.Launch.Event;
using UnityEngine;
using Xunit;

namespace Civilization.Tests.Framework
{
    [Collection("UnityEngine player loop")]
    public class ThreadPoolsTests
    {
        private class CountJob : ThreadJob
        {
            public readonly int Key;
            /// <summary>
            /// Stays at -1 until Execute runs, then holds the worker's thread id.
            /// </summary>
            public int ExecuteThread = -1;
            public int Executed;
            /// <summary>
            /// Stop is called from the test thread while Execute reads this flag on a worker, so
            /// the field is volatile.
            /// </summary>
            public volatile bool Running = true;
            public ManualResetEventSlim Gate;

            public CountJob(int key, ManualResetEventSlim gate = null)
            {
                Key = key;
                Gate = gate;
            }

            public override void Execute()
            {
                ExecuteThread = Thread.CurrentThread.ManagedThreadId;
                if (Gate != null)
                {
                    // When a gate is given, Execute blocks on it for up to five seconds, keeping
                    // the job occupied until the test opens it.
                    Gate.Wait(5000);
                }
                // A stopped job skips the count, so an Executed of 0 shows that Stop reached it.
                if (Running)
                {
                    Executed++;
                }
            }

            public override void Stop()
            {
                Running = false;
            }

            /// <summary>
            /// Jobs with the same Key are equal, and the hash code agrees, so two separate
            /// CountJob(2) instances count as one job.
            /// </summary>
            public override bool Equals(object obj)
            {
                CountJob other = obj as CountJob;
                return other != null && other.Key == Key;
            }

            public override int GetHashCode()
            {
                return Key;
            }
        }

        // The pool's frame, as the player loop calls it, without running the rest of the scene.
        private static readonly System.Reflection.MethodInfo sUpdate =
            typeof(ThreadPools).GetMethod("Update", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

        private static void Frame(ThreadPools pools)
        {
            sUpdate.Invoke(pools, null);
        }

        /// <summary>
        /// done is checked before every frame, so the loop stops as soon as it holds, or after ten
        /// seconds.
        /// </summary>
        private static void RunFramesUntil(ThreadPools pools, System.Func<bool> done)
        {
            // Frames for up to ten real seconds: the job's thread may start late on a loaded machine.
            for (System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < 10 && !done();)
            {
                Frame(pools);
                Thread.Sleep(2);
            }
        }

        [Fact]
        public void JobRunsOffTheMainThreadAndCompletesOnIt()
        {
            GameObject go = new GameObject("ThreadPoolsTest1");
            ThreadPools pools = go.AddComponent<ThreadPools>();
            CountJob job = new CountJob(1);
            int completeThread = -1;
            ThreadJob completed = null;
            job.AddEventListener(DispatchEventDefine.THREAD_JOB_COMPLETE, delegate (BubbleEventBase e)
            {
                completeThread = Thread.CurrentThread.ManagedThreadId;
                completed = ((ThreadJobEvent)e).threadJob;
            });

            pools.Push(job);
            RunFramesUntil(pools, () => completed != null);

            Assert.Same(job, completed);
            Assert.Equal(1, job.Executed);
            // The completion event must arrive on the test thread, which steps the pool, and not
            // on the worker that ran Execute.
            Assert.Equal(Thread.CurrentThread.ManagedThreadId, completeThread);
            Assert.NotEqual(completeThread, job.ExecuteThread);
            Object.DestroyImmediate(go);
        }

        [Fact]
        public void EqualWaitingJobIsQueuedOnceAndStopReachesWaitingAndRunningJobs()
        {
            GameObject go = new GameObject("ThreadPoolsTest2");
            ThreadPools pools = go.AddComponent<ThreadPools>();
            ManualResetEventSlim gate = new ManualResetEventSlim(false);
            CountJob running = new CountJob(1, gate);
            CountJob waiting = new CountJob(2);
            List<ThreadJob> completed = new List<ThreadJob>();
            OnCompleteAdd(running, completed);
            OnCompleteAdd(waiting, completed);

            pools.Push(running);
            // A frame is run after the push so the pool can start the gated job, which then blocks
            // on the closed gate.
            Frame(pools);
            pools.Push(waiting);
            // A second job equal to waiting is pushed while waiting is still queued, and it must
            // not be queued again.
            pools.Push(new CountJob(2));
            // Stops every CountJob, both the queued one and the one blocked on the gate.
            pools.Stop<CountJob>();
            // Opening the gate lets the blocked job finish Execute, skipping its count because
            // Stop has reached it.
            gate.Set();
            RunFramesUntil(pools, () => completed.Count == 2);
            // Extra frames give a late third completion the chance to appear, which the exact list
            // below rules out.
            for (int i = 0; i < 10; i++)
            {
                Frame(pools);
            }

            // Both stopped jobs still finish and report, the duplicate never ran.
            Assert.Equal(new ThreadJob[] { running, waiting }, completed);
            Assert.Equal(0, running.Executed);
            Assert.Equal(0, waiting.Executed);
            Object.DestroyImmediate(go);
        }

        private static void OnCompleteAdd(ThreadJob job, List<ThreadJob> completed)
        {
            job.AddEventListener(DispatchEventDefine.THREAD_JOB_COMPLETE, delegate (BubbleEventBase e) { completed.Add(((ThreadJobEvent)e).threadJob); });
        }
    }
}
