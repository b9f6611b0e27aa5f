/*
 * Holds one hero row's ID and raw skill text; Skill_rec parses that text into a SkillRec on every
 * read, so callers get a fresh object each time.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class CustomRecHeroInfo
    {
        /// <summary>
        /// The active skill a reloaded hero is given, read from "skillID:level".
        /// </summary>
        public class SkillRec
        {
            private string mSkill;

            public int SkillLevel { get; private set; }

            public SkillRec(string strRec)
            {
                if (string.IsNullOrEmpty(strRec))
                {
                    return;
                }
                // Text without a ':' still sets the skill: "1001" gives skill "1001" and level 0.
                string[] parts = strRec.Split(':');
                mSkill = parts[0];
                if (parts.Length > 1)
                {
                    int level;
                    // A non-numeric level fails TryParse, which leaves SkillLevel at 0.
                    int.TryParse(parts[1], out level);
                    SkillLevel = level;
                }
            }

            /// <summary>
            /// The configured skill, or defSkill when the row names none.
            /// </summary>
            public string GetSkill(string defSkill)
            {
                return string.IsNullOrEmpty(mSkill) ? defSkill : mSkill;
            }
        }

        [SerializeField]
        private int mID;
        [SerializeField]
        private string mSkill_rec;

        /// <summary>
        /// An empty mSkill_rec yields a SkillRec whose GetSkill returns the default and whose level
        /// is 0.
        /// </summary>
        public SkillRec Skill_rec { get { return new SkillRec(mSkill_rec); } }
        public int ID { get { return mID; } }
    }
}
