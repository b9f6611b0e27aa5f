/*
 * Loads arena stage rows into an array and finds the first row matching an era ID or a maximum
 * rank by linear scan. Both lookups return null when the table is not loaded or no row matches.
 * Destroy drops the rows before it runs the base teardown.
 */
using static Civilization.GameLogic.API;
using Civilization.Logic;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
	public class DBattleArenaStageSer : XmlSerializer
	{
		[UnityEngine.SerializeField]
		private DBattleArenaStageInfo[]	mArrays;

		public string FileName
		{
			get
			{
				return GetXMLName ("BattleArenaStage");
			}
		}

		public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
		{
			if (mArrays == null)
			{
				mArrays = new DBattleArenaStageInfo[iMaxRows];
			}
			mArrays[iRow] = new DBattleArenaStageInfo(table);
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

		//根据EraID获取对应的DBattleArenaStageInfo单条
		public DBattleArenaStageInfo GetByEraID(int eraid)
		{
			if (mArrays == null)
				return null;

			for (int i = 0; i < mArrays.Length; i++)
			{
				if (mArrays[i].EraID == eraid)
					return mArrays[i];
			}
			return null;
		}

		//根据MaxRank获取对应的DBattleArenaStageInfo单条
		public DBattleArenaStageInfo GetByMaxRank(int maxrank)
		{
			if (mArrays == null)
				return null;

			for (int i = 0; i < mArrays.Length; i++)
			{
				// Matches MaxRank exactly, so a rank that lies between two rows' MaxRank values
				// finds nothing.
				if (mArrays[i].MaxRank == maxrank)
					return mArrays[i];
			}
			return null;
		}
	}
}
