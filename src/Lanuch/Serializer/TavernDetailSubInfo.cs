/*
 * One serialized tavern level entry whose region recruit cooldown is stored as a string and not
 * parsed here.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class TavernDetailSubInfo
    {
        [SerializeField]
        private int mLevel;
        [SerializeField]
        private string mRegionRecruitCD;

        public int Level { get { return mLevel; } }
        public string RegionRecruitCD { get { return mRegionRecruitCD; } }
    }
}
