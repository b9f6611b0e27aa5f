using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class PosPicSerializer : Serializer
    {
        public const string FileName = "PosPic";
    }
}
