/*
 * Plays a sprite sequence by swapping the SpriteRenderer's sprite at a timed rate, also in the
 * editor. Each Update checks whether the time for the next frame has come. If so, it steps forward
 * or backward according to the sign of the rate, then fires events for the key frame, the sound
 * frame and reaching the end, and shows the new frame. The component's enabled flag is the play
 * state: Play and Start turn it on, while Pause and the end of a non-looping or stopped run turn
 * it off. Events go through a private EventDispatcher that the listener methods forward to.
 */
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Launch.Utils.Character.Data;
using UnityEngine;

namespace Civilization.Launch.Utils
{
    [RequireComponent(typeof(SpriteRenderer))]
    [ExecuteInEditMode]
    public class SpriteAnimation : MonoBehaviour, IEventDispatcher
    {
        [SerializeField]
        public int framerate = 30;
        public bool loop = true;
        public int keyIndex = -1;
        public int frameIndex = 0;
        [SerializeField]
        public Vector4[] spriteBorder;
        [SerializeField]
        public Vector2[] spritePivot;
        [SerializeField]
        public UnityEngine.Rect[] spriteRect;
        public string animationName;
        public bool ignoreTimeScale = false;
        public bool keyEvent = false;
        public float speed = 0;
        public int defaultIndex = 0;
        public AnimationSound sound;
        public Sprite[] frames;

        private EventDispatcher m_dispatcher = new EventDispatcher();

        private BubbleEvent eventKey;
        private BubbleEvent pauseEvent;
        private BubbleEvent soundEvent;
        private BubbleEvent finishedEvent;

        SpriteRenderer mUnitySprite;
        float mUpdate = 0f;
        bool stop = false;

        int realFrameRate
        {
            get
            {
                // A non-zero speed scales the frame rate and rounds it up. For example, 30 at
                // speed 0.5 gives 15. A negative result plays the frames in reverse.
                if (speed == 0)
                {
                    return framerate;
                }
                else
                {
                    return Mathf.CeilToInt(framerate * speed);
                }
            }
        }

        public bool isPlaying
        {
            // Playing means the component is enabled, so Update keeps advancing frames.
            get { return enabled; }
        }

        public int framesPerSecond
        {
            get { return framerate; }
            set { framerate = value; }
        }

        /// <summary>
        /// 播放动画
        /// </summary>
        public void Play()
        {
            if (frames != null && frames.Length > 0)
            {
                // Rewinds only a finished, non-looping animation, that is, one whose next step
                // would leave the frames range. That way Play starts over instead of ending at
                // once. A paused animation in the middle of its frames resumes where it was.
                if (!enabled && !loop)
                {
                    int next = (realFrameRate > 0 ? frameIndex + 1 : frameIndex - 1);
                    if (next < 0 || next >= frames.Length)
                    {
                        frameIndex = realFrameRate < 0 ? frames.Length - 1 : defaultIndex;
                    }
                }
                stop = false;
                enabled = true;
                UpdateSprite();
            }
        }

        /// <summary>
        /// 暂停当前动画,保持当前frameIndex
        /// </summary>
        public void Pause()
        {
            enabled = false;
            DispatchEvent(pauseEvent);
        }

        /// <summary>
        /// 暂停动画,并且回到第一帧
        /// </summary>
        public void Stop()
        {
            // Only sets a flag. Playback goes on until the sequence end, where Update disables the
            // component instead of wrapping.
            stop = true;
        }

        public void ResetToBeginning()
        {
            stop = false;
            // Reverse playback starts from the last frame. Forward playback starts from
            // defaultIndex.
            frameIndex = realFrameRate < 0 ? frames.Length - 1 : defaultIndex;
            UpdateSprite();
        }

        void Awake()
        {
            // If no SpriteRenderer is found, the component disables itself, and UpdateSprite skips
            // the sprite change.
            if (mUnitySprite == null)
            {
                mUnitySprite = GetComponent<UnityEngine.SpriteRenderer>();
                if (mUnitySprite == null)
                {
                    enabled = false;
                    return;
                }
            }

            // Each event object is made once and reused for every dispatch of its kind.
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

        // Use this for initialization
        void Start()
        {
            Play();
        }

        public void Destroy()
        {
            // After this, m_dispatcher is null, so the listener and dispatch methods cannot be
            // used.
            m_dispatcher.Destroy();
            m_dispatcher = null;
        }

        // Update is called once per frame
        void Update()
        {
            if (frames == null || frames.Length == 0)
            {
                // With no frames, the component turns itself off.
                enabled = false;
            }
            else if (realFrameRate != 0)
            {
                float time = ignoreTimeScale ? RealTime.time : Time.time;
                // mUpdate is the time the next frame is due. Only one frame is stepped per Update,
                // so a long frame gap does not skip frames.
                if (mUpdate < time)
                {
                    mUpdate = time;
                    int next = (realFrameRate > 0 ? frameIndex + 1 : frameIndex - 1);

                    // keyIndex and sound.Index are compared with the index being stepped to,
                    // before it wraps. At the end of the sequence, this is the out-of-range value.
                    if (keyEvent && next == this.keyIndex)  //如果设置了当前播放v到某一帧将会触发一个事件
                    {
                        DispatchEvent(eventKey);
                    }


                    if (sound != null && sound.Index == next)    //触发声音事件
                    {
                        DispatchEvent(soundEvent);
                    }


                    // The finished event fires every time the end is reached, even when looping.
                    // Only a non-looping or stopped run is then disabled, and it stays on its last
                    // valid frame.
                    if (next < 0 || next >= frames.Length)//动画播放结束
                    {
                        DispatchEvent(finishedEvent);
                        if (!loop || stop)
                        {
                            enabled = false;
                            return;
                        }
                    }

                    // The out-of-range step wraps back into the frames, so a loop continues from
                    // the other end.
                    frameIndex = NGUIMath.RepeatIndex((next), frames.Length);
                    UpdateSprite();
                }
            }
        }

        //更新帧
        void UpdateSprite()
        {
            float time = ignoreTimeScale ? RealTime.time : Time.time;
            if (realFrameRate != 0)
            {
                // Schedules the next frame one period ahead, using the absolute rate so reverse
                // play works too. At 30 fps that is about 0.033 s.
                mUpdate = time + Mathf.Abs(1f / realFrameRate);
            }

            if (mUnitySprite != null)
            {
                // An out-of-range index is only logged. The sprite already shown stays.
                if (frameIndex < frames.Length && frameIndex >= 0)
                {
                    mUnitySprite.sprite = frames[frameIndex];
                }
                else
                {
                    LogHelper.LogWarning("SpriteAnimation::UpdateSprite GameObject : ",gameObject.name, " frames out of range , animationName = ", animationName);
                }
            }
        }

        public void AddEventListener(int type, Delegate.OnBubbleEventHandler function)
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

        public void RemoveEventListener(int type, Delegate.OnBubbleEventHandler function)
        {
            m_dispatcher.RemoveEventListener(type, function);
        }

        public void RemoveEventListeners()
        {
            m_dispatcher.RemoveEventListeners();
        }
    }

}
