using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class DynamicResTypeSerializer : Serializer
    {
        public const string FileName = "DynamicResType";

        [SerializeField]
        private DynamicResTypeInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// A resource of a dynamic type range whose row has no defenders is a treasure box.
        /// </summary>
        public bool bTreasureBox(int resID)
        {
            if (mArrays == null)
            {
                return false;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && resID >= mArrays[i].TypeBegin && resID <= mArrays[i].TypeEnd)
                {
                    return !mArrays[i].HaveDefender;
                }
            }
            return false;
        }
    }
}
