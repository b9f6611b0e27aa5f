/*
 * One culture center level: the level number plus ArtCostReduce and ArtSpeedUp, both stored as
 * strings that this code does not parse.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class CultureCenterDetialInfo
    {
        [SerializeField]
        private int mLevel;
        [SerializeField]
        private string mArtCostReduce;
        [SerializeField]
        private string mArtSpeedUp;

        public int Level { get { return mLevel; } }
        public string ArtCostReduce { get { return mArtCostReduce; } }
        public string ArtSpeedUp { get { return mArtSpeedUp; } }
    }
}
