using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class RedeployTipsSerializer : Serializer
    {
        public const string FileName = "RedeployTips";
    }
}
