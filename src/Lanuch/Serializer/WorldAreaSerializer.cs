using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class WorldAreaSerializer : Serializer
    {
        public const string FileName = "WorldArea";
    }
}
