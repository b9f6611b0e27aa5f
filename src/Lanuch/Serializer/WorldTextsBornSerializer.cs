using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class WorldTextsBornSerializer : Serializer
    {
        public const string FileName = "WorldTextsBorn";
    }
}
