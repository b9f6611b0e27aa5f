/*
 * Stores the DrawRollsMain table rows in an array and looks rows up by ID or by any single column.
 * The array is created on the first OnLogicExportXml call at iMaxRows slots, and each row is
 * filled at its own index. Every lookup walks the array in table order and returns the first
 * matching row, or null when the array has not been built or Destroy has cleared it.
 */
using UnityEngine;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{ 
    public class DDrawRollsMainSer : XmlSerializer
    {
        [SerializeField]
        private DDrawRollsMainInfo[] mArrays;

        public string FileName
        {
            get { return GetXMLName("DrawRollsMain"); }
        }

		public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
		{
			if (mArrays == null) { mArrays = new DDrawRollsMainInfo[iMaxRows]; }
			mArrays[iRow] = new DDrawRollsMainInfo(table);
		}

		/// <summary>
		/// Releases the rows before the base cleanup, so every lookup afterwards returns null until
		/// the table is loaded again.
		/// </summary>
		public override void Destroy()
		{
			mArrays = null;
			base.Destroy();
		}

		public DDrawRollsMainInfo GetByID(System.Int32 id)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].ID == id) { return mArrays[i]; }
			}
			return null;
		}

		/// <summary>
		/// A lottery type may cover several rows; only the first in table order is returned.
		/// </summary>
		public DDrawRollsMainInfo GetByLotteryType(System.Int32 lotterytype)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].LotteryType == lotterytype) { return mArrays[i]; }
			}
			return null;
		}

		public DDrawRollsMainInfo GetByIndex(System.Int32 index)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].Index == index) { return mArrays[i]; }
			}
			return null;
		}

		public DDrawRollsMainInfo GetByRewardType(System.Int32 rewardtype)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].RewardType == rewardtype) { return mArrays[i]; }
			}
			return null;
		}

		/// <summary>
		/// Angle is compared as a whole number, so the query must equal the stored value.
		/// </summary>
		public DDrawRollsMainInfo GetByAngle(System.Int32 angle)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].Angle == angle) { return mArrays[i]; }
			}
			return null;
		}

		public DDrawRollsMainInfo GetByHero(System.String hero)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].Hero == hero) { return mArrays[i]; }
			}
			return null;
		}

		public DDrawRollsMainInfo GetByName(System.String name)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].Name == name) { return mArrays[i]; }
			}
			return null;
		}

		public DDrawRollsMainInfo GetByNum(System.Int32 num)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].Num == num) { return mArrays[i]; }
			}
			return null;
		}

		/// <summary>
		/// Items is a single string column, compared as a whole with string equality rather than
		/// item by item.
		/// </summary>
		public DDrawRollsMainInfo GetByItems(System.String items)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].Items == items) { return mArrays[i]; }
			}
			return null;
		}

		/// <summary>
		/// Icon matching is exact string equality, so a path that differs only in case finds
		/// nothing.
		/// </summary>
		public DDrawRollsMainInfo GetByIcon(System.String icon)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].Icon == icon) { return mArrays[i]; }
			}
			return null;
		}
	}
}
