/*
 * Serialized array of grid NPC entries looked up by a Type and Level pair; the scan returns the
 * first entry matching both, or null when the array is null or holds no match, and Destroy drops
 * the array first.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class grid_npc_randomSerializer : Serializer
    {
        public const string FileName = "grid_npc_random";

        [SerializeField]
        private grid_npc_randomInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }


        public grid_npc_randomInfo GetInfo(int type, int level)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].Type == type && mArrays[i].Level == level)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
