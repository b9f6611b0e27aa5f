/*
 * Holds the loaded PreLose table and finds a row by terrain value.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class PreLoseSerializer : Serializer
    {
        public const string FileName = "PreLose";

        [SerializeField]
        private PreLoseInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }


        /// <summary>
        /// Despite the method name, the key compared is each row's Terrain field. The first row
        /// with that terrain is returned, or null.
        /// </summary>
        public PreLoseInfo GetPreLoseInfoById(int terrain)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].Terrain == terrain)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
