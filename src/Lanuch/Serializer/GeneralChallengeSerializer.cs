using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class GeneralChallengeSerializer : Serializer
    {
        public const string FileName = "GeneralChallenge";

        [SerializeField]
        private GeneralChallengeInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

    }
}
