/*
 * Holds RedeployButton rows and returns the first one whose ID equals the key. Null means no
 * match, or that the rows were never set or were cleared by Destroy.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class RedeployButtonSerializer : Serializer
    {
        public const string FileName = "RedeployButton";

        [SerializeField]
        private RedeployButtonInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        public RedeployButtonInfo GetButtonInfoById(int key)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                // Null entries are skipped rather than read, so a gap in the array cannot throw
                // here.
                if (mArrays[i] != null && mArrays[i].ID == key)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
