using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class BuildtileInfo
    {
        [SerializeField]
        private string mTileName;
        [SerializeField]
        private string mWidth;
        [SerializeField]
        private string mPosition;
        [SerializeField]
        private string mStyle;
        [SerializeField]
        private string mIcon;

        public string TileName { get { return mTileName; } }
        public string Width { get { return mWidth; } }
        public string Position { get { return mPosition; } }
        public string Style { get { return mStyle; } }
        public string Icon { get { return mIcon; } }
    }
}
