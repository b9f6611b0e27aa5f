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
        private List<int> mPaths;
        [SerializeField]
        private int mForwardTime;
        [SerializeField]
        private string mBackTime;

        public int ID { get { return mID; } }
        public List<int> Paths { get { return mPaths; } }
        public int ForwardTime { get { return mForwardTime; } }
        public string BackTime { get { return mBackTime; } }
    }
}
