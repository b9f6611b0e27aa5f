using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class VitalityTaskSerializer : Serializer
    {
        public const string FileName = "VitalityTask";
    }
}
