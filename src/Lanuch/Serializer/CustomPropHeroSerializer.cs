using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class CustomPropHeroSerializer : Serializer
    {
        public const string FileName = "CustomPropHero";
    }
}
