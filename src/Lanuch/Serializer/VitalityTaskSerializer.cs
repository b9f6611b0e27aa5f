/*
 * Serialized array of vitality tasks; GetData returns that array itself, not a copy, so changes to
 * it are seen here, and it is null after Destroy.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class VitalityTaskSerializer : Serializer
    {
        public const string FileName = "VitalityTask";

        [SerializeField]
        private VitalityTaskInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        public VitalityTaskInfo[] GetData()
        {
            return mArrays;
        }
    }
}
