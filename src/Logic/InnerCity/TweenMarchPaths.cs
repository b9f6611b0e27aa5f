/*
 * Begin (re)arms the component on a GameObject and runs the first Step at once; Update then calls
 * Step every frame. Step turns elapsed seconds into a segment and a position between its two
 * points, updates the path line, and turns itself off once the last time has passed.
 */
using Civilization.GameLogic.Scene.World;
using UnityEngine;

namespace Civilization.Logic.InnerCity
{
    /// <summary>
    /// Walks an inner-city army along its path: point i is reached at time i (server seconds), and
    /// the walk starts at segment startIndex at that segment's start time. Each new segment plays
    /// the army's walk towards its end; the path line shows the part not yet walked.
    /// </summary>
    public class TweenMarchPaths : MonoBehaviour
    {
        private Vector3[] mPaths;
        private long[] mTimes;
        private int mSegment;
        private float mElapsed;
        private InnerArmyObject mArmy;
        private PathLine mLine;

        public static TweenMarchPaths Begin(GameObject go, Vector3[] paths, long[] times, int startIndex, InnerArmyObject army, PathLine line)
        {
            TweenMarchPaths tween = go.GetComponent<TweenMarchPaths>();
            if (tween == null)
            {
                tween = go.AddComponent<TweenMarchPaths>();
            }
            tween.mPaths = paths;
            tween.mTimes = times;
            // -1 matches no segment, so the first Step always starts the army's walk, even on a
            // reused component.
            tween.mSegment = -1;
            tween.mArmy = army;
            tween.mLine = line;
            tween.mElapsed = 0f;
            // Needs two or more points, one time per point, and a start before the last point;
            // otherwise the component stays off and never steps.
            tween.enabled = paths != null && times != null && paths.Length > 1 && paths.Length == times.Length && startIndex < paths.Length - 1;
            if (tween.enabled)
            {
                // Time counts from the first point: with times {0, 10, 20, 30} and startIndex 2,
                // the walk begins 20 seconds in.
                tween.mElapsed = times[startIndex] - times[0];
                tween.Step(0f);
            }
            return tween;
        }

        void Update()
        {
            Step(Time.deltaTime);
        }

        private void Step(float delta)
        {
            mElapsed += delta;
            float now = mTimes[0] + mElapsed;
            int last = mPaths.Length - 1;
            int segment = 0;
            // Finds the last segment whose start has passed, capped at the final one: with times
            // {0, 10, 20} and now 15, segment is 1.
            while (segment < last - 1 && now >= mTimes[segment + 1])
            {
                segment++;
            }
            if (segment != mSegment)
            {
                mSegment = segment;
                if (mArmy != null)
                {
                    mArmy.Play(mPaths[segment], mPaths[segment + 1]);
                }
            }
            float span = mTimes[segment + 1] - mTimes[segment];
            // A zero span goes straight to the segment's end; in the example t is (15 - 10) / 10 =
            // 0.5.
            float t = span > 0f ? Mathf.Clamp01((now - mTimes[segment]) / span) : 1f;
            transform.localPosition = Vector3.Lerp(mPaths[segment], mPaths[segment + 1], t);
            float total = mTimes[last] - mTimes[0];
            if (mLine != null)
            {
                // In the example, 15 of 20 seconds gives 0.75.
                mLine.percent = total > 0f ? Mathf.Clamp01(mElapsed / total) : 1f;
            }
            if (now >= mTimes[last])
            {
                enabled = false;
            }
        }
    }
}
