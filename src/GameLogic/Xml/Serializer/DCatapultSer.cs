/*
 * Loads catapult rows and returns the first non-null row with a given ID, or null when nothing is
 * loaded or no row matches. Destroy drops the rows and then runs the base teardown.
 */
using Civilization.Lanuch.XML;
using static Civilization.GameLogic.API;
using Civilization.Logic;

namespace Civilization.GameLogic.Xml.Serializer
{
	public class DCatapultSer : XmlSerializer
	{
		public const string FileName = "Catapult";

		[UnityEngine.SerializeField]
		private DCatapultInfo[] mArrays;

		public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
		{
			if (mArrays == null)
			{
				mArrays = new DCatapultInfo[iMaxRows];
			}
			mArrays[iRow] = new DCatapultInfo(table);
		}

		public override void Destroy()
		{
			mArrays = null;
			base.Destroy();
		}

		public DCatapultInfo GetInfo(int id)
		{
			if (mArrays == null)
				return null;

			for (int i = 0; i < mArrays.Length; i++)
			{
				if (mArrays[i] != null && mArrays[i].ID == id)
				{
					return mArrays[i];
				}
			}

			return null;
		}
	}
}
