/*
 * Holds one achievement stage as Unity loads it from a serialized asset. It covers which
 * achievement and stage the row is, its description key, the progress the stage needs and its
 * award. The fields are private and serialized, and the public getters only read them.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// Serializable, together with the SerializeField private fields, lets Unity fill these values
    /// from the asset even though nothing in the class can set them.
    /// </summary>
    [System.Serializable]
    public class AchievementInfo
    {
        [SerializeField]
        private int mAchievementID;
        [SerializeField]
        private int mID;
        [SerializeField]
        private int mStage;
        [SerializeField]
        private string mDesc;
        /// <summary>
        /// mProgress is a long, so a stage target can be larger than the int range.
        /// </summary>
        [SerializeField]
        private long mProgress;
        [SerializeField]
        private int mAwardID;

        public int AchievementID { get { return mAchievementID; } }
        public int ID { get { return mID; } }
        public int Stage { get { return mStage; } }
        /// <summary>
        /// Text key of the stage's description.
        /// </summary>
        public string Desc { get { return mDesc; } }
        /// <summary>
        /// Progress needed to complete the stage.
        /// </summary>
        public long Progress { get { return mProgress; } }
        public int AwardID { get { return mAwardID; } }
    }
}
