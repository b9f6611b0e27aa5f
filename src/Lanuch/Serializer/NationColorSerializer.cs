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


        /// <summary>
        /// Colour ids are the row indices; null out of range.
        /// </summary>
        public NationColorInfo GetClr(int id)
        {
            if (mArrays == null || id < 0 || id >= mArrays.Length)
            {
                return null;
            }
            return mArrays[id];
        }

        public int Count
        {
            get { return mArrays == null ? 0 : mArrays.Length; }
        }

        /// <summary>
        /// Nothing to prepare: the rows are read as loaded.
        /// </summary>
        public void Init()
        {
        }
    }
}
