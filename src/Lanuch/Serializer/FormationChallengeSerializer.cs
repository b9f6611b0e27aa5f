using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class FormationChallengeSerializer : Serializer
    {
        public const string FileName = "FormationChallenge";
    }
}
