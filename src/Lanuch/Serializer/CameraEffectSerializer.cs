using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class CameraEffectSerializer : Serializer
    {
        public const string FileName = "CameraEffect";

        [SerializeField]
        private CameraEffectInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

    }
}
