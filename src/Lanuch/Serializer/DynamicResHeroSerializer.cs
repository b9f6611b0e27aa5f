using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class DynamicResHeroSerializer : Serializer
    {
        public const string FileName = "DynamicResHero";
    }
}
