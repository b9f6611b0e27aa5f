/*
 * One serialized arena grade entry: ids, name, base and daily scores, troop and level figures and
 * a reward string, all read-only after Unity serialization. GradeID and Grade are separate fields;
 * arena_grade_confSerializer looks entries up by Grade, not GradeID.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class arena_grade_confInfo
    {
        [SerializeField]
        private int mGradeID;
        [SerializeField]
        private string mName;
        [SerializeField]
        private int mBaseScore;
        [SerializeField]
        private int mDailyScore;
        [SerializeField]
        private int mHeroTroops;
        [SerializeField]
        private int mPlayLevel;
        [SerializeField]
        private string mReward;
        [SerializeField]
        private int mGrade;

        public int GradeID { get { return mGradeID; } }
        public string Name { get { return mName; } }
        public int BaseScore { get { return mBaseScore; } }
        public int DailyScore { get { return mDailyScore; } }
        public int HeroTroops { get { return mHeroTroops; } }
        public int PlayLevel { get { return mPlayLevel; } }
        public string Reward { get { return mReward; } }
        public int Grade { get { return mGrade; } }
    }
}
