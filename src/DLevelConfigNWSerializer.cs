/*
 * Holds the LevelConfig rows and answers two queries by scanning them in table order: the row for
 * a given level, and the lowest level whose build allowance reaches a count.
 */
using Civilization.Lanuch.XML;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine;

//表格
public class DLevelConfigNWSerializer : XmlSerializer
{
    [SerializeField]
    private DLvelConfigNWInfo[] mArrays;
    public string FileName { get { return GetXMLName("LevelConfig"); } }

    override public void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
    {
        if (mArrays == null)
            mArrays = new DLvelConfigNWInfo[iMaxRows];

        mArrays[iRow] = new DLvelConfigNWInfo(table);
    }

    public DLvelConfigNWInfo GetLevelConfig(int level)
    {
        if (mArrays == null)
            return null;
        for (int i = 0; i < mArrays.Length; ++i)
        {
            if (mArrays[i].Level == level)
                return mArrays[i];
        }
        return null;
    }

    /// <summary>
    /// Returns the Level of the first row whose buildCount for buildType is at least buildCount.
    /// For example, allowances of 1, 3 and 5 with a count of 2 pick the second row. Gives 0 when no
    /// row qualifies.
    /// </summary>
    public int GetMinAllianceLevel(int buildType, int buildCount)
    {
        if (mArrays == null)
            return 0;
        for (int i = 0; i < mArrays.Length; ++i)
        {
            if (mArrays[i].buildCount.ContainsKey(buildType) && mArrays[i].buildCount[buildType] >= buildCount)
                return mArrays[i].Level;
        }
        return 0;
    }


    override public void Destroy()
    {
        mArrays = null;
    }
}
