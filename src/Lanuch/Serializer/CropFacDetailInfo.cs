/*
 * One level of the crop facility, with its CropSpeedAdd kept as an unparsed string.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class CropFacDetailInfo
    {
        [SerializeField]
        private int mLevel;
        [SerializeField]
        private string mCropSpeedAdd;

        public int Level { get { return mLevel; } }
        public string CropSpeedAdd { get { return mCropSpeedAdd; } }
    }
}
