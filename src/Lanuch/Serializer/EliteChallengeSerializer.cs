/*
 * Keeps the elite challenge rows in a serialized array and finds the one for an army index.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class EliteChallengeSerializer : Serializer
    {
        public const string FileName = "EliteChallenge";

        [SerializeField]
        private EliteChallengeInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }


        /// <summary>
        /// Rows are matched on ArmyIndex, and the earliest non-null match is returned. It returns
        /// null when the array is null or no row has that index.
        /// </summary>
        public EliteChallengeInfo GetEliteChallengeInfo(int armyIndex)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].ArmyIndex == armyIndex)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
