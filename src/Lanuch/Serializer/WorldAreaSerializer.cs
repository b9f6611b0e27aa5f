/*
 * Serialized array of world areas with lookups by ID or by X and Y position, each returning the
 * first match in array order or null, plus name lookups built on the ID lookup. Destroy drops the
 * array before the base cleanup, after which every lookup gives null or an empty string.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class WorldAreaSerializer : Serializer
    {
        public const string FileName = "WorldArea";

        [SerializeField]
        private WorldAreaInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }


        public WorldAreaInfo GetWorldAreaInfo(int id)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].ID == id)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Matches on position; the first entry with both X and Y equal wins.
        /// </summary>
        public WorldAreaInfo GetWorldAreaInfo(int x, int y)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].X == x && mArrays[i].Y == y)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The text key of the area's name, or an empty string.
        /// </summary>
        public string GetAreaNameById(int id)
        {
            WorldAreaInfo info = GetWorldAreaInfo(id);
            return info == null ? string.Empty : info.CityName;
        }

        /// <summary>
        /// Gives exactly what GetAreaNameById gives for the same id.
        /// </summary>
        public string GeTrueNameById(int id)
        {
            return GetAreaNameById(id);
        }
    }
}
