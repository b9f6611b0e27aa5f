using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class PreLoseSerializer : Serializer
    {
        public const string FileName = "PreLose";
    }
}
