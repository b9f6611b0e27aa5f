/*
 * Holds the loaded NpcCondition table and finds a condition row by ID. It returns null before
 * loading, after Destroy, or for an unknown ID.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class NpcConditionSerializer : Serializer
    {
        public const string FileName = "NpcCondition";

        [SerializeField]
        private NpcConditionInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// A linear scan that returns the first non-null row with the given ID, so repeated IDs
        /// after it are never returned.
        /// </summary>
        public NpcConditionInfo GetNpcCondition(int key)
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
