/*
 * Serializable Unity record that maps a wall level to its durability, which is kept as a string
 * and not converted to a number here.
 */
using System;
using UnityEngine;
namespace Civilization.Lanuch.Serializer
{
    [Serializable]
    public class WallDetailInfo
    {
        [SerializeField]
        private int mLevel;

        [SerializeField]
        private string mDurability;

        public int Level
        {
            get { return mLevel; }
        }

        public string Durability
        {
            get { return mDurability; }
        }
    }
}
