/*
 * Keeps the daily affairs rows in a serialized array and finds one by integer ID.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class DailyAffairsSerializer : Serializer
    {
        public const string FileName = "DailyAffairs";

        [SerializeField]
        private DailyAffairsInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// Makes one pass over the array per call and skips null slots. Null means no row has this
        /// ID or the array is null.
        /// </summary>
        public DailyAffairsInfo GetAffairsInfo(int key)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].ID == key)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
