/*
 * Tests the march path tween by blending a point from start to end as frames pass and recording
 * the values it reports to listeners. Listen subscribes a collector to one event type on a
 * WorldMarchPaths, so each test can compare step values and end values separately. The tests share
 * frame time through Engine.Tick, which is why the class sits in the "Frames" collection: xUnit
 * never runs tests of one collection in parallel.
 */
using System.Collections.Generic;
using Civilization.GameLogic.Scene.World;
using Civilization.Launch.Event;
using UnityEngine;
using Xunit;

namespace Civilization.Tests.World
{
    /// <summary>
    /// The march path tween of the world map: it blends a point from one end of a path to the other
    /// over frames and reports each step (890001) and the end (890002) to its listeners, which move the
    /// march with the point they are given.
    /// </summary>
    [Collection("Frames")]
    public class WorldMarchPathsTests
    {
        private const int UpdateEvent = 890001;
        private const int FinishedEvent = 890002;

        /// <summary>
        /// Returns a list that fills as events of the given type fire, holding each event's point
        /// value in order of arrival.
        /// </summary>
        private static List<Vector3> Listen(WorldMarchPaths paths, int type)
        {
            List<Vector3> points = new List<Vector3>();
            paths.AddEventListener(type, e => points.Add(((WorldMarchPathsEvent)e).value));
            return points;
        }

        [Fact]
        public void MarchMovesAlongThePathEachFrameAndReportsTheEndOnce()
        {
            GameObject go = new GameObject("March");
            WorldMarchPaths paths = WorldMarchPaths.Begin(go, 1f, new Vector3(0, 0, 0), new Vector3(10, 0, 20));
            List<Vector3> steps = Listen(paths, UpdateEvent);
            List<Vector3> ends = Listen(paths, FinishedEvent);

            // The assertions need each tick to advance the tween by its argument in seconds: after
            // two quarter-second ticks, half of the one-second path is done, so the point is
            // halfway from (0,0,0) to (10,0,20), which is (5,0,10).
            Engine.Tick(0.25f);
            Engine.Tick(0.25f);
            Assert.Equal(new Vector3(5, 0, 10), steps[steps.Count - 1]);
            Assert.Empty(ends);

            Engine.Tick(0.25f);
            // Elapsed time reaches 1.25 s, past the one-second duration, yet the last step must be
            // exactly (10,0,20); the finish must fire once and the component must disable itself.
            Engine.Tick(0.5f);
            Assert.Equal(new Vector3(10, 0, 20), steps[steps.Count - 1]);
            Assert.Equal(new List<Vector3> { new Vector3(10, 0, 20) }, ends);
            Assert.False(paths.enabled);

            int count = steps.Count;
            // Once disabled, a further tick must add no step.
            Engine.Tick(0.25f);
            Assert.Equal(count, steps.Count);
            Object.DestroyImmediate(go);
        }

        [Fact]
        public void MarchWithNoTimeLeftStandsAtTheEndAtOnce()
        {
            GameObject go = new GameObject("March");
            List<Vector3> steps = new List<Vector3>();
            // The listener sits on a component added before Begin, so Begin must reuse the
            // existing WorldMarchPaths on the object instead of adding a second one, or this
            // listener would hear nothing.
            WorldMarchPaths listening = go.AddComponent<WorldMarchPaths>();
            listening.AddEventListener(UpdateEvent, e => steps.Add(((WorldMarchPathsEvent)e).value));

            // With zero duration Begin must report a single step at the end point during the call
            // itself, before any frame passes, and leave the component disabled.
            WorldMarchPaths paths = WorldMarchPaths.Begin(go, 0f, new Vector3(1, 2, 0), new Vector3(4, 6, 0));
            Assert.Same(listening, paths);
            Assert.Equal(new List<Vector3> { new Vector3(4, 6, 0) }, steps);
            Assert.False(paths.enabled);

            Engine.Tick(0.25f);
            Assert.Single(steps);
            Object.DestroyImmediate(go);
        }
    }
}
