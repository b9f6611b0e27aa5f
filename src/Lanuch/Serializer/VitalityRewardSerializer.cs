using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class VitalityRewardSerializer : Serializer
    {
        public const string FileName = "VitalityReward";

        [SerializeField]
        private VitalityRewardInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

    }
}
