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

    }
}
