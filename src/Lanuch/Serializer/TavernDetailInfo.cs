/*
 * One serialized tavern level entry: the level and its world recruit cooldown, read-only once
 * Unity serialization fills them.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class TavernDetailInfo
    {
        [SerializeField]
        private int mLevel;
        [SerializeField]
        private int mWorldRecruitCD;

        public int Level { get { return mLevel; } }
        public int WorldRecruitCD { get { return mWorldRecruitCD; } }
    }
}
