using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class CorpsCostSerializer : Serializer
    {
        public const string FileName = "CorpsCost";
    }
}
