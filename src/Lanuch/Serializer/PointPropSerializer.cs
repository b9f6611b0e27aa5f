using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class PointPropSerializer : Serializer
    {
        public const string FileName = "PointProp";
    }
}
