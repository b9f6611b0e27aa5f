/*
 * Holds the loaded NpcAction table and finds an action row by ID. It returns null before loading,
 * after Destroy, or for an unknown ID.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class NpcActionSerializer : Serializer
    {
        public const string FileName = "NpcAction";

        [SerializeField]
        private NpcActionInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// A linear first-match scan over the rows. Null rows are skipped, and duplicate IDs
        /// resolve to the earliest row.
        /// </summary>
        public NpcActionInfo GetNpcAction(int key)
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
