/*
 * Looks up RecruitingRedif rows by the pair of redif type and level, scanning the stored array in
 * order. It returns null when the rows are missing or no pair matches.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class RecruitingRedifSerializer : Serializer
    {
        public const string FileName = "RecruitingRedif";

        [SerializeField]
        private RecruitingredifInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }


        public RecruitingredifInfo GetRecruitingredifInfo(int redifType, int level)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                // Both fields must match: a row with the right type but another level is passed
                // over.
                if (mArrays[i] != null && mArrays[i].RedifType == redifType && mArrays[i].Level == level)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
