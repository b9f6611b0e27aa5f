using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class BufferSerializer : Serializer
    {
        public const string FileName = "Buffer";
    }
}
