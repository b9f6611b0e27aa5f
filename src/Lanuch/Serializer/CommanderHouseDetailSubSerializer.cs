/*
 * Keeps CommanderHouseDetailSub rows in a serialized array and returns them by position; a null
 * array is read as zero rows.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class CommanderHouseDetailSubSerializer : Serializer
    {
        public const string FileName = "CommanderHouseDetailSub";

        /// <summary>
        /// Nothing here sets it except Destroy, which nulls it; both readers guard against null.
        /// </summary>
        [SerializeField]
        private CommanderHouseDetailSubInfo[] mArrays = null;

        public int Count
        {
            get
            {
                if (mArrays == null)
                {
                    return 0;
                }
                return mArrays.Length;
            }
        }

        /// <summary>
        /// Row by index, 0 to Count - 1; out-of-range values return null.
        /// </summary>
        public CommanderHouseDetailSubInfo GetCommanderHouseDetailSubInfo(int index)
        {
            if (mArrays == null || index < 0 || index > mArrays.Length - 1)
            {
                return null;
            }
            return mArrays[index];
        }

        /// <summary>
        /// Rows are dropped before the base class's own teardown runs, so the table reads empty
        /// afterwards.
        /// </summary>
        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }
    }
}
