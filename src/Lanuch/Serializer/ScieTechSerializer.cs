/*
 * Holds the ScieTech rows and returns the first one whose ScieTechID equals the given id. It
 * returns null when none matches or the rows are gone.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class ScieTechSerializer : Serializer
    {
        public const string FileName = "ScieTech";

        [SerializeField]
        private ScieTechInfo[] mArrays = null;

        /// <summary>
        /// Clears the rows before the base teardown, so GetScieTechInfo returns null afterwards.
        /// </summary>
        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }


        public ScieTechInfo GetScieTechInfo(int id)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].ScieTechID == id)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
