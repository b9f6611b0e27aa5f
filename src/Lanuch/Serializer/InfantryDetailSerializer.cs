/*
 * Holds infantry production detail rows and serves them by array position, with Count as the row
 * count.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// 步兵生产详细信息
    /// </summary>
    public class InfantryDetailSerializer : Serializer
    {
        public const string FileName = "InfantryDetail";

        [SerializeField]
        private InfantryDetailInfo[] mArrays = null;

        public int Count
        {
            get
            {
                // Count reads 0 when the array is null, as after Destroy.
                if (mArrays == null)
                {
                    return 0;
                }
                else
                {
                    return mArrays.Length;
                }
            }
        }

        /// <summary>
        /// 根据索引获取步兵生产详细信息
        /// </summary>
        public InfantryDetailInfo GetInfantryDetailInfo(int index)
        {
            // Indices outside 0 to Length - 1 return null; e.g. with 3 rows, index 3 gives null
            // and index 2 gives the last row.
            if (index < 0 || index > mArrays.Length - 1)
            {
                return null;
            }
            return mArrays[index];
        }

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }
    }
}
