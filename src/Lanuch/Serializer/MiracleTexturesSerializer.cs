using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class MiracleTexturesSerializer : Serializer
    {
        public const string FileName = "MiracleTextures";
    }
}
