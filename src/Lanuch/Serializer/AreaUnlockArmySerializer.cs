/*
 * Holds the area unlock army table as a serialized array and finds one row by its ID. Destroy
 * clears the array first and then calls the base Destroy.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class AreaUnlockArmySerializer : Serializer
    {
        public const string FileName = "AreaUnlockArmy";

        [SerializeField]
        private AreaUnlockArmyInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// Matches on ID, not on ArmyID, and returns the first non-null match. It returns null when
        /// the array is null or no row matches.
        /// </summary>
        public AreaUnlockArmyInfo GetArmyInfo(int key)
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
