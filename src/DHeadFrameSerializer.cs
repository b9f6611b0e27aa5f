/*
 * Holds the HeadFrame table as DHeadFrameInfo rows. OnLogicExportXml fills the rows one at a time,
 * and Get finds a row by ID with a linear scan.
 */
using UnityEngine;
using Civilization.Lanuch.XML;
using Civilization.GameLogic.Xml.Serializer;

public class DHeadFrameSerializer : XmlSerializer
{
    [SerializeField]
    private DHeadFrameInfo[] mArrays;
    public const string FileName = "HeadFrame";

  

    /// <summary>
    /// The first call sizes the array from iMaxRows, and later calls only fill slot iRow, so every
    /// iRow must stay below that first count.
    /// </summary>
    public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
    {
        if (mArrays == null)
        {
            mArrays = new DHeadFrameInfo[iMaxRows];
        }
        mArrays[iRow] = new DHeadFrameInfo(table);
    }

    /// <summary>
    /// Returns the first row in table order whose ID equals id, or null when nothing is loaded or
    /// no row matches.
    /// </summary>
    public DHeadFrameInfo Get(int id)
    {
        if (mArrays == null)
        {
            return null;
        }

        for(int i=0;i<mArrays.Length;i++)
        {
            if (mArrays[i].ID == id)
            {
                return mArrays[i];
            }
        }


        return null;
    }


    public DHeadFrameInfo[] GetAll()
    {
        return mArrays;
    }

    /// <summary>
    /// Dropping the array makes the next load allocate a fresh one sized by its own first call.
    /// </summary>
    public override void Destroy()
    {
        mArrays = null;
    }
}
