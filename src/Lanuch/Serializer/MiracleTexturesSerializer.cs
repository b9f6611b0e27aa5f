using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class MiracleTexturesSerializer : Serializer
    {
        public const string FileName = "MiracleTextures";

        [SerializeField]
        private MiracleTexturesInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

    }
}
