/*
 * Describes one formation and its nodes. FormationInfo holds an ID, a level-up value, a speed, a
 * texture name and an array of NodeInfo, and builds its four text properties on demand from the
 * ID. Each NodeInfo carries a type, soldier type, station name, x and z coordinates, width and
 * height strings, and a display offset.
 */
using UnityEngine;
using Civilization.Lanuch.Utils;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class FormationInfo
    {
        [SerializeField]
        private int mID;
        [SerializeField]
        private int mCanLevelUp;
        [SerializeField]
        private int mSpeed;
        [SerializeField]
        private string mTextureName;
        [SerializeField]
        private NodeInfo[] mArrays;

        public int ID { get { return mID; } }
        public int CanLevelUp { get { return mCanLevelUp; } }
        /// <summary>
        /// Computed on every read, not stored: each text getter passes its own fixed prefix and mID
        /// to LaunchUtils.StringBuilder, so all four depend on the ID alone.
        /// </summary>
        public string Name { get { return LaunchUtils.StringBuilder("FormationName", mID); } }
        public string Desc { get { return LaunchUtils.StringBuilder("FormationDecs", mID); } }
        public string Effect { get { return LaunchUtils.StringBuilder("FormationEffect", mID); } }
        public string Require { get { return LaunchUtils.StringBuilder("FormationRequire", mID); } }
        public int Speed { get { return mSpeed; } }
        public string TextureName { get { return mTextureName; } }

        public NodeInfo[] Arrays { get { return mArrays; } }

        /// <summary>
        /// Public and writable by any code, unlike the other members; nothing in this class reads
        /// or updates it.
        /// </summary>
        public int mCurIndex;
    }
    [System.Serializable]
    public class NodeInfo
    {
        [SerializeField]
        private int mtype;
        [SerializeField]
        private string msoliderType;
        [SerializeField]
        private string mStationName;
        [SerializeField]
        private float mx;
        [SerializeField]
        private float mz;
        [SerializeField]
        private string mWidht;
        [SerializeField]
        private string mHeight;
        [SerializeField]
        private float mDisPosX;
        [SerializeField]
        private float mDisPosY;

        /// <summary>
        /// The getters keep lowercase names; width and height return strings, while x and z return
        /// floats.
        /// </summary>
        public int type { get { return mtype; } }
        public string soldierType { get { return msoliderType; } }
        public string StationName { get { return mStationName; } }
        public float x { get { return mx; } }
        public float z { get { return mz; } }
        public string width { get { return mWidht; } }
        public string height { get { return mHeight; } }
        public float DisPosX { get { return mDisPosX; } }
        public float DisPosY { get { return mDisPosY; } }
    }
}
