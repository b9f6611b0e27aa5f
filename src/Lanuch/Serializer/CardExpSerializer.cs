using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class CardExpSerializer : Serializer
    {
        public const string FileName = "CardExp";
    }
}
