using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class BuildSpeedUpSerializer : Serializer
    {
        public const string FileName = "BuildSpeedUp";

        [SerializeField]
        private BuildSpeedUpInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

    }
}
