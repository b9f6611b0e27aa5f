using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class BuildDetailTileSerializer : Serializer
    {
        public const string FileName = "BuildDetailTile";
    }
}
