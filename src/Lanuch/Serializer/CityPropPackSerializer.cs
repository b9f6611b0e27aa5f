using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class CityPropPackSerializer : Serializer
    {
        public const string FileName = "CityPropPack";
    }
}
