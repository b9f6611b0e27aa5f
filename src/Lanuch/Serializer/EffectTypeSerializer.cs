using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class EffectTypeSerializer : Serializer
    {
        public const string FileName = "EffectType";

        [SerializeField]
        private EffectTypeInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

    }
}
