/*
 * Serialized array of NPC army entries with a lookup by ID that returns the first match in array
 * order, or null when the array is null or holds no match; Destroy drops the array before the base
 * cleanup.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class npc_army_confSerializer : Serializer
    {
        public const string FileName = "npc_army_conf";

        [SerializeField]
        private npc_army_confInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        public npc_army_confInfo GetNpcArmy(int key)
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
