using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class NpcConditionSerializer : Serializer
    {
        public const string FileName = "NpcCondition";
    }
}
