using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class AreasIDInfoClientSerializer : Serializer
    {
        public const string FileName = "AreasIDInfoClient";
    }
}
