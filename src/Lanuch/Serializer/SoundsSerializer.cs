using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class SoundsSerializer : Serializer
    {
        public const string FileName = "Sounds";
    }
}
