/*
 * Scene settings for one city. MainCity tells the main city's row from a sub-city's row, and the
 * serializer looks rows up by that flag. Each row carries its own CityconfigInfo array and four
 * integer bound lists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class MainCitySceneConfigInfo
    {
        [SerializeField]
        private bool mMainCity;
        /// <summary>
        /// The nested CityconfigInfo array; Unity serializes it as part of this row.
        /// </summary>
        [SerializeField]
        private CityconfigInfo[] mArrays;
        [SerializeField]
        private List<int> mBoundMaxX;
        [SerializeField]
        private List<int> mBoundMinX;
        [SerializeField]
        private List<int> mBoundMaxY;
        [SerializeField]
        private List<int> mBoundMinY;

        /// <summary>
        /// The bound getters return their stored lists, so edits by callers alter this row.
        /// </summary>
        public List<int> BoundMaxX { get { return mBoundMaxX; } }
        public List<int> BoundMinX { get { return mBoundMinX; } }
        public List<int> BoundMaxY { get { return mBoundMaxY; } }
        public List<int> BoundMinY { get { return mBoundMinY; } }
        public bool MainCity { get { return mMainCity; } }
        public CityconfigInfo[] Arrays { get { return mArrays; } }
    }
}
