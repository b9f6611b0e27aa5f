/*
 * Collects the HeroTrain table as one DHeroSTrainInfo per row and finds the row for an era. Rows
 * are filled in during loading, lookups scan them in table order, and Destroy drops them.
 */
using Civilization.Lanuch.XML;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine;

//表格
public class DHeroSTrainSer : XmlSerializer
{
    [SerializeField]
    private DHeroSTrainInfo[] mArrays;
    public const string FileName = "HeroTrain";

    /// <summary>
    /// The first call sizes the array from iMaxRows, and later calls only fill slot iRow.
    /// </summary>
    override public void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
    {
        if (mArrays == null)
            mArrays = new DHeroSTrainInfo[iMaxRows];

        mArrays[iRow] = new DHeroSTrainInfo(table);
    }
    public DHeroSTrainInfo GetHeroTrain(int era)
    {
        for (int i = 0; i < mArrays.Length; ++i)
        {
            if (mArrays[i].Era == era)
                return mArrays[i];
        }
        return null;
    }

    override public void Destroy()
    {
        mArrays = null;
        base.Destroy();
    }
}
