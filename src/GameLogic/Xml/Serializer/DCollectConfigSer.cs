/*
 * Keeps the CollectConfig table rows in an array built by OnLogicExportXml, and finds rows by ID,
 * by activity type or by any other single column. Lookups scan in table order and return the first
 * match, or null before loading or after Destroy.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Civilization.Lanuch.XML;
using Civilization.Lanuch.Serializer;

// 资源采集活动表
namespace Civilization.GameLogic.Xml.Serializer
{ 
    public class DCollectConfigSer : XmlSerializer
    {
        /// <summary>
        /// Values start at 1 and count up, so Collect is 1, Search 2, Train 3 and Savalge 4;
        /// GetByType compares these numbers with the Type column.
        /// </summary>
        public enum Type
        {
            Collect = 1,//采集
            Search,//搜寻
            Train,//训练
            Savalge,//掠夺
        }

        [SerializeField]
        private DCollectConfigInfo[] mArrays;

        public string FileName
        {
            get { return GetXMLName("CollectConfig"); }
        }

		public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
		{
			// The first row sizes the array to iMaxRows, and each row then lands at its iRow
			// index.
			if (mArrays == null) { mArrays = new DCollectConfigInfo[iMaxRows]; }
			mArrays[iRow] = new DCollectConfigInfo(table);
		}

		public override bool DataIsEmpty() { return mArrays == null; }

		public override void Destroy()
		{
			mArrays = null;
			base.Destroy();
		}

		public DCollectConfigInfo GetByID(System.Int32 id)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].ID == id) { return mArrays[i]; }
			}
			return null;
		}

		/// <summary>
		/// The enum is cast to int before comparing, so GetByType(Type.Train) returns the first row
		/// whose Type column is 3.
		/// </summary>
		public DCollectConfigInfo GetByType(Type type)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].Type == (int)type) { return mArrays[i]; }
			}
			return null;
		}

		public DCollectConfigInfo GetByMaxCount(System.Int32 maxcount)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].MaxCount == maxcount) { return mArrays[i]; }
			}
			return null;
		}

		public DCollectConfigInfo GetByTimeCost(System.Int32 timecost)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].TimeCost == timecost) { return mArrays[i]; }
			}
			return null;
		}

		/// <summary>
		/// A row matches when its list is the same object as expbase, including when both are null.
		/// It also matches when both lists are non-null and hold equal numbers in the same order: a
		/// row with [10, 20] matches a query of [10, 20] but not [20, 10].
		/// </summary>
		public DCollectConfigInfo GetByExpBase(List<System.Int32> expbase)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].ExpBase == expbase || (mArrays[i].ExpBase != null && expbase != null && mArrays[i].ExpBase.SequenceEqual(expbase))) { return mArrays[i]; }
			}
			return null;
		}

		public DCollectConfigInfo GetByExpAdd(System.Int32 expadd)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].ExpAdd == expadd) { return mArrays[i]; }
			}
			return null;
		}

		public DCollectConfigInfo GetByResMul(System.Single resmul)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].ResMul == resmul) { return mArrays[i]; }
			}
			return null;
		}

		public DCollectConfigInfo GetByResSoldierFactor(System.Int32 ressoldierfactor)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].ResSoldierFactor == ressoldierfactor) { return mArrays[i]; }
			}
			return null;
		}

		public DCollectConfigInfo GetByRewardID(System.Int32 rewardid)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].RewardID == rewardid) { return mArrays[i]; }
			}
			return null;
		}

		/// <summary>
		/// MainID is a string column compared with string equality, so the text must match exactly.
		/// </summary>
		public DCollectConfigInfo GetByMainID(System.String mainid)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].MainID == mainid) { return mArrays[i]; }
			}
			return null;
		}
	}
}
