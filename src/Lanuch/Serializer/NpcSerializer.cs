using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class NpcSerializer : Serializer
    {
        public const string FileName = "Npc";

        [SerializeField]
        private NpcInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }


        public NpcInfo GetNpcInfo(int npcID)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].NpcID == npcID)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
