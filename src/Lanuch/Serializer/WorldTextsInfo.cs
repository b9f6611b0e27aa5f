/*
 * Serializable Unity record for a piece of world text: ID, show type, integer X and Y, a
 * RegionStting string, a TextShowLayer string, a float rotation and an integer text size. Every
 * value is read-only, so an instance is filled only when Unity deserializes it.
 */
using System;
using UnityEngine;
namespace Civilization.Lanuch.Serializer
{
    [Serializable]
    public class WorldTextsInfo
    {
        [SerializeField]
        private int mID;

        [SerializeField]
        private int mShowType;

        [SerializeField]
        private int mX;

        [SerializeField]
        private int mY;

        [SerializeField]
        private string mRegionStting;

        [SerializeField]
        private string mTextShowLayer;

        /// <summary>
        /// Rotation is the only float here; the other numeric values are ints.
        /// </summary>
        [SerializeField]
        private float mRotation;

        [SerializeField]
        private int mTextSize;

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
    }
}
