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

        public WorldAreaInfo GetWorldAreaInfo(int key)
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
