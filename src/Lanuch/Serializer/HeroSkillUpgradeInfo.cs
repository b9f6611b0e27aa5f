/*
 * A deserialized skill upgrade row for one Level, holding ConsumeMoneyID and ConsumeNum. Unity
 * fills the private fields, and the getters expose them read-only.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class HeroSkillUpgradeInfo
    {
        [SerializeField]
        private int mConsumeMoneyID;
        [SerializeField]
        private int mLevel;
        [SerializeField]
        private int mConsumeNum;

        public int ConsumeMoneyID { get { return mConsumeMoneyID; } }
        public int Level { get { return mLevel; } }
        public int ConsumeNum { get { return mConsumeNum; } }
    }
}
