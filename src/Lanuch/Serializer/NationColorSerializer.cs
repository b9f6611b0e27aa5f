using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class NationColorSerializer : Serializer
    {
        public const string FileName = "NationColor";

        [SerializeField]
        private NationColorInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }


        public NationColorInfo GetClr(int id)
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
        /// Nothing to prepare: the rows are read as loaded.
        /// </summary>
        public void Init()
        {
        }
    }
}
