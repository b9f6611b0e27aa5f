using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class ResourcesIconSerializer : Serializer
    {
        public const string FileName = "ResourcesIcon";
    }
}
