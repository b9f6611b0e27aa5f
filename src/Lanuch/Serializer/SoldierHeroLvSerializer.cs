using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class SoldierHeroLvSerializer : Serializer
    {
        public const string FileName = "SoldierHeroLv";
    }
}
