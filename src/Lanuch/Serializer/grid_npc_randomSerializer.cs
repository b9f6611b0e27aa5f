using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class grid_npc_randomSerializer : Serializer
    {
        public const string FileName = "grid_npc_random";
    }
}
