using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class RedeployButtonSerializer : Serializer
    {
        public const string FileName = "RedeployButton";
    }
}
