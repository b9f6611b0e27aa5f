/*
 * Serializable Unity record that maps a level to its WoodSpeedAdd value, which stays an unparsed
 * string; both values are read-only.
 */
using System;
using UnityEngine;
namespace Civilization.Lanuch.Serializer
{
    [Serializable]
    public class WoodFacDetailInfo
    {
        [SerializeField]
        private int mLevel;

        [SerializeField]
        private string mWoodSpeedAdd;

        public int Level
        {
            get { return mLevel; }
        }

        public string WoodSpeedAdd
        {
            get { return mWoodSpeedAdd; }
        }
    }
}
