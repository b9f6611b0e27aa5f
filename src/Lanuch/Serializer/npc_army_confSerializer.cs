using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class npc_army_confSerializer : Serializer
    {
        public const string FileName = "npc_army_conf";
    }
}
