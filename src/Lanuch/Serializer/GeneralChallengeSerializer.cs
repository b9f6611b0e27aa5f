/*
 * Keeps the general challenge rows in a serialized array, finds one by round ID and reports how
 * many slots the array has.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class GeneralChallengeSerializer : Serializer
    {
        public const string FileName = "GeneralChallenge";

        [SerializeField]
        private GeneralChallengeInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }


        public GeneralChallengeInfo GetGeneralChallengeInfo(int roundID)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].RoundID == roundID)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public int Count
        {
            // Counts array slots, null ones included, and gives 0 when the array is null. So Count
            // can exceed the number of rows GetGeneralChallengeInfo can return.
            get { return mArrays == null ? 0 : mArrays.Length; }
        }
    }
}
