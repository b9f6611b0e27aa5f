using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class EliteChallengeSerializer : Serializer
    {
        public const string FileName = "EliteChallenge";
    }
}
