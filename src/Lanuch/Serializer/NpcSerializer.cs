using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class NpcSerializer : Serializer
    {
        public const string FileName = "Npc";
    }
}
