using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class ResourcesBlockSerializer : Serializer
    {
        public const string FileName = "ResourcesBlock";

        [SerializeField]
        private ResourcesblockInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        public ResourcesblockInfo GetRscByCard(string key)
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

        public ResourcesblockInfo GetResourcesblockInfo(int key)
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
