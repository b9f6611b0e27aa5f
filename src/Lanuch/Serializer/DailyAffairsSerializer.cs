using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class DailyAffairsSerializer : Serializer
    {
        public const string FileName = "DailyAffairs";
    }
}
