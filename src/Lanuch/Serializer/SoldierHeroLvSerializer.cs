/*
 * Maps a soldier level to a hero level by scanning the SoldierHeroLv rows in order. It returns 0
 * when the rows are absent or the level is unlisted.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class SoldierHeroLvSerializer : Serializer
    {
        public const string FileName = "SoldierHeroLv";

        [SerializeField]
        private SoldierHeroLvInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// The hero level that a soldier level needs, or 0.
        /// </summary>
        public int GetHeroLv(int soldierLevel)
        {
            if (mArrays == null)
            {
                return 0;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].SoldierLevel == soldierLevel)
                {
                    // The HeroLevel of the first matching row is returned. A stored 0 cannot be
                    // told apart from no row.
                    return mArrays[i].HeroLevel;
                }
            }
            return 0;
        }
    }
}
