using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class PercentBuildSerializer : Serializer
    {
        public const string FileName = "PercentBuild";
    }
}
