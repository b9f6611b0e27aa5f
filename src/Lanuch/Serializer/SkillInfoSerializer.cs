using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class SkillInfoSerializer : Serializer
    {
        public const string FileName = "SkillInfo";
    }
}
