/*
 * Defines priority levels and a base class whose lifecycle hooks (create, load, update, late
 * update, unload, destroy) are empty, plus a message hook and a settable priority.
 */
using Civilization.Core.Var;

namespace Civilization.Core.Interface
{
	public class SystemPrior
	{
		public const int PRIOR_LOW = 1000;
		public const int PRIOR_NORMAL = 2000;
		public const int PRIOR_MIDDLE = 3000;
		public const int PRIOR_HIGH = 4000;
		public const int PRIOR_HIGHEST = 5000;
	}

	public class ISystem
	{
		/// <summary>
		/// Starts at the same value as PRIOR_NORMAL until SetPrior changes it.
		/// </summary>
		private int miPriorValue = 2000;

		public virtual void OnSystemCreate()
		{

		}

		public virtual void OnSystemLoad()
		{

		}

		public virtual void OnSystemUpdate()
		{

		}

		public virtual void OnSystemLateUpdate()
		{

		}

		public virtual void OnSystemUnload()
		{

		}

		public virtual void OnSystemDestroy()
		{

		}

        /// <summary>
        /// The base returns 0 for any message.
        /// </summary>
        public virtual int OnSystemMessage(int iMSGID, VarStore varStore)
        {
			return 0;
        }

		public void SetPrior(int iPriorValue)
		{
			miPriorValue = iPriorValue;
		}
		
		public int GetPriorValue()
		{
			return miPriorValue;
		}

    }
}
