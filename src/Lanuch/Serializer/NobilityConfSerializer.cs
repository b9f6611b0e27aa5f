/*
 * Holds the loaded NobilityConf table and finds rows by ID. Lookups return null before loading,
 * after Destroy, or when no row matches.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class NobilityConfSerializer : Serializer
    {
        public const string FileName = "NobilityConf";

        [SerializeField]
        private NobilityConfInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// A linear scan that returns the first non-null row whose ID equals key, so for duplicate
        /// IDs the earliest row wins.
        /// </summary>
        public NobilityConfInfo GetNobilityInfoById(int key)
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
