using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class BuildSpeedUpSerializer : Serializer
    {
        public const string FileName = "BuildSpeedUp";
    }
}
