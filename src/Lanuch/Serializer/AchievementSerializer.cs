/*
 * Holds the achievement table as an array that Unity serializes, and looks up one stage by ID and
 * stage number. Destroy drops the array, after which every lookup returns null.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class AchievementSerializer : Serializer
    {
        public const string FileName = "Achievement";

        [SerializeField]
        private AchievementInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }


        /// <summary>
        /// Matches on ID and Stage, not on AchievementID, and returns the first row where both are
        /// equal. For example, id 3 with stage 2 skips a row with ID 3 and Stage 1. Null rows are
        /// skipped, and null is returned when nothing matches.
        /// </summary>
        public AchievementInfo GetAchievementInfoByID(int id, int stage)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].ID == id && mArrays[i].Stage == stage)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
