using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class VitalityRewardSerializer : Serializer
    {
        public const string FileName = "VitalityReward";
    }
}
