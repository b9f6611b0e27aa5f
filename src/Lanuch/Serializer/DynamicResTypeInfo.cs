/*
 * Serializable record giving an ID a type range from TypeBegin to TypeEnd plus a HaveDefender
 * flag. Nothing here checks that TypeBegin is not above TypeEnd or settles whether the ends are
 * inclusive.
 */
using System;
using UnityEngine;
namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class DynamicResTypeInfo
    {
        [SerializeField]
        private int mID;
        [SerializeField]
        private int mTypeBegin;
        [SerializeField]
        private int mTypeEnd;
        [SerializeField]
        private bool mHaveDefender;

        public int ID { get { return mID; } }
        public int TypeBegin { get { return mTypeBegin; } }
        public int TypeEnd { get { return mTypeEnd; } }
        public bool HaveDefender { get { return mHaveDefender; } }
    }
}
