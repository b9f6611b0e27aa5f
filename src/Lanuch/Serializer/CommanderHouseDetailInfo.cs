/*
 * One commander house level: the level number with its HeroLeadership and Manpower values, all
 * integers read from serialized fields.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class CommanderHouseDetailInfo
    {
        [SerializeField]
        private int mLevel;
        [SerializeField]
        private int mHeroLeadership;
        [SerializeField]
        private int mManpower;

        public int Level { get { return mLevel; } }
        public int HeroLeadership { get { return mHeroLeadership; } }
        public int Manpower { get { return mManpower; } }
    }
}
