using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class PositionConfSerializer : Serializer
    {
        public const string FileName = "PositionConf";
    }
}
