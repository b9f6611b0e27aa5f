using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class AreaUnlockArmySerializer : Serializer
    {
        public const string FileName = "AreaUnlockArmy";
    }
}
