using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class PreLoseSerializer : Serializer
    {
        public const string FileName = "PreLose";

        [SerializeField]
        private PreLoseInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

    }
}
