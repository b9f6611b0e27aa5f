using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class NationColorSerializer : Serializer
    {
        public const string FileName = "NationColor";
    }
}
