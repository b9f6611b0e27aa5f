using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class PropAffectSerializer : Serializer
    {
        public const string FileName = "PropAffect";

        [SerializeField]
        private PropAffectInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

    }
}
