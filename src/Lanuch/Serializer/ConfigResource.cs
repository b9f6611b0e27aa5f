/*
 * Parses a comma-separated resource string into four amounts. SetValue is the only code that
 * writes them, and it hands each item to II_ItemInfo for its type and amount.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// An amount of the four resources, read from "type:amount,type:amount" with the resource
    /// types 1 crop, 2 wood, 3 metal, 4 stone. A type that is not listed stays 0.
    /// </summary>
    [System.Serializable]
    public class ConfigResource
    {
        [SerializeField]
        private int mCrop;
        [SerializeField]
        private int mWood;
        [SerializeField]
        private int mMetal;
        [SerializeField]
        private int mStone;

        public int Crop { get { return mCrop; } }
        public int Wood { get { return mWood; } }
        public int Metal { get { return mMetal; } }
        public int Stone { get { return mStone; } }

        public void SetValue(string strValue)
        {
            // All four are reset first, so a later call never keeps amounts from an earlier
            // string, and null or empty input leaves every amount at 0.
            mCrop = 0;
            mWood = 0;
            mMetal = 0;
            mStone = 0;
            if (string.IsNullOrEmpty(strValue))
            {
                return;
            }
            string[] items = strValue.Split(',');
            for (int i = 0; i < items.Length; i++)
            {
                II_ItemInfo item = new II_ItemInfo();
                item.SetValue(items[i]);
                // A type outside 1 to 4 is ignored, and a repeated type keeps its last amount.
                // Items giving (1, 100), (3, 50) and (1, 20) leave Crop 20, Metal 50, and Wood and
                // Stone 0.
                switch (item.ItemName)
                {
                    case 1:
                        mCrop = item.ItemVaule;
                        break;
                    case 2:
                        mWood = item.ItemVaule;
                        break;
                    case 3:
                        mMetal = item.ItemVaule;
                        break;
                    case 4:
                        mStone = item.ItemVaule;
                        break;
                }
            }
        }
    }
}
