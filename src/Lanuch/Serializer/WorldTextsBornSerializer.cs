/*
 * Serialized array of born texts; Datas returns that array itself, so changes to it are seen here,
 * and it is null after Destroy.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class WorldTextsBornSerializer : Serializer
    {
        public const string FileName = "WorldTextsBorn";

        [SerializeField]
        private WorldTextsBornInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        public WorldTextsBornInfo[] Datas
        {
            get { return mArrays; }
        }
    }
}
