using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class AffairsOptionSerializer : Serializer
    {
        public const string FileName = "AffairsOption";

        [SerializeField]
        private AffairsOptionInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

    }
}
