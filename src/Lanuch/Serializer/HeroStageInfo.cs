/*
 * A deserialized hero stage row with ConsumeMoney and TargetStage. AddPropsID and ConfigID are
 * kept as raw strings, and nothing here parses them. Unity fills the private fields, and the
 * getters are read-only.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class HeroStageInfo
    {
        [SerializeField]
        private string mAddPropsID;
        [SerializeField]
        private int mConsumeMoney;
        [SerializeField]
        private int mTargetStage;
        [SerializeField]
        private string mConfigID;

        public string AddPropsID { get { return mAddPropsID; } }
        public int ConsumeMoney { get { return mConsumeMoney; } }
        public int TargetStage { get { return mTargetStage; } }
        public string ConfigID { get { return mConfigID; } }
    }
}
