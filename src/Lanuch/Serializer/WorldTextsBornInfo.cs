/*
 * Serializable Unity record for a world text entry that carries the same eight values as
 * WorldTextsInfo plus LocationX and LocationY. The two classes share no base type, so code that
 * handles both must read each one separately.
 */
using System;
using UnityEngine;
namespace Civilization.Lanuch.Serializer
{
    [Serializable]
    public class WorldTextsBornInfo
    {
        [SerializeField]
        private int mID;

        [SerializeField]
        private int mShowType;

        [SerializeField]
        private int mX;

        [SerializeField]
        private int mY;

        /// <summary>
        /// The field and property keep the spelling RegionStting; changing the field name would
        /// stop Unity from loading values stored under the old name.
        /// </summary>
        [SerializeField]
        private string mRegionStting;

        [SerializeField]
        private string mTextShowLayer;

        [SerializeField]
        private float mRotation;

        [SerializeField]
        private int mTextSize;

        /// <summary>
        /// LocationX and LocationY are separate integers from X and Y, and this class does not
        /// relate the two pairs.
        /// </summary>
        [SerializeField]
        private int mLocationX;

        [SerializeField]
        private int mLocationY;

        public int ID
        {
            get { return mID; }
        }

        public int ShowType
        {
            get { return mShowType; }
        }

        public int X
        {
            get { return mX; }
        }

        public int Y
        {
            get { return mY; }
        }

        public string RegionStting
        {
            get { return mRegionStting; }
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

        public int LocationX
        {
            get { return mLocationX; }
        }

        public int LocationY
        {
            get { return mLocationY; }
        }
    }
}
