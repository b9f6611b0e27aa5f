/*
 * Unity component that calls a single registered callback every frame from Update. Registering
 * replaces any earlier callback, and unregistering or destroying the component clears it. Awake
 * marks the component to survive scene loads.
 */
namespace Civilization.Core.Timer
{
    using UnityEngine;

    public class TimerDriver : MonoBehaviour
    {
        public delegate void OnTimerUpdate();

        private OnTimerUpdate monTimerUpate = null;

        public TimerDriver() { }

        public void Awake()
        {
            //初始化
            GameDontDestroys.Instance.DontDestroyOnLoad(this);
        }

        public void RegistTimerUpdate(OnTimerUpdate onTimerUpdate)
        {
            // Only one callback is held; a second registration overwrites the first.
            monTimerUpate = onTimerUpdate;
        }

        public void UnRegistTimerUpdate()
        {
            monTimerUpate = null;
        }

        public void Update()
        {
            if (monTimerUpate != null)
            {
                monTimerUpate();
            }
        }

        public void OnDestroy()
        {
            monTimerUpate = null;
        }
    }
}
