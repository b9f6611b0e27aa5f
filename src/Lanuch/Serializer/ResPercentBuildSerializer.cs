using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class ResPercentBuildSerializer : Serializer
    {
        public const string FileName = "ResPercentBuild";
    }
}
