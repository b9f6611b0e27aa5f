using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class PrestigeLevelSerializer : Serializer
    {
        public const string FileName = "PrestigeLevel";

        [SerializeField]
        private PrestigeLevelInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        private PrestigeLevelInfo GetByLevel(int level)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].Level == level)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The prop pack of the level, or an empty string.
        /// </summary>
        public string GetPropPackID(int level)
        {
            PrestigeLevelInfo info = GetByLevel(level);
            return info == null ? string.Empty : info.PropPackID;
        }

        /// <summary>
        /// Where the prestige stands between the MaxPrestige of the level below it (min) and the
        /// first level whose MaxPrestige is above it (max), from 0 to 1; rows ascend by level.
        /// </summary>
        public float GetLevelPercent(int prestige, out int min, out int max)
        {
            min = 0;
            max = 0;
            if (mArrays == null)
            {
                return 0f;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] == null)
                {
                    continue;
                }
                max = mArrays[i].MaxPrestige;
                if (prestige < max)
                {
                    break;
                }
                min = max;
            }
            if (max <= min)
            {
                return 1f;
            }
            return (float)(prestige - min) / (max - min);
        }

        /// <summary>
        /// The prestige that the level holds at most.
        /// </summary>
        public void GetPrestige(int level, out float total)
        {
            PrestigeLevelInfo info = GetByLevel(level);
            total = info == null ? 0f : info.MaxPrestige;
        }
    }
}
