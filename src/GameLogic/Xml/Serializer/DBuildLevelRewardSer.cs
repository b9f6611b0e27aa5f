/*
 * Loads building level reward rows, each covering a building type and a level range. It answers
 * whether a given level earns a reward and offers first-match lookups by single fields. Lookups
 * return null or false when no rows are loaded.
 */
using static Civilization.GameLogic.API;
using Civilization.Logic;
using Civilization.Lanuch.XML;


namespace Civilization.GameLogic.Xml.Serializer
{
	public class DBuildLevelRewardSer : XmlSerializer
	{
		[UnityEngine.SerializeField]
		private DBuildLevelRewardInfo[] mArrays;

		public string FileName
		{
			get
			{
				return GetXMLName ("BuildLevelReward");
			}
		}

		// 重载方法 实例化Arrays
		public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
		{
			if (mArrays == null)
			{
				mArrays = new DBuildLevelRewardInfo[iMaxRows];
			}
			mArrays[iRow] = new DBuildLevelRewardInfo(table);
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

		/// <summary>
		/// A row matches when its BuildType equals buildType and buildLv lies within
		/// StartLevel..EndLevel inclusive: with StartLevel 5 and EndLevel 10, levels 5 and 10 match
		/// and 11 does not. Null slots are skipped, and one matching row is enough.
		/// </summary>
		public bool HasReward (int buildType, int buildLv)
		{
			if (mArrays == null)
				return false;
			DBuildLevelRewardInfo info = null;
			for (int i = 0; i < mArrays.Length; i++) {
				info = mArrays [i];
				if (info != null && info.BuildType == buildType && info.StartLevel <= buildLv && info.EndLevel >= buildLv)
					return true;
			}
			return false;
		}

		//根据BuildType获取对应DBuildLevelRewardInfo单条
		public DBuildLevelRewardInfo GetByBuildType(int buildtype)
		{
			if (mArrays == null)
				return null;
			for (int i = 0; i < mArrays.Length; i++)
			{
				// Several rows can share a building type across different level ranges; only the
				// first of them in load order is returned.
				if (mArrays[i].BuildType == buildtype)
					return mArrays[i];
			}
			return null;
		}

		//根据StartLevel获取对应DBuildLevelRewardInfo单条
		public DBuildLevelRewardInfo GetByStartLevel(int startlevel)
		{
			if (mArrays == null)
				return null;

			for (int i = 0; i < mArrays.Length; i++)
			{
				if (mArrays[i].StartLevel == startlevel)
					return mArrays[i];
			}
			return null;
		}

		//根据EndLevel获取对应DBuildLevelRewardInfo单条
		public DBuildLevelRewardInfo GetByEndLevel(int endlevel)
		{
			if (mArrays == null)
				return null;

			for (int i = 0; i < mArrays.Length; i++)
			{
				// Matches EndLevel exactly, not by range.
				if (mArrays[i].EndLevel == endlevel)
					return mArrays[i];
			}
			return null;
		}

		//根据DropID获取对应DBuildLevelRewardInfo单条
		public DBuildLevelRewardInfo GetByDropID(int dropid)
		{
			if (mArrays == null)
				return null;

			for (int i = 0; i < mArrays.Length; i++)
			{
				if (mArrays[i].DropID == dropid)
					return mArrays[i];
			}
			return null;
		}
	}

}
