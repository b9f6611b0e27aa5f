/*
 * A deserialized row pairing a Level with a raw MetalSpeedAdd string.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class MetalFacDetailInfo
    {
        [SerializeField]
        private int mLevel;
        [SerializeField]
        private string mMetalSpeedAdd;

        public int Level { get { return mLevel; } }
        public string MetalSpeedAdd { get { return mMetalSpeedAdd; } }
    }
}
