using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class NpcAIConfSerializer : Serializer
    {
        public const string FileName = "NpcAIConf";
    }
}
