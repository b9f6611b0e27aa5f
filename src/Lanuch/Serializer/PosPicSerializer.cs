using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// Holds the loaded PosPic table and hands out the whole table.
    /// </summary>
    public class PosPicSerializer : Serializer
    {
        public const string FileName = "PosPic";

        [SerializeField]
        private PosPicInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// Returns the array itself, not a copy. It is null before loading and after Destroy.
        /// </summary>
        public PosPicInfo[] GetData()
        {
            return mArrays;
        }
    }
}
