/*
 * Keeps the PropTopLimit rows and returns the first one whose Era equals the given key. It returns
 * null when none matches or the rows are cleared.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class PropTopLimitSerializer : Serializer
    {
        public const string FileName = "PropTopLimit";

        [SerializeField]
        private PropTopLimitInfo[] mArrays = null;

        /// <summary>
        /// Clears the rows before the base teardown, so later Get calls return null.
        /// </summary>
        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        public PropTopLimitInfo Get(int key)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].Era == key)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
