using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class AchievementInfo
    {
        [SerializeField]
        private int mAchievementID;
        [SerializeField]
        private int mID;
        [SerializeField]
        private int mStage;

        public int AchievementID { get { return mAchievementID; } }
        public int ID { get { return mID; } }
        public int Stage { get { return mStage; } }
    }
}
