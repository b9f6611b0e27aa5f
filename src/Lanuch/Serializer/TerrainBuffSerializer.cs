/*
 * Serialized array of terrain buffs with a lookup by ID. The lookup scans in order and returns the
 * first match, or null when the array or a match is missing; Destroy clears the array before the
 * base cleanup.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class TerrainBuffSerializer : Serializer
    {
        public const string FileName = "TerrainBuff";

        [SerializeField]
        private TerrainBuffInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        public TerrainBuffInfo GetTerrainBuffInfo(int key)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].ID == key)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
