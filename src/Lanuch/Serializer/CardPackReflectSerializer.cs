using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class CardPackReflectSerializer : Serializer
    {
        public const string FileName = "CardPackReflect";
    }
}
