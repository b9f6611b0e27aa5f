using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class ExpLevelDiffSerializer : Serializer
    {
        public const string FileName = "ExpLevelDiff";
    }
}
