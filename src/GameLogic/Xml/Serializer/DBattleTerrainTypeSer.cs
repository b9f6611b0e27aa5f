/*
 * Loads battle terrain type rows and answers by terrain type, returning either the whole row or
 * only its ShowType. It can also hand back the whole stored array.
 */
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;
using Civilization.Logic;

namespace Civilization.GameLogic.Xml.Serializer
{
	public class DBattleTerrainTypeSer : XmlSerializer
	{
		public const string FileName = "BattleTerrainType";

		[UnityEngine.SerializeField]
		private DBattleTerrainTypeInfo[] mArrays;

		public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
		{
			if (mArrays == null)
			{
				mArrays = new DBattleTerrainTypeInfo[iMaxRows];
			}
			mArrays[iRow] = new DBattleTerrainTypeInfo(table);
		}

		public override void Destroy()
		{
			mArrays = null;
			base.Destroy();
		}

		public override bool DataIsEmpty()
		{
			return mArrays == null;
		}

		//根据Type获取对应DBattleTerrainTypeInfo
		public DBattleTerrainTypeInfo GetByType(int type)
		{
			if (mArrays == null)
				return null;
			for (int i = 0; i < mArrays.Length; i++) {
				if (mArrays [i].Type == type)
					return mArrays [i];
			}
			return null;
		}

		/// <summary>
		/// Returns 0 both when nothing is loaded and when no row has the type, so a caller cannot
		/// tell a missing row from a row whose ShowType is 0.
		/// </summary>
		public int GetShowType(int type)
		{
			if (mArrays == null)
				return 0;
			for (int i = 0; i < mArrays.Length; i++) {
				if (mArrays [i].Type == type)
					return mArrays [i].ShowType;
			}
			return 0;
		}

		/// <summary>
		/// Returns the stored array itself, or null before loading and after Destroy.
		/// </summary>
		public DBattleTerrainTypeInfo[] GetData()
		{
			return mArrays;
		}
	}
}
