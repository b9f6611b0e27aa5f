/*
 * A deserialized inner city chunk row keyed by ChunkID. It holds the chunk's area, city type,
 * layer, size, two separate positions (Position and ModelPosition), a model path, and lists of
 * build types and NPC IDs. Unity fills the private fields, and the getters expose them read-only.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class InnerCityChunkInfo
    {
        /// <summary>
        /// Stored as an int, not a bool; this class gives its values no meaning.
        /// </summary>
        [SerializeField]
        private int mUnlockDefault;
        [SerializeField]
        private List<int> mBuildTypeList;
        [SerializeField]
        private int mChunkID;
        /// <summary>
        /// ModelPosition is separate from Position further down, so the model can sit apart from
        /// the chunk's own position.
        /// </summary>
        [SerializeField]
        private Vector3 mModelPosition;
        [SerializeField]
        private float mHeight;
        [SerializeField]
        private float mWidth;
        [SerializeField]
        private int mCityType;
        [SerializeField]
        private int mAreaID;
        [SerializeField]
        private int mLayer;
        [SerializeField]
        private Vector3 mPosition;
        [SerializeField]
        private string mModelPath;
        [SerializeField]
        private List<int> mNpcID;

        public int UnlockDefault { get { return mUnlockDefault; } }
        /// <summary>
        /// BuildTypeList and NpcID hand out their stored lists; an edit by a caller alters the
        /// loaded chunk.
        /// </summary>
        public List<int> BuildTypeList { get { return mBuildTypeList; } }
        public int ChunkID { get { return mChunkID; } }
        public Vector3 ModelPosition { get { return mModelPosition; } }
        public float Height { get { return mHeight; } }
        public float Width { get { return mWidth; } }
        public int CityType { get { return mCityType; } }
        public int AreaID { get { return mAreaID; } }
        public int Layer { get { return mLayer; } }
        public Vector3 Position { get { return mPosition; } }
        public string ModelPath { get { return mModelPath; } }
        public List<int> NpcID { get { return mNpcID; } }
    }
}
