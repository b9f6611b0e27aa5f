using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class CreateRole_ContinentSerializer : Serializer
    {
        public const string FileName = "CreateRole_Continent";
    }
}
