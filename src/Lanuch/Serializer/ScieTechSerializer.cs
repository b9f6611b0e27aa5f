using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class ScieTechSerializer : Serializer
    {
        public const string FileName = "ScieTech";

        [SerializeField]
        private ScieTechInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

    }
}
