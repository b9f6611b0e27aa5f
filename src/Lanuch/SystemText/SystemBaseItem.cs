/*
 * Base class for a floating system message that steps through index slots and fades out. A
 * subclass's Init calls Beigin. Beigin marks the item Start, fires OnBeigin, and then Move records
 * the start time and switches the state to Moving. While Moving, Update fades the alpha along
 * colorCurve after Delay. Once RunTimer reaches Time, Finish restores the start position, sets
 * alpha to 0 and index to -1, and fires OnFinish with the item. Setting Index to 3 also finishes
 * it. One varStore is reused for every callback, so its contents are only valid inside that
 * callback.
 */
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.Launch;
using Civilization.Launch.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Civilization.Lanuch.SystemText
{

    public abstract class SystemBaseItem : MonoBehaviour
    {
        /// <summary>
        /// Each callback receives the shared varStore, which is cleared before each fill.
        /// </summary>
        public delegate void ItemStateDelegate(VarStore varStore);
        public ItemStateDelegate OnBeigin;
        public ItemStateDelegate OnMoving;
        public ItemStateDelegate OnFinish;
        [Tooltip("Beigin Move Auto Rest")]
        public bool AutoRest = true;
        [Tooltip("gameObject moving up height")]
        public float Height = 100f;
        [Tooltip(" Move AnimationCurve")]
        public AnimationCurve posCurve;
        [Tooltip("gameObject moving time")]
        public float Time = 2f;
        public bool useAphla = true;
        public AnimationCurve colorCurve;
        public float Delay = 0.5f;
        [Tooltip("Record start Position")]
        private Vector3 StartPosition;
        [Tooltip("Temp Position")]
        private Vector3 vTempPosition;
        [Tooltip("moving process between 0 to Time")]
        private float Process;
        /// <summary>
        /// A value of -1 means idle and hidden. The range only limits the inspector slider.
        /// </summary>
        [Range(-1, 4)]
        [SerializeField]
        private int index = -1;
        public State state { get; private set; }
        List<Graphic> graphicList = new List<Graphic>();
        VarStore varStore = VarStore.CreateVarStore();
        public string Content { get; protected set; }
        /// <summary>
        /// OnIndexChange fires only on a real change. Finish writes the field directly, so its
        /// reset to -1 never triggers the hook.
        /// </summary>
        public int Index
        {
            get
            {
                return this.index;
            }
            set
            {
                if (value != index)
                {
                    index = value;
                    this.OnIndexChange();
                }
            }
        }

        protected virtual void OnIndexChange()
        {
            // In the base class, slot -1 hides and recentres the item, 0 makes it fully visible
            // and 3 ends it. Slots 1 and 2 are left to subclasses.
            switch (Index)
            {
                case -1:
                    this.SetAphal(0f);
                    transform.localPosition = new Vector3(0, 0, 0);
                    break;
                case 0:
                    this.SetAphal(1f);
                    break;
                case 1:
                    break;
                case 2:
                    break;
                case 3:
                    state = State.End;
                    this.Finish();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// OnBeigin receives a single int, the Start state. Move then restarts the timer that
        /// Update measures.
        /// </summary>
        protected virtual void Beigin()
        {
            state = State.Start;

            if (OnBeigin != null)
            {
                varStore.Clear();
                varStore.AddInt((int)state);
                OnBeigin(varStore);
            }

            Move();
        }

        /// <summary>
        /// Resets the position to StartPosition and sets alpha to 0 before OnFinish runs, so the
        /// item is already hidden when listeners get the state and the item.
        /// </summary>
        protected virtual void Finish()
        {
            index = -1;
            state = State.End;
            this.SetAphal(0);
            transform.localPosition = this.StartPosition;
            this.vTempPosition = this.StartPosition;
            if (OnFinish != null)
            {
                varStore.Clear();
                varStore.AddInt((int)state);
                varStore.AddObject(this);
                OnFinish(varStore);
            }
        }

        private float mStartTime = 0f;
        protected virtual void Move()
        {
            mStartTime = UnityEngine.Time.time;
            state = State.Moving;
        }

        /// <summary>
        /// Gives the seconds since Move or Rest last stamped mStartTime.
        /// </summary>
        public float RunTimer
        {
            get
            {
                return UnityEngine.Time.time - mStartTime;
            }
        }

        /// <summary>
        /// Clears all three callbacks, so any callback assigned before Rest is lost. It also
        /// restarts the timer and restores full alpha at the start position.
        /// </summary>
        public virtual void Rest()
        {
            this.OnBeigin = null;
            this.OnMoving = null;
            this.OnFinish = null;
            mStartTime = UnityEngine.Time.time;
            varStore.Clear();
            transform.localPosition = this.StartPosition;
            this.vTempPosition = this.StartPosition;
            Process = 0;
            this.SetAphal(1f);
        }

        public abstract void Init(VarStore varStore);
        public abstract SystemType GetSystemType();
        /// <summary>
        /// Builds graphicList from the Graphic components on this object, then appends those found
        /// by GetComponentsInChildren. SetAphal works from this list.
        /// </summary>
        protected virtual void Start()
        {
            this.StartPosition = Vector3.zero;
            this.vTempPosition = StartPosition;
            graphicList.Clear();
            this.GetComponents<Graphic>(graphicList);
            List<Graphic> graphics = new List<Graphic>();
            this.GetComponentsInChildren(graphics);
            if (graphics != null && graphics.Count > 0)
            {
                for (int i = 0; i < graphics.Count; i++)
                {
                    graphicList.Add(graphics[i]);
                }
            }
        }

        protected virtual void OnDestroy()
        {
            if (this.varStore != null)
            {
                varStore.Clear();
                varStore.Destroy();
            }

            OnBeigin = null;
            OnMoving = null;
            OnFinish = null;
        }

        void Update()
        {

            // A Time of zero or less, or an empty posCurve, logs an error on every frame and stops
            // any movement or finishing.
            if (Time <= 0)
            {
                LogHelper.LogError("Time<=0");
                return;
            }

            if (posCurve.length == 0)
            {
                LogHelper.LogError("posCurve Animation is Null ");
                return;
            }

            if (this.state == State.Moving)
            {
                if (this.RunTimer < Time)
                {
                    if (useAphla)
                    {
                        // An empty colorCurve skips only the fade. Finish still runs once RunTimer
                        // reaches Time.
                        if (colorCurve.length == 0)
                        {
                            return;
                        }

                        if (this.RunTimer > Delay)
                        {
                            // Maps the time after Delay onto 0 to 1. For example, with Time 2,
                            // Delay 0.5 and RunTimer 1.25, s = 0.75 / 1.5 = 0.5 and alpha = 1 -
                            // colorCurve(0.5).
                            float s = (this.RunTimer - Delay) / (Time - Delay);
                            float color = colorCurve.Evaluate(s);
                            float phla = Mathf.Lerp(1f, 0f, color);
                            this.SetAphal(phla);
                        }

                    }
                }
                else
                {
                    // Reached once RunTimer is no longer below Time, so each run ends in exactly
                    // one Finish and the state becomes End.
                    this.Finish();
                }
            }
        }

        /// <summary>
        /// Keeps each graphic's RGB and replaces only its alpha. Null entries, such as destroyed
        /// graphics, are skipped.
        /// </summary>
        protected void SetAphal(float phala)
        {
            if (graphicList != null && graphicList.Count > 0)
            {
                Graphic graphic = null;
                for (int i = 0; i < graphicList.Count; i++)
                {
                    graphic = graphicList[i];
                    if (graphic != null)
                    {
                        graphic.color = new Color(graphic.color.r, graphic.color.g, graphic.color.b, phala);
                    }
                }
            }
        }
    }
}
