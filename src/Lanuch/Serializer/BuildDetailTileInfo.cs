using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class BuildDetailTileInfo
    {
        [SerializeField]
        private List<int> mArrays;
        [SerializeField]
        private int mID;

        public List<int> Arrays { get { return mArrays; } }
        public int ID { get { return mID; } }
    }
}
