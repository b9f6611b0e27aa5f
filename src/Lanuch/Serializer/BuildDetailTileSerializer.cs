using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class BuildDetailTileSerializer : Serializer
    {
        public const string FileName = "BuildDetailTile";

        [SerializeField]
        private BuildDetailTileInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

    }
}
