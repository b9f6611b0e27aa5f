using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class SevenLoginSerializer : Serializer
    {
        public const string FileName = "SevenLogin";
    }
}
