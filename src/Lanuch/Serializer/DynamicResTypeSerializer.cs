using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class DynamicResTypeSerializer : Serializer
    {
        public const string FileName = "DynamicResType";
    }
}
