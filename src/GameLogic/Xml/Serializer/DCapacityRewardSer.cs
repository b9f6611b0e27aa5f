/*
 * Loads capacity reward rows; the file name is built through GetLanguageRewardType_XMLName rather
 * than GetXMLName. It offers the whole array plus first-match lookups by ID, name, capacity,
 * reward ID or description, each returning null when nothing is loaded or nothing matches.
 */
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;
using Civilization.Logic;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
	public class DCapacityRewardSer : XmlSerializer
	{
		[SerializeField]
		private DCapacityRewardInfo[] mArrays;

		public string FileName
		{
			get
			{
                return GetLanguageRewardType_XMLName("CapacityReward");
            }
		}

		public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
		{
			if (mArrays == null)
			{
				mArrays = new DCapacityRewardInfo[iMaxRows];
			}
			mArrays[iRow] = new DCapacityRewardInfo(table);
		}

		public override bool DataIsEmpty()
		{
			return mArrays == null;
		}

		public override void Destroy()
		{
			mArrays = null;
			base.Destroy();
		}

		//获取所有容量奖励
		public DCapacityRewardInfo[] GetCapacityRewards()
		{
			// Returns the stored array itself, so callers see the same rows; it is null before
			// loading and after Destroy.
			return mArrays;
		}

		//根据ID获取对应的DCapacityRewardInfo单条
		public DCapacityRewardInfo GetByID(int id)
		{
			if (mArrays == null)
				return null;

			for (int i = 0; i < mArrays.Length; i++)
			{
				if (mArrays[i].ID == id)
					return mArrays[i];
			}

			return null;
		}

		//根据Name获取对应的DCapacityRewardInfo单条
		public DCapacityRewardInfo GetByName(string name)
		{
			if (mArrays == null)
				return null;

			for (int i = 0; i < mArrays.Length; i++)
			{
				if (mArrays[i].Name == name)
					return mArrays[i];
			}

			return null;
		}

		//根据Capacity容量获取对应的DCapacityRewardInfo范围表
		public DCapacityRewardInfo GetByCapacity(int capacity)
		{
			if (mArrays == null)
				return null;

			for (int i = 0; i < mArrays.Length; i++)
			{
				// Matches Capacity exactly: with rows at capacities 100 and 200, a capacity of 150
				// returns null instead of either row.
				if (mArrays[i].Capacity == capacity)
					return mArrays[i];
			}

			return null;
		}

		//根据RewardID获取对应的DCapacityRewardInfo范围表
		public DCapacityRewardInfo GetByRewardID(string rewardid)
		{
			if (mArrays == null)
				return null;

			for (int i = 0; i < mArrays.Length; i++)
			{
				// RewardID is a string, compared ordinally and case-sensitively.
				if (mArrays[i].RewardID == rewardid)
					return mArrays[i];
			}

			return null;
		}

		//根据Desc描述获取对应的DCapacityRewardInfo范围表
		public DCapacityRewardInfo GetByDesc(string desc)
		{
			if (mArrays == null)
				return null;

			for (int i = 0; i < mArrays.Length; i++)
			{
				if (mArrays[i].Desc == desc)
					return mArrays[i];
			}

			return null;
		}
	}
}
