using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class CostTaxationConfigSerializer : Serializer
    {
        public const string FileName = "CostTaxationConfig";
    }
}
