/*
 * Serializable Unity record for one world area: integer X and Y, city type and level, offsets,
 * text layer, rotation and size, icon and name strings, buff IDs, an occupy description and a
 * TrueName. All fields are private and exposed read-only, so the values come only from serialized
 * data.
 */
using System;
using UnityEngine;
namespace Civilization.Lanuch.Serializer
{
    [Serializable]
    public class WorldAreaInfo
    {
        [SerializeField]
        private int mID;

        [SerializeField]
        private int mX;

        [SerializeField]
        private int mY;

        [SerializeField]
        private int mCityType;

        [SerializeField]
        private int mCityLevel;

        /// <summary>
        /// Unity matches serialized data to fields by name, so renaming mLevel1ID or any other
        /// field here would leave that value at its default when older data loads.
        /// </summary>
        [SerializeField]
        private string mLevel1ID;

        [SerializeField]
        private int mOffsetX;

        [SerializeField]
        private int mOffsetY;

        [SerializeField]
        private string mTextShowLayer;

        [SerializeField]
        private float mRotation;

        [SerializeField]
        private int mTextSize;

        [SerializeField]
        private string mCityIcon;

        [SerializeField]
        private string mCityName;

        /// <summary>
        /// Buff IDs are stored as strings, not ints, so any parsing of them happens outside this
        /// class.
        /// </summary>
        [SerializeField]
        private string mAreaBuffID;

        [SerializeField]
        private string mOccupyBuffID;

        [SerializeField]
        private string mOccupyDesc;

        [SerializeField]
        private string mTrueName;

        public int ID
        {
            get { return mID; }
        }

        public int X
        {
            get { return mX; }
        }

        public int Y
        {
            get { return mY; }
        }

        public int CityType
        {
            get { return mCityType; }
        }

        public int CityLevel
        {
            get { return mCityLevel; }
        }

        /// <summary>
        /// This getter is spelled level1ID in lower camel case, unlike the others, and callers must
        /// use that exact name.
        /// </summary>
        public string level1ID
        {
            get { return mLevel1ID; }
        }

        public int OffsetX
        {
            get { return mOffsetX; }
        }

        public int OffsetY
        {
            get { return mOffsetY; }
        }

        public string TextShowLayer
        {
            get { return mTextShowLayer; }
        }

        public float Rotation
        {
            get { return mRotation; }
        }

        public int TextSize
        {
            get { return mTextSize; }
        }

        public string CityIcon
        {
            get { return mCityIcon; }
        }

        public string CityName
        {
            get { return mCityName; }
        }

        public string AreaBuffID
        {
            get { return mAreaBuffID; }
        }

        public string OccupyBuffID
        {
            get { return mOccupyBuffID; }
        }

        public string OccupyDesc
        {
            get { return mOccupyDesc; }
        }

        public string TrueName
        {
            get { return mTrueName; }
        }
    }
}
