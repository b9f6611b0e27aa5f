/*
 * Wraps one TimerSystem built in the constructor and passes named timer requests on to it,
 * choosing the timer mode for the caller. Queries and create calls return false, and the other
 * calls do nothing, when the system is null. Update drives the system through its OnSystemUpdate
 * hook.
 */
using Civilization.Core.Timer;
using Civilization.Launch.Helpers;
using Civilization.Core.Var;
using Civilization.Core.Interface;

namespace Civilization.Core.Helpers
{
	public class TimeHelper : BaseHelper, IUpdate
	{
		private TimerSystem m_Timer;
		public TimeHelper()
		{
			// Init receives the timer system before its OnSystemCreate hook runs.
			m_Timer = AllocHelper.CreateVar<TimerSystem>();

			Init(m_Timer);

			m_Timer.OnSystemCreate();
		}
		public bool IsHaveTimer(string strTimerName)
		{
			if (m_Timer != null)
			{
				return m_Timer.IsHaveTimer(strTimerName);
			}

			return false;
		}

		public bool IsHaveTimerPrefix(string strTimePrefix)
		{
			if (m_Timer != null)
			{
				return m_Timer.IsHaveTimerPrefix(strTimePrefix);
			}

			return false;
		}

		public void DestroyTimer(string strTimerName)
		{
			if (m_Timer != null)
			{
				m_Timer.DestroyLogicTimer(strTimerName);
			}
		}

		public void DestroyTimerPrefix(string strTimePrefix)
		{
			if (m_Timer != null)
			{
				m_Timer.DestroyLogicTimerByPrefix(strTimePrefix);
			}
		}

		public void ClearTimers()
		{
			if (m_Timer != null)
			{
				m_Timer.ClearTimers();
			}
		}

		/// <summary>
		/// Uses ONCE mode with no count; the overload below passes a count but still uses ONCE
		/// mode.
		/// </summary>
		public bool CreateNormalTimer(string strTimerName, float fDuration, OnTimerEvent onEvent, VarStore varStore = null)
		{
			if (m_Timer != null)
			{
				return m_Timer.CreateLogicTimer(strTimerName, (byte)TimerMode.ONCE, fDuration, onEvent, varStore);
			}

			return false;
		}

		public bool CreateNormalTimer(string strTimerName, float fDuration, int iCount, OnTimerEvent onEvent, VarStore varStore = null)
		{
			if (m_Timer != null)
			{
				return m_Timer.CreateLogicTimer(strTimerName, (byte)TimerMode.ONCE, fDuration, iCount, onEvent, varStore);
			}

			return false;
		}

		/// <summary>
		/// Same arguments as the single-shot form, but with LOOP mode.
		/// </summary>
		public bool CreateRepeatTimer(string strTimerName, float fDuration, OnTimerEvent onEvent, VarStore varStore = null)
		{
			if (m_Timer != null)
			{
				return m_Timer.CreateLogicTimer(strTimerName, (byte)TimerMode.LOOP, fDuration, onEvent, varStore);
			}

			return false;
		}

		/// <summary>
		/// The result is false when the system is null or when the system itself returns false.
		/// </summary>
		public bool UpdateDurationForCount(string strName, float fDuration)
		{
			if(m_Timer != null)
			{
				return m_Timer.UpdateDurationForCount(strName, fDuration);
			}

			return false;
		}

		public bool ResetDuration(string strName, float fDuration)
		{
			if (m_Timer != null)
			{
				return m_Timer.ResetDuration(strName, fDuration);
			}

			return false;
		}

		/// <summary>
		/// Uses LOOP_COUNT mode with a count callback; runImmediately is passed straight through
		/// and defaults to false.
		/// </summary>
		public bool CreateCountTimer(string strTimerName, float fDuration, OnTimerCountEvent onEvent, VarStore varStore = null, bool runImmediately = false)
		{
			if (m_Timer != null)
			{
				return m_Timer.CreateLogicTimer(strTimerName, (byte)TimerMode.LOOP_COUNT, fDuration, onEvent, varStore, runImmediately);
			}

			return false;
		}

		public void Update()
		{
			if(m_Timer != null)
			{
				m_Timer.OnSystemUpdate();
			}
		}
	}
}
