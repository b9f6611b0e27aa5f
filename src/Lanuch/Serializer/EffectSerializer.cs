using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class EffectSerializer : Serializer
    {
        public const string FileName = "Effect";
    }
}
