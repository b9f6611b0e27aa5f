/*
 * One SoldierHeroLv row linking a soldier level to a hero level, read-only after Unity fills its
 * private fields.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class SoldierHeroLvInfo
    {
        [SerializeField]
        private int mSoldierLevel;
        [SerializeField]
        private int mHeroLevel;

        public int SoldierLevel { get { return mSoldierLevel; } }
        public int HeroLevel { get { return mHeroLevel; } }
    }
}
