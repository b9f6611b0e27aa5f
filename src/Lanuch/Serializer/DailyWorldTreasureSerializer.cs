using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class DailyWorldTreasureSerializer : Serializer
    {
        public const string FileName = "DailyWorldTreasure";
    }
}
