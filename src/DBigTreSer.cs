/*
 * Holds the rows of one loaded XML table in an array and answers lookups by treasure type. Rows
 * arrive one call at a time through OnLogicExportXml, which sizes the array on its first call.
 * GetInfoByTreasureType then scans that array, and Destroy drops it so DataIsEmpty reports true
 * again.
 */
using System.Collections.Generic;
using static Civilization.GameLogic.API;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.XML;
using Civilization.Logic;
using UnityEngine;
using API = Civilization.GameLogic.API;

public class DBigTreSer : XmlSerializer
{
    [SerializeField]
    private DBigTreaInfo[] mArrays;

    public string FileName
    {
        get { return API.Role.WorldIndex("BigTreasure"); }
    }

    public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
    {
        if (mArrays == null)
        {
            mArrays = new DBigTreaInfo[iMaxRows];
        }
        mArrays[iRow] = new DBigTreaInfo(table);
    }

    public override bool DataIsEmpty()
    {
        return mArrays == null;
    }

    public List<DBigTreaInfo> GetInfoByTreasureType(int type)
    {
        List<DBigTreaInfo> listInfo = new List<DBigTreaInfo>();
        // Collects every row whose TreasureType matches, in load order, so several rows can share
        // one type; the rows must already be loaded.
        for (int i = 0; i < mArrays.Length; i++)
        {
            if (mArrays[i].TreasureType == type)
                listInfo.Add(mArrays[i]);
        }
        return listInfo;
    }

    public override void Destroy()
    {
        mArrays = null;
    }
}
