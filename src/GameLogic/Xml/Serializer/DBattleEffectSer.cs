/*
 * Loads battle effect rows and looks one up by its string ID, skipping empty array slots. FileName
 * is a compile-time constant, unlike the tables whose file name is computed.
 */
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;
using Civilization.Logic;

namespace Civilization.GameLogic.Xml.Serializer
{
	public class DBattleEffectSer : XmlSerializer
	{
		public const string FileName = "BattleEffect";

		[UnityEngine.SerializeField]
		private DBattleEffectInfo[] mArrays;

		public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
		{
			if (mArrays == null)
			{
				mArrays = new DBattleEffectInfo[iMaxRows];
			}
			mArrays[iRow] = new DBattleEffectInfo(table);
		}

		public override bool DataIsEmpty()
		{
			return mArrays == null;
		}

		public override void Destroy()
		{
			mArrays = null;
		}

		public DBattleEffectInfo GetEffect(string buffId)
		{
			if (mArrays == null)
				return null;

			for (int i = 0; i < mArrays.Length; i++)
			{
				// The null check lets the scan pass over any slot that no OnLogicExportXml call
				// filled.
				if (mArrays[i] != null && mArrays[i].ID == buffId)
				{
					return mArrays[i];
				}
			}

			return null;
		}
	}
}
