using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class TalentTreeSerializer : Serializer
    {
        public const string FileName = "TalentTree";
    }
}
