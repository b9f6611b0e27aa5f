using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class MainCitySceneConfigSerializer : Serializer
    {
        public const string FileName = "MainCitySceneConfig";
    }
}
