using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class RandomNameSerializer : Serializer
    {
        public const string FileName = "RandomName";
    }
}
