/*
 * A deserialized inner army line: an integer ID, an ordered list of Vector3 path points, and two
 * long values, ForwardTime and BackTime. All are read through read-only getters.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class InnerArmyLineInfo
    {
        [SerializeField]
        private int mID;
        [SerializeField]
        private List<Vector3> mPaths;
        [SerializeField]
        private long mForwardTime;
        [SerializeField]
        private long mBackTime;

        public int ID { get { return mID; } }
        /// <summary>
        /// Hands out the stored list itself, so edits made by a caller change the row.
        /// </summary>
        public List<Vector3> Paths { get { return mPaths; } }
        public long ForwardTime { get { return mForwardTime; } }
        public long BackTime { get { return mBackTime; } }
    }
}
