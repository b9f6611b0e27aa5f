/*
 * Serialized array of arena grade entries with a lookup that scans for the first entry whose Grade
 * matches, giving null when none does or the array is null.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class arena_grade_confSerializer : Serializer
    {
        public const string FileName = "arena_grade_conf";

        [SerializeField]
        private arena_grade_confInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }


        public arena_grade_confInfo GetArenaGradeConfInfo(int grade)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].Grade == grade)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the array itself, null when nothing was serialized or after Destroy.
        /// </summary>
        public arena_grade_confInfo[] GetArenaGradeConfInfos()
        {
            return mArrays;
        }
    }
}
