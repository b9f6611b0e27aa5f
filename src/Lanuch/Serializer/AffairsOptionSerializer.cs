using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class AffairsOptionSerializer : Serializer
    {
        public const string FileName = "AffairsOption";
    }
}
