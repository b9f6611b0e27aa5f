using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class RoleHeadInfoSerializer : Serializer
    {
        public const string FileName = "RoleHeadInfo";
    }
}
