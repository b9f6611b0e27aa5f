using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class GameConfigSerializer : Serializer
    {
        public const string FileName = "GameConfig";
    }
}
