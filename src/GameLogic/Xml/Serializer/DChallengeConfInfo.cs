/*
 * Reads one challenge configuration row: its type, the real-army flag, city type, daily count, NPC
 * and line IDs, display strings, and the era and castle level at which it opens. The constructor
 * fills every field from the attribute of the same name, and no setter exists, so an instance is
 * read-only once built.
 */
using Civilization.Lanuch.Utils;
using static Civilization.GameLogic.API;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.XML;
using UnityEngine;
using Civilization.Lanuch;


namespace Civilization.GameLogic.Xml.Serializer
{
    public class DChallengeConfInfo : DInfoBase
    {
        private int mID;
        public int ID { get { return mID; } }
        private int mChallengeType;
        public int ChallengeType { get { return mChallengeType; } }
        private bool mRealArmy;
        public bool RealArmy { get { return mRealArmy; } }
        private int mCityType;
        public int CityType { get { return mCityType; } }
        private int mDailyCount;
        public int DailyCount { get { return mDailyCount; } }
        private int mNpcID;
        public int NpcID { get { return mNpcID; } }
        private int mLineID;
        public int LineID { get { return mLineID; } }
        private string mUIChallengeName;
        public string UIChallengeName { get { return mUIChallengeName; } }
        private string mCastleNotice;
        public string CastleNotice { get { return mCastleNotice; } }
        private string mTips;
        public string Tips { get { return mTips; } }
        /// <summary>
        /// OpenEra is cast from the row's integer with no range check, so a number outside
        /// EraIndex's members is kept as it is.
        /// </summary>
        private WorldTrendHelper.EraIndex mOpenEra;
        public WorldTrendHelper.EraIndex OpenEra { get { return mOpenEra; } }
        private string mEraNotice;
        public string EraNotice { get { return mEraNotice; } }
        private int mOpenCastleLv;
        public int OpenCastleLv { get { return mOpenCastleLv; } }
        private string mOpenDateNotice;
        public string OpenDateNotice { get { return mOpenDateNotice; } }

        public DChallengeConfInfo(XMLNode table)
        {
			mID = API.StringHelper.IntParse(table.GetValue("@ID"), 0);
			mChallengeType = API.StringHelper.IntParse(table.GetValue("@ChallengeType"), 0);
			// BoolParse is given false as its default, so the flag is false whenever that default
			// is used.
			mRealArmy = API.StringHelper.BoolParse(table.GetValue("@RealArmy"), false);
			mCityType = API.StringHelper.IntParse(table.GetValue("@CityType"), 0);
			mDailyCount = API.StringHelper.IntParse(table.GetValue("@DailyCount"), 0);
			mNpcID = API.StringHelper.IntParse(table.GetValue("@NpcID"), 0);
			mLineID = API.StringHelper.IntParse(table.GetValue("@LineID"), 0);
			// The string fields are stored exactly as GetValue returns them, with no parsing or
			// text lookup.
			mUIChallengeName = table.GetValue("@UIChallengeName");
			mCastleNotice = table.GetValue("@CastleNotice");
			mTips = table.GetValue("@Tips");
			mOpenEra = (WorldTrendHelper.EraIndex)API.StringHelper.IntParse(table.GetValue("@OpenEra"), 0);
			mEraNotice = table.GetValue("@EraNotice");
			// OpenCastleLv reads 0 when IntParse uses its default.
			mOpenCastleLv = API.StringHelper.IntParse(table.GetValue("@OpenCastleLv"), 0);
			mOpenDateNotice = table.GetValue("@OpenDateNotice");
        }

    }
}
