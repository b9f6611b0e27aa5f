using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class NpcActionSerializer : Serializer
    {
        public const string FileName = "NpcAction";
    }
}
