using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class AreasIDInfoClientSerializer : Serializer
    {
        public const string FileName = "AreasIDInfoClient";

        [SerializeField]
        private AreasidinfoclientInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

    }
}
