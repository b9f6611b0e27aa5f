/*
 * Reads one shop entry tied to conquest degree from an XML row's attributes in the constructor,
 * with no later reload, and exposes the values through read-only properties.
 */
using Civilization.Lanuch.XML;
using System;
using static Civilization.GameLogic.API;
using UnityEngine;
namespace Civilization.GameLogic.Xml.Serializer
{
    /// <summary>
    /// 征服度对应的商店数据表
    /// </summary>
    [Serializable]
    public class ConquerShopInfo
    {
        /// <summary>
        /// SerializeField lets Unity serialize these private fields.
        /// </summary>
        [SerializeField]
        private int mID;

        [SerializeField]
        private string mRewardId;

        [SerializeField]
        private int mMaxCount;

        [SerializeField]
        private int mCSType;

        [SerializeField]
        private int mNeedAmount;

        public ConquerShopInfo(XMLNode table)
        {
            mID = API.StringHelper.IntParse(table.GetValue("@ID"));
            // RewardId stays a raw string and is not parsed, unlike the numeric columns.
            mRewardId = table.GetValue("@RewardId");
            mMaxCount = API.StringHelper.IntParse(table.GetValue("@MaxCount"));
            mCSType = API.StringHelper.IntParse(table.GetValue("@CSType"));
            mNeedAmount = API.StringHelper.IntParse(table.GetValue("@NeedAmount"));
        }

        public int ID { get { return mID; } }
        public string RewardId { get { return mRewardId; } }
        public int MaxCount { get { return mMaxCount; } }
        public int CSType { get { return mCSType; } }
        public int NeedAmount { get { return mNeedAmount; } }
    }
}
