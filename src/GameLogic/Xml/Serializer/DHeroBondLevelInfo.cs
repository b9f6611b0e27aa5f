/*
 * Maps one bond level row to read-only properties. The IDs and level are integers, and the heroes
 * involved form a comma-separated list of SI_ItemInfo built by the inherited ParseListII.
 */
using System.Collections.Generic;
using Civilization.Lanuch.XML;
using Civilization.Lanuch.Utils;
using Civilization.Lanuch.Serializer;
using static Civilization.GameLogic.API;

namespace Civilization.GameLogic.Xml.Serializer
{
    /// <summary>
    /// 武将羁绊表
    /// </summary>
    public class DHeroBondLevelInfo : DInfoBase
    {
        private int mID;
        private int mBondID;
        private int mLevel;
        private int mPackID;
        private List<SI_ItemInfo> mHeroInfo;
        public DHeroBondLevelInfo(XMLNode table)
        {
            this.mID = API.StringHelper.IntParse(table.GetValue("@ID"),0);
            // BondID is read from the attribute named BindID, so the table column and this string
            // must stay in step.
            this.mBondID = API.StringHelper.IntParse(table.GetValue("@BindID"),0);
            this.mLevel = API.StringHelper.IntParse(table.GetValue("@Level"), 0);
            this.mPackID = API.StringHelper.IntParse(table.GetValue("@PackID"), 0);
            // HeroInfo is split on ',' and each non-empty segment becomes one SI_ItemInfo. The
            // resulting list is never null, only possibly empty.
            this.mHeroInfo = this.ParseListII<SI_ItemInfo>(table.GetValue("@HeroInfo"),',');
        }
        public int ID
        {
            get
            {
                return this.mID;
            }
        }
        public int BondID
        {
            get
            {
                return this.mBondID;
            }
        }
        public int Level
        {
            get
            {
                return this.mLevel;
            }
        }
        public int PackID
        {
            get
            {
                return this.mPackID;
            }
        }
        public List<SI_ItemInfo> HeroInfo
        {
            get
            {
                return this.mHeroInfo;
            }
        }
    }
}
