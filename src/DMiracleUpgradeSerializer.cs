/*
 * Keeps the DMiracleUpgradeInfo rows read from an XML table and finds the row for a given current
 * level. OnLogicExportXml fills mArrays one row at a time, GetInfo scans it in row order, and
 * Destroy drops it so DataIsEmpty reports true again.
 */
using static Civilization.GameLogic.API;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine;
using API = Civilization.GameLogic.API;

public class DMiracleUpgradeSerializer : XmlSerializer
{
    [UnityEngine.SerializeField]
    private DMiracleUpgradeInfo[] mArrays;

    public string FileName
    {
        get
        {
            // IsNewWorld3 is tested first, so it decides the name when both flags are set; with
            // neither flag set the last name is used.
            if (API.Role.IsNewWorld3)
            {
                return "MiracleUpgrade_NewWorld4";
            }

            if (API.Role.IsNewWorld2)
            {
                return "MiracleUpgrade_NewWorld3";
            }
            return "MiracleUpgrade_NewWorld2";
        }
    }

    public override bool DataIsEmpty()
    {
        return mArrays == null;
    }

    public override void OnLogicExportXml(int iMaxRows, int iRow, Civilization.Lanuch.XML.XMLNode table)
    {
        if (mArrays == null)
        {
            mArrays = new DMiracleUpgradeInfo[iMaxRows];
        }

        mArrays[iRow] = new DMiracleUpgradeInfo(table);
    }

    public DMiracleUpgradeInfo GetInfo(int nCurLevel)
    {
        // Returns the first row in row order whose CurrentLvl matches, or null when no row does.
        for (int i = 0; i < mArrays.Length; i++)
        {
            if (mArrays[i].CurrentLvl == nCurLevel)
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
