/*
 * Holds the loaded NpcAIConf table and finds rows by ID. It returns null before loading, after
 * Destroy, or when no row matches.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class NpcAIConfSerializer : Serializer
    {
        public const string FileName = "NpcAIConf";

        [SerializeField]
        private NpcAIConfInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// Walks the rows in order and returns the first non-null one with a matching ID. Each call
        /// costs time in proportion to the table size.
        /// </summary>
        public NpcAIConfInfo GetNpcAIConfInfo(int key)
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
