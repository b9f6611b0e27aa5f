using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// The assets that are loaded ahead when entering the inner city.
    /// </summary>
    public class PreEnTryCitySerializer : Serializer
    {
        public const string FileName = "PreEnTryCity";

        [SerializeField]
        private PreEnTryCityInfo[] mArrays = null;

        public PreEnTryCityInfo[] Arrays
        {
            get { return mArrays; }
        }

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }
    }
}
