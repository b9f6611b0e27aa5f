using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class PrestigeLevelSerializer : Serializer
    {
        public const string FileName = "PrestigeLevel";
    }
}
