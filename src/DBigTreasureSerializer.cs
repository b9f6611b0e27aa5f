/*
 * Loads treasure rows into an array and lazily indexes them by ID in a dictionary, so lookups
 * avoid a scan. OnLogicExportXml fills the array, and the first GetBigTreasureInfo call runs Init,
 * which builds the dictionary once and sets bInit. Destroy clears the dictionary, resets bInit and
 * drops the array, so the next lookup rebuilds the index from whatever rows are present at that
 * time.
 */
using System.Collections.Generic;
using static Civilization.GameLogic.API;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.XML;
using Civilization.Logic;
using API = Civilization.GameLogic.API;

public class DBigTreasureSerializer : XmlSerializer
{
    [UnityEngine.SerializeField]
    private DBigTreasureInfo[] mArrays;
    private Dictionary<int, DBigTreasureInfo> dictionary;
    /// <summary>
    /// Set by Init once the dictionary reflects mArrays; while it is false, a lookup rebuilds the
    /// index first.
    /// </summary>
    private bool bInit;

    public string FileName
    {
        get
        {
            return API.Role.WorldIndex("BigTreasureData");
        }
    }

    public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
    {
        if (mArrays == null)
        {
            mArrays = new DBigTreasureInfo[iMaxRows];
        }
        mArrays[iRow] = new DBigTreasureInfo(table);
    }

    public void Init()
    {
        if (!bInit)
        {
            if(dictionary == null)
                dictionary = new Dictionary<int, DBigTreasureInfo>();
            dictionary.Clear();
            if (mArrays != null && mArrays.Length > 0)
            {
                DBigTreasureInfo tmp = null;
                for (int i = 0; i < mArrays.Length; i++)
                {
                    tmp = mArrays[i];
                    if (tmp == null)
                        continue;
                    // Duplicate IDs keep the first row in array order: rows with IDs 5, 7, 5 give
                    // two entries, and 5 maps to the first row. Without the check, Add would throw
                    // on the repeated key.
                    if (!dictionary.ContainsKey(tmp.ID))
                    {
                        dictionary.Add(tmp.ID, tmp);
                    }
                }
            }
            bInit = true;
        }
    }

    public DBigTreasureInfo GetBigTreasureInfo(int ID)
    {
        if (!bInit)
            Init();
        DBigTreasureInfo info = null;
        // Returns null for an ID that is not present, including after Destroy when no rows were
        // loaded again.
        if (dictionary.TryGetValue(ID, out info))
            return info;
        return null;
    }

    public override void Destroy()
    {
        if (dictionary != null)
        {
            dictionary.Clear();
        }
        bInit = false;
        mArrays = null;
        base.Destroy();
    }
}
