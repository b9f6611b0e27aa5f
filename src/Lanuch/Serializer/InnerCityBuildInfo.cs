/*
 * A deserialized description of one inner city building type, keyed by BuildType. It holds display
 * strings, a model path, Vector3 placement values, effect IDs, a count limit, a layer and a
 * footprint size. Unity fills the private [SerializeField] fields when the owning table loads. The
 * getters only read them, so a row stays as loaded unless a caller edits the Functions list it is
 * handed. The Vector3 values are structs, so their getters return copies.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class InnerCityBuildInfo
    {
        [SerializeField]
        private int mBuildType;
        /// <summary>
        /// Integer function IDs in table order; nothing here checks them against any other table.
        /// </summary>
        [SerializeField]
        private List<int> mFunctions;
        [SerializeField]
        private string mBuildName;
        [SerializeField]
        private string mBuildIcon;
        [SerializeField]
        private int mSoldierLvType;
        [SerializeField]
        private string mBuildDescribe;
        /// <summary>
        /// Vector3 is a value type: the getter returns a copy, and changing that copy leaves the
        /// stored offset unchanged.
        /// </summary>
        [SerializeField]
        private Vector3 mBuildHeadOffset;
        [SerializeField]
        private string mModelPath;
        [SerializeField]
        private Vector3 mViewPosition;
        [SerializeField]
        private Vector3 mViewScale;
        [SerializeField]
        private int mLevelUpEffectID;
        [SerializeField]
        private int mMaxNum;
        [SerializeField]
        private int mLayer;
        /// <summary>
        /// Width and Height are floats and carry no unit or bounds check here.
        /// </summary>
        [SerializeField]
        private float mWidth;
        [SerializeField]
        private float mHeight;
        [SerializeField]
        private int mUpgradeEffectID;
        /// <summary>
        /// Field name kept as spelled, because Unity matches serialized data to field names and
        /// renaming it would stop it loading.
        /// </summary>
        [SerializeField]
        private string mNormalIdelSound;

        public int BuildType { get { return mBuildType; } }
        /// <summary>
        /// Returns the list reference, not a copy, so changes by one caller are seen by every other
        /// reader of this row.
        /// </summary>
        public List<int> Functions { get { return mFunctions; } }
        public string BuildName { get { return mBuildName; } }
        public string BuildIcon { get { return mBuildIcon; } }
        public int SoldierLvType { get { return mSoldierLvType; } }
        public string BuildDescribe { get { return mBuildDescribe; } }
        public Vector3 BuildHeadOffset { get { return mBuildHeadOffset; } }
        public string ModelPath { get { return mModelPath; } }
        public Vector3 ViewPosition { get { return mViewPosition; } }
        public Vector3 ViewScale { get { return mViewScale; } }
        public int LevelUpEffectID { get { return mLevelUpEffectID; } }
        public int MaxNum { get { return mMaxNum; } }
        public int Layer { get { return mLayer; } }
        public float Width { get { return mWidth; } }
        public float Height { get { return mHeight; } }
        public int UpgradeEffectID { get { return mUpgradeEffectID; } }
        public string NormalIdelSound { get { return mNormalIdelSound; } }
    }
}
