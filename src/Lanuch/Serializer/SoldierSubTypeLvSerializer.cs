using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class SoldierSubTypeLvSerializer : Serializer
    {
        public const string FileName = "SoldierSubTypeLv";

        [SerializeField]
        private SoldierLvTypeInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        public SoldierLvTypeInfo GetSoldierInfoByType(int key)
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
