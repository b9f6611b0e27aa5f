/*
 * Loads build progress bar configuration rows and finds the first row matching an ID, name,
 * position, description or icon. Each lookup is a linear scan over the rows in load order. It
 * returns null when nothing is loaded or nothing matches.
 */
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;
using Civilization.Logic;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
	public class DBuildProgressBarConfSer : XmlSerializer
	{
		[SerializeField]
		private DBuildProgressBarConfInfo[] mArrays;

		public string FileName
		{
			get
			{
				return GetXMLName ("BuildProgressBarConf");
			}
		}

		public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
		{
			if (mArrays == null)
			{
				mArrays = new DBuildProgressBarConfInfo[iMaxRows];
			}
			mArrays[iRow] = new DBuildProgressBarConfInfo(table);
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

		//根据ID获取对应的DBuildProgressBarConfInfo初始化实体
		public DBuildProgressBarConfInfo GetByID(int id)
		{
			//读出置空的异常
			if (mArrays == null)
				return null;

			// When several rows share an ID, the row loaded first wins.
			for (int i = 0; i < mArrays.Length; i++)
			{
				if (mArrays[i].ID == id)
					return mArrays[i];
			}

			return null;
		}

		//根据Name获取对应的DBuildProgressBarConfInfo初始化实体
		public DBuildProgressBarConfInfo GetByName(string name)
		{
			//读出置空的异常
			if (mArrays == null)
				return null;

			for (int i = 0; i < mArrays.Length; i++)
			{
				if (mArrays[i].Name == name)
					return mArrays[i];
			}

			return null;
		}

		//根据Pos获取对应的DBuildProgressBarConfInfo初始化实体
		public DBuildProgressBarConfInfo GetByPos(Vector3 pos)
		{
			//读出置空的异常
			if (mArrays == null)
				return null;

			for (int i = 0; i < mArrays.Length; i++)
			{
				// Unity's Vector3 equality treats two vectors as equal when their difference is
				// tiny, rather than requiring identical components, so a position with small float
				// error still matches.
				if (mArrays[i].Pos == pos)
					return mArrays[i];
			}

			return null;
		}

		//根据Des获取对应的DBuildProgressBarConfInfo初始化实体
		public DBuildProgressBarConfInfo GetByDes(string des)
		{
			//读出置空的异常
			if (mArrays == null)
				return null;

			for (int i = 0; i < mArrays.Length; i++)
			{
				// String fields are compared ordinally and case-sensitively; a null argument
				// matches only a row whose field is null.
				if (mArrays[i].Des == des)
					return mArrays[i];
			}

			return null;
		}

		//根据Icon获取对应的DBuildProgressBarConfInfo初始化实体
		public DBuildProgressBarConfInfo GetByIcon(string icon)
		{
			//读出置空的异常
			if (mArrays == null)
				return null;

			for (int i = 0; i < mArrays.Length; i++)
			{
				if (mArrays[i].Icon == icon)
					return mArrays[i];
			}

			return null;
		}
	}
}
