/*
 * One deserialized hero score row. Unity fills the private [SerializeField] fields, and the
 * read-only properties expose them, with ID as the row's integer key.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class HeroScoreInfo
    {
        [SerializeField]
        private string mDes;
        [SerializeField]
        private List<IS_ItemInfo> mPromoWay;
        [SerializeField]
        private string mRedun;
        [SerializeField]
        private int mID;
        [SerializeField]
        private List<II_ItemInfo> mCoefficient;

        public string Des { get { return mDes; } }
        /// <summary>
        /// Returns the stored list itself, not a copy, so a caller that edits it changes the row
        /// for every later reader.
        /// </summary>
        public List<IS_ItemInfo> PromoWay { get { return mPromoWay; } }
        public string Redun { get { return mRedun; } }
        public int ID { get { return mID; } }
        public List<II_ItemInfo> Coefficient { get { return mCoefficient; } }
    }
}
