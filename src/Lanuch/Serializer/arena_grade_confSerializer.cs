using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class arena_grade_confSerializer : Serializer
    {
        public const string FileName = "arena_grade_conf";
    }
}
