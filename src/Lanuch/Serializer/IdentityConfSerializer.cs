/*
 * Holds identity config rows as a serialized field with no lookup methods; Destroy drops the array
 * before the base cleanup.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class IdentityConfSerializer : Serializer
    {
        public const string FileName = "IdentityConf";

        [SerializeField]
        private IdentityConfInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }
    }
}
