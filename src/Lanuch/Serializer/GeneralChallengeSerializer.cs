using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class GeneralChallengeSerializer : Serializer
    {
        public const string FileName = "GeneralChallenge";
    }
}
