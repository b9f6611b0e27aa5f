using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class SystemBroadCastSerializer : Serializer
    {
        public const string FileName = "SystemBroadCast";
    }
}
