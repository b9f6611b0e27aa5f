using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class FormationChallengeSerializer : Serializer
    {
        public const string FileName = "FormationChallenge";

        [SerializeField]
        private FormationChallengeInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

    }
}
