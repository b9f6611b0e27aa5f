/*
 * Loads the priority born region table, whose file name comes from API.Role.WorldIndex, and finds
 * rows by RegionID. DataIsEmpty reports true until the first row arrives through OnLogicExportXml,
 * and again after Destroy. GetInfoByRegionID scans the rows in table order and returns the first
 * match.
 */
using UnityEngine;
using Civilization.Lanuch.Utils;
using Civilization.Lanuch.XML;
using static Civilization.GameLogic.API;
using Civilization.GameLogic.Xml.Serializer;
using API = Civilization.GameLogic.API;

public class PriorityBornRegionSer : XmlSerializer
{
    [SerializeField]
    private PriorityBornRegionInfo[] mArrays = null;

    public string FileName
    {
        get
        {
            return API.Role.WorldIndex("PriorityBornRegion");
        }
    }

    public override bool DataIsEmpty()
    {
        return mArrays == null;
    }

    public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
    {
        if (null == mArrays)
        {
            mArrays = new PriorityBornRegionInfo[iMaxRows];
        }
        mArrays[iRow] = new PriorityBornRegionInfo(table);
    }

    /// <summary>
    /// Returns null when no row has this RegionID. It reads mArrays directly, so the table has to
    /// be loaded first, which DataIsEmpty lets a caller check.
    /// </summary>
    public PriorityBornRegionInfo GetInfoByRegionID(int regionID)
    {
        for (int i = 0; i < mArrays.Length; ++i)
        {
            if (mArrays[i].RegionID == regionID)
            {
                return mArrays[i];
            }
        }
        return null;
    }

    public override void Destroy()
    {
        mArrays = null;
    }
}
