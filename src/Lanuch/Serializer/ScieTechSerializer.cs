using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class ScieTechSerializer : Serializer
    {
        public const string FileName = "ScieTech";
    }
}
