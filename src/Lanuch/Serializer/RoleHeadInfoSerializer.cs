using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class RoleHeadInfoSerializer : Serializer
    {
        public const string FileName = "RoleHeadInfo";

        [SerializeField]
        private RoleHeadInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        public RoleHeadInfo[] GetArray()
        {
            return mArrays;
        }
    }
}
