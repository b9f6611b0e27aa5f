/*
 * Holds one area row as Unity serializes it, for use by AreaInfoRecSerializer. The row has its ID
 * and area ID, its unlock flag and army, its chunk list, model and cloud effect paths, city type,
 * layer, position and size. All of these are read-only; RegionState is the one exception and is
 * set at run time.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class AreaInfoRecInfo
    {
        [SerializeField]
        private int mID;
        [SerializeField]
        private bool mNeedUnlock;
        [SerializeField]
        private int mArmyID;
        [SerializeField]
        private List<int> mChunkList;
        [SerializeField]
        private string mModelPath;
        [SerializeField]
        private int mAreaID;
        [SerializeField]
        private int mCityType;
        [SerializeField]
        private int mLayer;
        /// <summary>
        /// mPosition is a Unity Vector3 that is serialized directly, with all three components.
        /// </summary>
        [SerializeField]
        private Vector3 mPosition;
        [SerializeField]
        private string mCloudEffectPath;
        [SerializeField]
        private float mWidth;
        [SerializeField]
        private float mHeight;

        public bool NeedUnlock { get { return mNeedUnlock; } }
        public int ArmyID { get { return mArmyID; } }
        /// <summary>
        /// ChunkList returns the serialized list object itself and not a copy.
        /// </summary>
        public List<int> ChunkList { get { return mChunkList; } }
        public string ModelPath { get { return mModelPath; } }
        /// <summary>
        /// An auto-property without SerializeField, so Unity does not load it from the asset. It
        /// starts at 0 and changes only when code assigns it.
        /// </summary>
        public int RegionState { get; set; }
        public int AreaID { get { return mAreaID; } }
        public int CityType { get { return mCityType; } }
        public int Layer { get { return mLayer; } }
        public Vector3 Position { get { return mPosition; } }
        public string CloudEffectPath { get { return mCloudEffectPath; } }
        public float Width { get { return mWidth; } }
        public float Height { get { return mHeight; } }
        /// <summary>
        /// ID is the key that AreaInfoRecSerializer looks rows up by; AreaID is a separate column.
        /// </summary>
        public int ID { get { return mID; } }
    }
}
