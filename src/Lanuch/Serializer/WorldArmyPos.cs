using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// The offsets around a world tile (and around a city) where melee and remote attackers line up.
    /// </summary>
    public class WorldArmyPos : Serializer
    {
        public const string FileName = "WorldArmyPos";

        [SerializeField]
        public List<ArmyPoint> AttackTilePos_Melee = null;

        [SerializeField]
        public List<ArmyPoint> AttackTilePos_Remote = null;

        [SerializeField]
        public List<ArmyPoint> AttackCityPos_Melee = null;

        [SerializeField]
        public List<ArmyPoint> AttackCityPos_Remote = null;
    }
}
