using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class Dskill_marchInfo
    {
    }
}
