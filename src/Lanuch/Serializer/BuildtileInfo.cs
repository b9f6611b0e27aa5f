/*
 * Describes one tile by a name, width, position, style and icon. These are serialized private
 * fields exposed through read-only getters, and no code here writes them.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class BuildtileInfo
    {
        [SerializeField]
        private string mTileName;
        [SerializeField]
        private float mWidth;
        [SerializeField]
        private Vector3 mPosition;
        [SerializeField]
        private int mStyle;
        [SerializeField]
        private string mIcon;

        public string TileName { get { return mTileName; } }
        public float Width { get { return mWidth; } }
        public Vector3 Position { get { return mPosition; } }
        public int Style { get { return mStyle; } }
        public string Icon { get { return mIcon; } }
    }
}
