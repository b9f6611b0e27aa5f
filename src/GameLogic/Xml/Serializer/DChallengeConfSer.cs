/*
 * Holds the ChallengeConf table, filled row by row by OnLogicExportXml, and finds challenge
 * settings by a single column or by challenge type together with city type. Beside the row array
 * it keeps a list copy that GetList builds on demand. That copy is dropped whenever a row is added
 * and by Destroy, so the next read rebuilds it from the array. Every lookup scans rows in table
 * order and returns the first match, or null when nothing is loaded.
 */
using UnityEngine;
using System.Collections.Generic;
using Civilization.Lanuch.XML;

/// <summary>
/// 武力争霸 + 指挥战争
/// </summary>
namespace Civilization.GameLogic.Xml.Serializer
{ 
    public class DChallengeConfSer : XmlSerializer
    {
        [SerializeField]
        private DChallengeConfInfo[] mArrays;
        /// <summary>
        /// Cached copy of mArrays for GetList; null means it is rebuilt on the next read.
        /// </summary>
        private List<DChallengeConfInfo> mList;

        public string FileName
        {
            get { return GetXMLName("ChallengeConf"); }
        }

		public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
		{
			if (mArrays == null) { mArrays = new DChallengeConfInfo[iMaxRows]; }
			mArrays[iRow] = new DChallengeConfInfo(table);
			// Clearing the cache on each row means a GetList read made during loading cannot keep
			// a list built from a partly filled array.
			mList = null;
		}

		public override bool DataIsEmpty() { return mArrays == null; }

		public override void Destroy()
		{
			mArrays = null;
			// Dropped together with the array, so a GetList read after Destroy returns a new empty
			// list instead of the old rows.
			mList = null;
			base.Destroy();
		}

        public List<DChallengeConfInfo> GetList
        {
            get
            {
                // Filled from whatever mArrays holds at the first read after loading. Later reads return
                // that same list, including any null slots it copied.
                if (mList == null)
                {
                    mList = new List<DChallengeConfInfo>();
                    if (mArrays != null)
                    {
                        mList.Clear();
                        for (int i = 0; i < mArrays.Length; i++)
                        {
                            mList.Add(mArrays[i]);
                        }
                    }
                }
                return mList;
            }
        }

        /// <summary>
        /// Both ChallengeType and CityType must match, and null slots are skipped. For example,
        /// with rows (type 2, city 1) and (type 2, city 3), asking for 2 and 3 returns the second
        /// row.
        /// </summary>
        public DChallengeConfInfo GetChallengeConfInfo(int ChallengeType, int CityType)
        {
            if (mArrays != null)
            {
                if (mArrays.Length > 0)
                {
                    DChallengeConfInfo mChallengeConfInfo = null;
                    for (int i = 0; i < mArrays.Length; i++)
                    {
                        mChallengeConfInfo = mArrays[i];
                        if (mChallengeConfInfo != null)
                        {
                            if ((mChallengeConfInfo.ChallengeType == ChallengeType)
                                && (mChallengeConfInfo.CityType == CityType))
                            {
                                return mChallengeConfInfo;
                            }
                        }
                    }
                }
            }
            return null;
        }

		public DChallengeConfInfo GetByID(System.Int32 id)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].ID == id) { return mArrays[i]; }
			}
			return null;
		}

		/// <summary>
		/// ChallengeType alone can match several rows and only the first in table order comes back,
		/// so use GetChallengeConfInfo when the city type matters.
		/// </summary>
		public DChallengeConfInfo GetByChallengeType(System.Int32 challengetype)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].ChallengeType == challengetype) { return mArrays[i]; }
			}
			return null;
		}

		/// <summary>
		/// With a bool key only two results are possible: the first row whose RealArmy is true, or
		/// the first whose RealArmy is false.
		/// </summary>
		public DChallengeConfInfo GetByRealArmy(System.Boolean realarmy)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].RealArmy == realarmy) { return mArrays[i]; }
			}
			return null;
		}

		public DChallengeConfInfo GetByCityType(System.Int32 citytype)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].CityType == citytype) { return mArrays[i]; }
			}
			return null;
		}

		/// <summary>
		/// Nothing here makes DailyCount unique, so this returns the first row with that count,
		/// even when other rows share it.
		/// </summary>
		public DChallengeConfInfo GetByDailyCount(System.Int32 dailycount)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].DailyCount == dailycount) { return mArrays[i]; }
			}
			return null;
		}

		public DChallengeConfInfo GetByNpcID(System.Int32 npcid)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].NpcID == npcid) { return mArrays[i]; }
			}
			return null;
		}

		public DChallengeConfInfo GetByLineID(System.Int32 lineid)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].LineID == lineid) { return mArrays[i]; }
			}
			return null;
		}

		/// <summary>
		/// Text columns such as the name, notice and tip columns are compared with string equality,
		/// so the text must match exactly.
		/// </summary>
		public DChallengeConfInfo GetByUIChallengeName(System.String uichallengename)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].UIChallengeName == uichallengename) { return mArrays[i]; }
			}
			return null;
		}

		public DChallengeConfInfo GetByCastleNotice(System.String castlenotice)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].CastleNotice == castlenotice) { return mArrays[i]; }
			}
			return null;
		}

		public DChallengeConfInfo GetByTips(System.String tips)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].Tips == tips) { return mArrays[i]; }
			}
			return null;
		}

		/// <summary>
		/// OpenEra is compared as a WorldTrendHelper.EraIndex value, so the first row set to that
		/// era is returned.
		/// </summary>
		public DChallengeConfInfo GetByOpenEra(WorldTrendHelper.EraIndex openera)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].OpenEra == openera) { return mArrays[i]; }
			}
			return null;
		}

		public DChallengeConfInfo GetByEraNotice(System.String eranotice)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].EraNotice == eranotice) { return mArrays[i]; }
			}
			return null;
		}

		public DChallengeConfInfo GetByOpenCastleLv(System.Int32 opencastlelv)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].OpenCastleLv == opencastlelv) { return mArrays[i]; }
			}
			return null;
		}

		public DChallengeConfInfo GetByOpenDateNotice(System.String opendatenotice)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].OpenDateNotice == opendatenotice) { return mArrays[i]; }
			}
			return null;
		}
	}
}
