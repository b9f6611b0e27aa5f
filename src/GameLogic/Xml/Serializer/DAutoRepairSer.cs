/*
 * Loads auto-repair rows and offers first-match lookups by ID, name or content, plus a filter by
 * world type. Every lookup returns null when no rows are loaded. The single-row lookups return the
 * first matching row in load order.
 */
using System.Collections.Generic;
using static Civilization.GameLogic.API;
using Civilization.Logic;
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
	public class DAutoRepairSer : XmlSerializer
	{
		[SerializeField]
		private DAutoRepairInfo[] mArrays;

		public string FileName
		{
			get
			{
				return GetXMLName ("AutoRepair");
			}
		}

		public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
		{
			if (mArrays == null)
			{
				mArrays = new DAutoRepairInfo[iMaxRows];
			}
			mArrays[iRow] = new DAutoRepairInfo(table);
		}

		public override void Destroy()
		{
			mArrays = null;
			base.Destroy();
		}

		public DAutoRepairInfo GetByID(int id)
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

		public DAutoRepairInfo GetByName(string name)
		{
			if (mArrays == null)
				return null;

			for (int i = 0; i < mArrays.Length; i++)
			{
				// String equality here is ordinal and case-sensitive, so names that differ only in
				// case do not match.
				if (mArrays[i].Name == name)
					return mArrays[i];
			}

			return null;
		}

		public DAutoRepairInfo GetByContent(string content)
		{
			if (mArrays == null)
				return null;

			for (int i = 0; i < mArrays.Length; i++)
			{
				if (mArrays[i].Content == content)
					return mArrays[i];
			}

			return null;
		}
		/// <summary>
		/// Keeps rows whose WorldType is at most currentWorldType: with currentWorldType 2, rows of
		/// WorldType 0, 1 and 2 are kept and a row of WorldType 3 is left out. Null slots are
		/// skipped. When nothing is loaded the method returns null instead of an empty list.
		/// </summary>
		public List<DAutoRepairInfo> GetData(int currentWorldType)
		{
			List<DAutoRepairInfo> list = new List<DAutoRepairInfo> ();
			if (mArrays == null)
				return null;
			
			for (int i = 0; i < mArrays.Length; i++)
			{
				DAutoRepairInfo info = mArrays [i];
				if (info == null)
					continue;
				if (currentWorldType >= info.WorldType) {
					list.Add (info);
				}
			}

			return list;
		}
	}
}
