using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class TerrainBuffSerializer : Serializer
    {
        public const string FileName = "TerrainBuff";
    }
}
