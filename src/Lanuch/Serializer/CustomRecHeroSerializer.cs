using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class CustomRecHeroSerializer : Serializer
    {
        public const string FileName = "CustomRecHero";
    }
}
