using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class ClimateBuffSerializer : Serializer
    {
        public const string FileName = "ClimateBuff";
    }
}
