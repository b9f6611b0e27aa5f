/*
 * Stores treasure-type rows as they are loaded one by one. It returns either the first row of a
 * given type or the whole array, which is the stored array itself rather than a copy.
 */
using System;
using static Civilization.GameLogic.API;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.XML;
using Civilization.Logic;


public class DBigTreasureTypeSer : XmlSerializer
{
	public const string FileName = "BigTreasureType";

	[UnityEngine.SerializeField]
	private DBigTreasureTypeInfo[] mArrays;

	// 重载方法 实例化单条Row
	public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
	{
		if (mArrays == null)
		{
			mArrays = new DBigTreasureTypeInfo[iMaxRows];
		}
		mArrays[iRow] = new DBigTreasureTypeInfo(table);
	}

	public override bool DataIsEmpty()
	{
		return mArrays == null;
	}

	//获取单条记录通过 type
	public DBigTreasureTypeInfo GetInfoByTreasureType(int type)
	{
		// Linear scan that returns the first row whose Type matches, or null when none does; the
		// array must already be loaded.
		for (int i = 0; i < mArrays.Length; i++)
		{
			if (mArrays[i].Type == type)
				return mArrays[i];
		}

		return null;
	}

	public DBigTreasureTypeInfo[] GetAll()
	{
		return mArrays;
	}

	public override void Destroy()
	{
		mArrays = null;
	}
}
