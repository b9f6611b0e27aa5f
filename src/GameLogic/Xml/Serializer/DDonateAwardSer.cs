/*
 * Holds the DonateAward table in an array that OnLogicExportXml creates on the first row, at
 * iMaxRows slots, and fills by row index. It finds award rows by config ID or by any of their
 * numeric or text columns. Each lookup scans in table order and returns the first match, or null
 * before loading or after Destroy.
 */
using UnityEngine;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{ 
    public class DDonateAwardSer : XmlSerializer
    {
        [SerializeField]
        private DDonateAwardInfo[] mArrays;

        public string FileName
        {
            get { return GetXMLName("DonateAward"); }
        }

		public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
		{
			if (mArrays == null) { mArrays = new DDonateAwardInfo[iMaxRows]; }
			mArrays[iRow] = new DDonateAwardInfo(table);
		}

		public override bool DataIsEmpty() { return mArrays == null; }

		public override void Destroy()
		{
			mArrays = null;
			base.Destroy();
		}

		/// <summary>
		/// ConfigID is a string here, so it is compared with string equality and must match
		/// exactly.
		/// </summary>
		public DDonateAwardInfo GetByConfigID(System.String configid)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].ConfigID == configid) { return mArrays[i]; }
			}
			return null;
		}

		public DDonateAwardInfo GetByContribution(System.Int32 contribution)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].Contribution == contribution) { return mArrays[i]; }
			}
			return null;
		}

		public DDonateAwardInfo GetByGuildExp(System.Int32 guildexp)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].GuildExp == guildexp) { return mArrays[i]; }
			}
			return null;
		}

		/// <summary>
		/// Matches the lowercase keepNum column; the first row with that count is returned, even if
		/// other rows share it.
		/// </summary>
		public DDonateAwardInfo GetBykeepNum(System.Int32 keepnum)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].keepNum == keepnum) { return mArrays[i]; }
			}
			return null;
		}

		public DDonateAwardInfo GetByCapital(System.Int32 capital)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].Capital == capital) { return mArrays[i]; }
			}
			return null;
		}

		public DDonateAwardInfo GetByDropID(System.Int32 dropid)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].DropID == dropid) { return mArrays[i]; }
			}
			return null;
		}

		/// <summary>
		/// Desc is matched as whole text, so a partial description finds nothing.
		/// </summary>
		public DDonateAwardInfo GetByDesc(System.String desc)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].Desc == desc) { return mArrays[i]; }
			}
			return null;
		}
	}
}
