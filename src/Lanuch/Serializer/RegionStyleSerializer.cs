using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class RegionStyleSerializer : Serializer
    {
        public const string FileName = "RegionStyle";
    }
}
