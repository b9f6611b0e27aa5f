using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class EffectTypeSerializer : Serializer
    {
        public const string FileName = "EffectType";
    }
}
