using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class PriorityConfSerializer : Serializer
    {
        public const string FileName = "PriorityConf";
    }
}
