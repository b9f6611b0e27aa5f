using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class SoundsSerializer : Serializer
    {
        public const string FileName = "Sounds";

        [SerializeField]
        private SoundsInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

    }
}
