/*
 * Holds one city-upgrade row from XML: its ID, the castle level after upgrading, the time
 * required, the resource cost and two description texts. The cost string is also parsed into a
 * ConfigResource when the row is built.
 */
using System;
using static Civilization.GameLogic.API;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    [Serializable]
    public class UpgradeCityInfo
    {
        [SerializeField]
        private int mID;
        [SerializeField]
        private int mNextCastleLevel; //NextCastleLevel是升级之后的城堡等级
        [SerializeField]
        private int mNeedTime;
        [SerializeField]
        private string mResStr;
        [SerializeField]
        private string mCurrentDes;
        [SerializeField]
        private string mNextDes;

        
        /// <summary>
        /// A public field built from ResStr in the constructor. Replacing it does not change
        /// ResStr, and ResStr does not change it.
        /// </summary>
        public ConfigResource Res;

        public UpgradeCityInfo(XMLNode table) 
        {
            mID = API.StringHelper.IntParse(table.GetValue("@ID"), 0);
            mNextCastleLevel = API.StringHelper.IntParse(table.GetValue("@NextCastleLevel"), 0);
            mNeedTime = API.StringHelper.IntParse(table.GetValue("@NeedTime"), 0);
            mResStr = table.GetValue("@ResStr");
            // Res has to be built after mResStr is read, because SetValue parses that string.
            Res = new ConfigResource();
            Res.SetValue(mResStr);
            mCurrentDes = table.GetValue("@CurrentDes");
            mNextDes = table.GetValue("@NextDes");
        }
        public int ID
        {
            get { return this.mID; }
        }

        public int NextCastleLevel
        {
            get { return this.mNextCastleLevel; }
        }
        public int NeedTime
        {
            get { return this.mNeedTime; }
        }

        public string ResStr
        {
            get { return this.mResStr; }
        }
        public string CurrentDes
        {
            get { return this.mCurrentDes; }
        }
        public string NextDes
        {
            get { return this.mNextDes; }
        }
    }
}
