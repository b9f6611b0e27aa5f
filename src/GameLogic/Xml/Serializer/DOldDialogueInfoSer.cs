/*
 * Loads dialogue rows from an XML table and looks them up by ID. Each row becomes a
 * DOldDialogueInfo stored at its row index, and that row's "Item" child nodes are then passed to
 * it in document order. GetFilePath picks the source file name from the role's ancient ID, falling
 * back to the inner city build style.
 */
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
	public class DOldDialogueInfoSer : XmlSerializer
	{
		/// <summary>
		/// The path from DJoinCountrySer comes first, and the style switch runs only when that path
		/// is null or empty. For example, ChineseStyle gives "Dialogue_Chinese" and any other style
		/// gives "Dialogue_Europe".
		/// </summary>
		public static string GetFilePath()
		{
			string text = string.Empty;

            DJoinCountrySer serializable = API.Serial.GetXmlSerializer<DJoinCountrySer>(string.Empty);
            if (serializable != null)
            {
                text = API.StringHelper.StringBuilder(serializable.GetDialogueXMLPathByID(API.Role.AncientID.ToString()));
            }
            
            if (string.IsNullOrEmpty(text))
            {
                Civilization.Logic.InnerCity.BuildStyle innerCityStyle = (Civilization.Logic.InnerCity.BuildStyle)(API.Role.InnerCityStyle);
			    switch (innerCityStyle)
			    {
			    case Civilization.Logic.InnerCity.BuildStyle.ChineseStyle:
				    text = "Dialogue_Chinese";
				    break;
			    default:
				    text = "Dialogue_Europe";
				    break;
			    }
            }

			return text;
		}

		/// <summary>
		/// This is recomputed on every read, so it follows the role's state at the time of access.
		/// </summary>
		public string FileName
		{
			get
			{
				return GetFilePath();
			}
		}

		private DOldDialogueInfo[] mArrays;

		private bool Init;

		public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
		{
			if (mArrays == null)
			{
				mArrays = new DOldDialogueInfo[iMaxRows];
			}
			mArrays[iRow] = new DOldDialogueInfo(table);

			XMLNodeList XmlList = table.GetNodeList("Item");
			if (XmlList != null)
			{
				// Each Item node receives its zero-based position and the total count.
				int nListNum = XmlList.Count;
				int nIndex = 0;
				foreach (XMLNode node in XmlList)
				{
					mArrays[iRow].OnEditorExportXml(nListNum, nIndex++, node);
				}
			}
		}

		/// <summary>
		/// Returns the first row whose ID matches. Returns null when nothing has been loaded or no
		/// row matches.
		/// </summary>
		public DOldDialogueInfo GetDialogueInfoByID(int id)
		{
			if (mArrays == null)
			{
				return null;
			}
			for (int i = 0; i < mArrays.Length; i++)
			{
				if (mArrays[i].ID == id)
				{
					return mArrays[i];
				}
			}
			return null;
		}

		public override bool DataIsEmpty()
		{
			return mArrays == null || !(mArrays.Length > 0);
		}

		public override void Destroy()
		{
			mArrays = null;
		}
	}
}
