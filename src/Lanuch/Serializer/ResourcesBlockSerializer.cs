using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class ResourcesBlockSerializer : Serializer
    {
        public const string FileName = "ResourcesBlock";
    }
}
