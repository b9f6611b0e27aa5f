/*
 * Keeps the formation challenge rows in a serialized array and finds the one for an army index.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class FormationChallengeSerializer : Serializer
    {
        public const string FileName = "FormationChallenge";

        [SerializeField]
        private FormationChallengeInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }


        /// <summary>
        /// Compares armyIndex with each non-null row's ArmyIndex in array order and returns the
        /// first equal one. It returns null if the array is null or nothing matches.
        /// </summary>
        public FormationChallengeInfo GetFormationChallengeInfo(int armyIndex)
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
