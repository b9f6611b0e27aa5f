using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class SoldierSubTypeLvSerializer : Serializer
    {
        public const string FileName = "SoldierSubTypeLv";
    }
}
