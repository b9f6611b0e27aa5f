/*
 * Small holders that carry a tile coordinate, paired with either a canvas or a scene item type.
 */
using UnityEngine;
namespace Civilization.GameLogic.UI
{
    public class WorldSceneData
    {
        public uint mTileCoord;
        public Canvas mCanvas;
        public WorldSceneData(uint tileCoord, Canvas canvas)
        {
            this.mTileCoord = tileCoord;
            this.mCanvas = canvas;
        }
    }

    public class WorldSceneSubData
    {
        public uint mTileCoord;
        public WorldSceneItemType mWorldSceneItemType;
        public WorldSceneSubData(uint tileCoord, WorldSceneItemType worldSceneItemType)
        {
            mTileCoord = tileCoord;
            mWorldSceneItemType = worldSceneItemType;
        }
        /// <summary>
        /// Builds a key from a fixed prefix, the item type and the tile, so each type and tile pair
        /// maps to its own string.
        /// </summary>
        public string Timer { get { return API.StringHelper.StringBuilder("WorldSceneSubData", mWorldSceneItemType.ToString(), mTileCoord.ToString()); } }
    }
}
