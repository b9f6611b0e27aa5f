using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class AchievementSerializer : Serializer
    {
        public const string FileName = "Achievement";
    }
}
