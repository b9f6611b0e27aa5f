using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// Holds the loaded PositionConf table and finds rows by PositionID.
    /// </summary>
    public class PositionConfSerializer : Serializer
    {
        public const string FileName = "PositionConf";

        [SerializeField]
        private PositionConfInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// A linear scan on PositionID that returns the first non-null match. It returns null when
        /// the table is absent or no row matches.
        /// </summary>
        public PositionConfInfo GetPositionConfInfoByID(int key)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].PositionID == key)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
