using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class CustomRecHeroInfo
    {
        [SerializeField]
        private int mID;
        [SerializeField]
        private string mSkill_rec;

        public string Skill_rec { get { return mSkill_rec; } }
        public int ID { get { return mID; } }
    }
}
