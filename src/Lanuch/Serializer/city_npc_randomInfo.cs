using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class city_npc_randomInfo
    {
    }
}
