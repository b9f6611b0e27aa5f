using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class EliteChallengeSerializer : Serializer
    {
        public const string FileName = "EliteChallenge";

        [SerializeField]
        private EliteChallengeInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

    }
}
