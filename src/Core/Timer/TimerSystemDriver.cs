/*
 * Unity component that, each frame, calls an update callback and then a late-update callback, both
 * from its own Update, in that order. Each slot holds one callback, and registering replaces it.
 * UnRegistTimerUpdate and OnDestroy clear both slots. Awake marks the component to survive scene
 * loads.
 */
namespace Civilization.Core.Timer
{
    using UnityEngine;

    public class TimerSystemDriver : MonoBehaviour
    {
        public delegate void OnTimerUpdate();

        private OnTimerUpdate monTimerUpdate = null;
        private OnTimerUpdate monTimerLateUpdate = null;

        public TimerSystemDriver() { }

        public void Awake()
        {
            //初始化
            GameDontDestroys.Instance.DontDestroyOnLoad(this);
        }

        public void RegistTimerUpdate(OnTimerUpdate onTimerUpdate)
        {
            monTimerUpdate = onTimerUpdate;
        }

        /// <summary>
        /// Despite the name, this callback runs inside Update, right after the update callback, and
        /// not in Unity's LateUpdate.
        /// </summary>
        public void RegistTimerLateUpdate(OnTimerUpdate onTimerUpdate)
        {
            monTimerLateUpdate = onTimerUpdate;
        }

        public void UnRegistTimerUpdate()
        {
            monTimerUpdate = null;
            monTimerLateUpdate = null;
        }

        /// <summary>
        /// The update callback always runs before the late callback within the same frame.
        /// </summary>
        public void Update()
        {
            if (monTimerUpdate != null)
            {
                monTimerUpdate();
            }

            if (monTimerLateUpdate != null)
            {
                monTimerLateUpdate();
            }
        }

        public void OnDestroy()
        {
            monTimerUpdate = null;
            monTimerLateUpdate = null;
        }
    }
}
