using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class NobilityConfSerializer : Serializer
    {
        public const string FileName = "NobilityConf";
    }
}
