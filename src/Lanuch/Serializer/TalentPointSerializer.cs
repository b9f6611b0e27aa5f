using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class TalentPointSerializer : Serializer
    {
        public const string FileName = "TalentPoint";
    }
}
