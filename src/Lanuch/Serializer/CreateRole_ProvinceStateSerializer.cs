using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class CreateRole_ProvinceStateSerializer : Serializer
    {
        public const string FileName = "CreateRole_ProvinceState";
    }
}
