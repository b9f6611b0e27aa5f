using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class ShopArenaSerializer : Serializer
    {
        public const string FileName = "ShopArena";
    }
}
