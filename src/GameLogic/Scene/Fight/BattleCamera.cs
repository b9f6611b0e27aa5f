/*
 * Drives the fight camera. It can tween the camera toward a target and, while enabled, rescale the
 * orthographic size each frame so a stored list of actors stays in view. StartOrthoSize stores the
 * actors and registers OnUpdate with API.UpdateFrame. OnUpdate builds a padded bounding box of
 * actor positions, turns it into an orthographic size, clamps that between MinSize and MaxSize,
 * and eases toward it. Stop unregisters the update, Rest snaps the size back to MaxSize, and
 * Destroy drops the references.
 */
using Civilization.GameLogic.Service;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.GameLogic.Scene.Fight
{
    /// <summary>
    /// 战斗镜头
    /// </summary>
	public class BattleCamera : EventDispatcher
    {
        /// <summary>
        /// Taken from the fight camera in the constructor; it is null if the camera has no
        /// TweenPosition, which Rest, Stop and FoucsTarget check for.
        /// </summary>
        private TweenPosition tweenPosition;
        private Camera camera;
        /// <summary>
        /// Lerp factor per second: each frame moves the size Time.deltaTime * 0.5 of the way to the
        /// target, e.g. 1% of the remaining gap at a 0.02 s frame.
        /// </summary>
        float zoomSpeed = 0.5f;
        /// <summary>
        /// Holds the caller's list by reference, so the Clear calls in Rest, Stop and Destroy empty
        /// the caller's list too.
        /// </summary>
        List<Actor> actors;

        public BattleCamera()
        {
            camera = API.Camera.FightCamera;
            tweenPosition = camera.GetComponent<TweenPosition>();
        }

        /// <summary>
        /// Upper bound for the zoom. The result is clamped into [MinSize, size], so it never goes
        /// below 2.8 or above size. For example, if aspect / camera.aspect is 1, the result is size;
        /// if the product falls to 2, it is raised to 2.8.
        /// </summary>
        private float MaxSize
        {
            get
            {
                float size = 0;
                if (API.SceneService.StateRunning<FightSceneService>())
                {
                    size = API.SceneService.Get<FightSceneService>().CameraMaxSize;
                }
                else
                {
                    // Outside a running fight scene the base size falls back to 5.
                    size = 5;
                }
                // The reference aspect is 16:9, raised to the screen aspect on wider screens;
                // dividing by camera.aspect shrinks the size when the camera is wider than that
                // reference.
                float aspect = 1.7777778f;
                float screenAspect = (float)Screen.width / Screen.height;
                aspect = aspect < screenAspect ? screenAspect : aspect;
                float result = aspect / camera.aspect;
                return Mathf.Clamp(result * size, MinSize, size);
            }
        }

        private float MinSize
        {
            get
            {
                return 2.8f;
            }
        }

        /// <summary>
        /// Returns the camera to its starting state: no followed actors, tween rewound, size
        /// snapped to the largest allowed value. It does not unregister OnUpdate.
        /// </summary>
        public void Rest()
        {
            if (actors != null)
                actors.Clear();
            if (tweenPosition != null)
                tweenPosition.ResetToBeginning();
            if (camera != null)
                camera.orthographicSize = this.MaxSize;
        }

        public override void Destroy()
        {
            if (actors != null)
            {
                actors.Clear();
                actors = null;
            }
            camera = null;
            base.Destroy();
        }

        /// <summary>
        /// Ends following: the tween is disabled and OnUpdate is removed, but the orthographic size
        /// stays where the zoom left it.
        /// </summary>
        public void Stop()
        {
            if (actors != null)
                actors.Clear();
            if (null != tweenPosition)
                tweenPosition.enabled = false;
            API.UpdateFrame.Remove(this);
        }

        /// <summary>
        /// When EnableBattleCamera is off, the actors are still stored but nothing is registered,
        /// so the zoom never runs.
        /// </summary>
        public void StartOrthoSize(List<Actor> actors)
        {
            this.actors = actors;
            if (API.Setting.EnableBattleCamera)
                API.UpdateFrame.Add(this, OnUpdate);
        }

        void OnUpdate(BubbleEventBase bEvent)
        {
            // Runs each frame after StartOrthoSize. An empty list leaves every bound of the box at
            // infinity.
            Rect bounds = CalculateFollowTargetsBoundingBox(actors);
            var value = CalculateOrthographicSize(bounds);
            // The target size is clamped before easing, so a box larger than MaxSize never zooms
            // the camera out past MaxSize.
            camera.orthographicSize = Mathf.Lerp(camera.orthographicSize, Mathf.Clamp(value, MinSize, MaxSize), Time.deltaTime * zoomSpeed);
        }


        /// <summary>
        /// Moves the camera to the target's local x and y at z = -45 by restarting the tween from
        /// its start position; does nothing if target or tween is null.
        /// </summary>
        public void FoucsTarget(Transform target)
        {
            if (target != null && tweenPosition != null)
            {
                Vector3 move = new Vector3(target.transform.localPosition.x, target.transform.localPosition.y, -45f);
                tweenPosition.to = move;
                tweenPosition.ResetToBeginning();
                tweenPosition.PlayForward();
            }
        }

        /// <summary>
        /// Pads the x range by 1.8 and the y range by 1.1 on each side, then passes the largest y
        /// as yMin, so the Rect's y is the top edge and its height is negative. Example: actors at
        /// x 0 and 4 and y 1 and 3 give x from -1.8 to 5.8 (width 7.6), y = 4.1 and height -4.2.
        /// </summary>
        Rect CalculateFollowTargetsBoundingBox(List<Actor> actors)
        {
            var minPosBound = float.PositiveInfinity;
            var maxPosBound = float.NegativeInfinity;
            var minVerticalBound = float.PositiveInfinity;
            var maxVerticalBound = float.NegativeInfinity;
            foreach (var item in actors)
            {
                var p = item.parentObj.transform.position;
                minPosBound = Mathf.Min(minPosBound, p.x);
                minVerticalBound = Mathf.Min(minVerticalBound, p.y);
                maxPosBound = Mathf.Max(maxPosBound, p.x);
                maxVerticalBound = Mathf.Max(maxVerticalBound, p.y);
            }
            float delatY = 1.8f; float delatX = 1.1f;
            minPosBound -= delatY;
            minVerticalBound -= delatX;
            maxPosBound += delatY;
            maxVerticalBound += delatX;
            return Rect.MinMaxRect(minPosBound, maxVerticalBound, maxPosBound, minVerticalBound);
        }

        Rect CalculateTargetsBoundingBox(List<Actor> actors)
        {
            var minBound = float.PositiveInfinity;
            var maxBound = float.NegativeInfinity;
            var minVerticalBound = float.PositiveInfinity;
            var maxVerticalBound = float.NegativeInfinity;
            foreach (var item in actors)
            {
                var p = item.parentObj.transform.position;
                minBound = Mathf.Min(minBound, p.x);
                minVerticalBound = Mathf.Min(minVerticalBound, p.y);
                maxBound = Mathf.Max(maxBound, p.x);
                maxVerticalBound = Mathf.Max(maxVerticalBound, p.y);
            }
            minBound = Mathf.Min(minBound, -maxVerticalBound);
            minVerticalBound = Mathf.Min(minVerticalBound, -maxVerticalBound);
            maxBound = Mathf.Max(maxBound, -minBound);
            maxVerticalBound = Mathf.Max(maxVerticalBound, -minVerticalBound);
            return Rect.MinMaxRect(minBound, maxVerticalBound, maxBound, minVerticalBound);
        }

        /// <summary>
        /// Chooses the limiting side from where the box's top-right corner lands in the viewport.
        /// For the box above, a corner with viewport x at least viewport y gives 7.6 / aspect / 2
        /// (about 2.14 at 16:9); otherwise the size is |-4.2| / 2 = 2.1. Abs undoes the negative
        /// height, and OnUpdate then raises either value to 2.8.
        /// </summary>
        float CalculateOrthographicSize(Rect boundingBox)
        {
            var orthographicSize = 0F;
            var topRight = new Vector3(boundingBox.x + boundingBox.width, boundingBox.y, 0F);
            var topRightAsViewport = camera.WorldToViewportPoint(topRight);

            if (topRightAsViewport.x >= topRightAsViewport.y)
                orthographicSize = Mathf.Abs(boundingBox.width) / camera.aspect / 2F;
            else
                orthographicSize = Mathf.Abs(boundingBox.height) / 2F;

            return orthographicSize;
        }

        /// <summary>
        /// Returns the centre of the box at a fixed z of -40.
        /// </summary>
        Vector3 CalculateCameraPosition(Rect boundingBox)
        {
            var boundingBoxCenter = boundingBox.center;
            return new Vector3(boundingBoxCenter.x, boundingBoxCenter.y, -40);
        }
    }
}
