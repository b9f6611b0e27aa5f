using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class AreaInfoRecSerializer : Serializer
    {
        public const string FileName = "AreaInfoRec";
    }
}
