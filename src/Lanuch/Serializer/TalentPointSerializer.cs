/*
 * Holds the TalentPoint rows and finds the first one matching both a tree id and a point name. It
 * returns null when the rows are missing or nothing matches.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class TalentPointSerializer : Serializer
    {
        public const string FileName = "TalentPoint";

        [SerializeField]
        private TalentPointInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// The point of the tree that the named node stands for.
        /// </summary>
        public TalentPointInfo GetTalentPointInfo(int treeID, string pointName)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                // Both keys must match, so the same point name under another tree is passed over.
                // The name is compared exactly as text.
                if (mArrays[i] != null && mArrays[i].TreeID == treeID && mArrays[i].PointName == pointName)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
