/*
 * Maps a task id to the login day of the first SevenLogin row that carries it. It returns 0 when
 * the rows are missing or the task is absent.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class SevenLoginSerializer : Serializer
    {
        public const string FileName = "SevenLogin";

        [SerializeField]
        private SevenLoginInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// The login day of the task, or 0 for a task of no day.
        /// </summary>
        public int GetDayByTaskID(int taskID)
        {
            if (mArrays == null)
            {
                return 0;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].TaskID == taskID)
                {
                    // The day of the first matching row is returned. If a task id appears twice,
                    // only the earlier row's day is ever used.
                    return mArrays[i].Day;
                }
            }
            return 0;
        }
    }
}
