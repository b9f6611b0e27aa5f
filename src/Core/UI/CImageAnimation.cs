/*
 * Steps a CImage through the `frames` sprites at a set rate, one frame per interval, and sends
 * key, sound, finished and pause events through its own EventDispatcher. The component's `enabled`
 * flag is the play state: Play and Start turn it on, and Update turns it off when a one-shot or
 * stopped sequence runs off an end. Update decides when to advance by comparing the clock with
 * `mUpdate`, and UpdateSprite sets `mUpdate` again each time it shows a frame. The event objects
 * are built in Awake, so they exist only after Awake has run.
 */
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using UnityEngine;
using UnityEngine.UI.Extends;
using Civilization.Launch.Utils.Character.Data;
using Civilization.Launch.Utils;
using Civilization.Launch.Delegate;

namespace Civilization.Core.UI
{
    [RequireComponent(typeof(CImage))]
    [ExecuteInEditMode]
    public class CImageAnimation : MonoBehaviour , IEventDispatcher
    {
        /// <summary>
        /// Sent when `keyEvent` is true and the next frame index equals `keyIndex`; the other three
        /// events follow the same pattern for sound, Pause and running off an end.
        /// </summary>
        private BubbleEvent eventKey;

        private BubbleEvent pauseEvent;

        private BubbleEvent soundEvent;

        private BubbleEvent finishedEvent;

        private EventDispatcher m_dispatcher = new EventDispatcher();
        [SerializeField]
        public int framerate = 30;

        /// Is the animation looping?
        public bool loop = true;
        /// Index of the key frame.
        public int keyIndex = -1;
        public int frameIndex = 0;
        public string animationName = "";
        public bool ignoreTimeScale = false;
        public bool keyEvent = false;
        public float speed = 0;
        public int defaultIndex = 0;

        public AnimationSound sound;

        public Sprite[] frames;

        private CImage mUnityCImage;

        /// <summary>
        /// Clock time at which the next frame is due; UpdateSprite sets it and Update compares
        /// against it.
        /// </summary>
        private float mUpdate = 0f;

        /// <summary>
        /// Set by Stop and cleared by Play and ResetToBeginning; while set, a looping animation
        /// disables itself at the next end instead of wrapping.
        /// </summary>
        private bool stop = false;

        /// <summary>
        /// A speed of 0 means the plain framerate; otherwise the rate is rounded up, e.g. 30 × 0.5
        /// = 15, and 30 × -1 = -30, where a negative rate plays the frames backward.
        /// </summary>
        private int realFrameRate
        {
            get
            {
                if (speed == 0)
                    return framerate;
                else
                    return Mathf.CeilToInt(framerate * speed);
            }
        }

        /// 动画当前是否在播放
        public bool isPlaying { get { return enabled; } }

        /// 当前的动画速度，单位是 frames per second.
        public int framesPerSecond
        {
            get
            {
                return framerate; ;
            }
            set
            {
                framerate = value;
            }
        }

        /// <summary>
        /// When a stopped one-shot would step off the array, it first rewinds to the last frame
        /// (reverse) or `defaultIndex`, so it can play again. Showing the current frame at once
        /// also schedules the next tick. With no frames it does nothing.
        /// </summary>
        public void Play() { if (frames != null && frames.Length > 0) { if (!enabled && !loop) { var t = realFrameRate > 0 ? frameIndex + 1 : frameIndex - 1; if (t < 0 || t >= frames.Length) { frameIndex = realFrameRate < 0 ? frames.Length - 1 : defaultIndex; } } stop = false; enabled = true; UpdateSprite(); } }

        /// <summary>
        /// `frameIndex` is kept, so a later Play resumes from the same frame.
        /// </summary>
        public void Pause() { enabled = false; DispatchEvent(pauseEvent); }

        /// <summary>
        /// Does not halt at once; playback continues until the index runs off an end.
        /// </summary>
        public void Stop() { stop = true; }

        public void ResetToBeginning() { stop = false; frameIndex = realFrameRate < 0 ? frames.Length - 1 : defaultIndex; UpdateSprite(); }

        /// <summary>
        /// Without a CImage the component disables itself and skips building its events.
        /// </summary>
        private void Awake()
        {
            if (mUnityCImage == null)
            {
                mUnityCImage = GetComponent<CImage>();

                if (mUnityCImage == null)
                {
                    enabled = false;

                    return;
                }
            }

            if (eventKey == null)
            {
                eventKey = new BubbleEvent(DispatchEventDefine.SPRITE_ANIMATION_EVENT_KEY, null);
            }

            if (pauseEvent == null)
            {
                pauseEvent = new BubbleEvent(DispatchEventDefine.SPRITE_ANIMATION_EVENT_PAUSE, null);
            }

            if (soundEvent == null)
            {
                soundEvent = new BubbleEvent(DispatchEventDefine.SPRITE_ANIMATION_EVENT_SOUND, null);
            }

            if (finishedEvent == null)
            {
                finishedEvent = new BubbleEvent(DispatchEventDefine.SPRITE_ANIMATION_EVENT_FINISHED, null);
            }
        }

        private void Start() { Play(); }

        /// <summary>
        /// After this the dispatcher is null, so the listener and dispatch methods below must not
        /// be called.
        /// </summary>
        public void Destroy()
        {
            m_dispatcher.Destroy();
            m_dispatcher = null;
        }

        private void Update()
        {
            if (frames == null || frames.Length == 0)
            {
                enabled = false;
                return;
            }

            // A rate of 0 freezes the current frame while the component stays enabled.
            if (realFrameRate != 0)
            {
                var time = ignoreTimeScale ? RealTime.time : Time.time;

                // Only one frame advances per Update even when several intervals have passed,
                // because the next due time is counted from now.
                if (mUpdate < time)
                {
                    mUpdate = time;

                    int newIndex = realFrameRate > 0 ? frameIndex + 1 : frameIndex - 1;

                    // The key and sound checks use the index before wrapping.
                    if (keyEvent && newIndex == keyIndex)
                    {
                        DispatchEvent(eventKey);
                    }

                    if (sound != null && sound.Index == newIndex)
                    {
                        DispatchEvent(soundEvent);
                    }

                    // For looping animations this also fires on every wrap, not only at a real
                    // end.
                    if (newIndex < 0 || newIndex >= frames.Length)
                    {
                        DispatchEvent(finishedEvent);

                        if (!loop || stop)
                        {
                            enabled = false;
                            return;
                        }
                    }

                    // Wraps the index into range, e.g. with 8 frames, 8 becomes 0 and -1 becomes
                    // 7.
                    frameIndex = NGUIMath.RepeatIndex(newIndex, frames.Length);
                    UpdateSprite();
                }
            }
        }
        /// 更新图集精灵
        private void UpdateSprite()
        {

            var time = ignoreTimeScale ? RealTime.time : Time.time;

            if (realFrameRate != 0)
            {
                // 设置时间
                mUpdate = time + Mathf.Abs(1f / realFrameRate);
            }

            if (mUnityCImage != null)
            {
                if (frameIndex < frames.Length && frameIndex >= 0)
                {
                    mUnityCImage.sprite = frames[frameIndex];
                }
                else
                {
                    // An out-of-range index leaves the sprite unchanged and only logs.
                    LogHelper.LogWarning("CImageAnimation::UpdateSprite GameObject : ", gameObject.name, " frames out of range , animationName = ", animationName);
                }
            }
        }

        public void AddEventListener(int type, OnBubbleEventHandler function)
        {
            m_dispatcher.AddEventListener(type, function);
        }

        public bool DispatchEvent(BubbleEventBase eve)
        {
            return m_dispatcher.DispatchEvent(eve);
        }

        public bool HasEventListener(int type)
        {
            return m_dispatcher.HasEventListener(type);
        }

        public void RemoveEventListener(int type, OnBubbleEventHandler function)
        {
            m_dispatcher.RemoveEventListener(type, function);
        }

        public void RemoveEventListeners()
        {
            m_dispatcher.RemoveEventListeners();
        }
    }
}
