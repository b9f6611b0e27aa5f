/*
 * Loads card-pack rows and, while loading, groups them by CardPackID so that one pack can be
 * fetched as a list. Each OnLogicExportXml call stores the row at its index and also appends it to
 * the group for its pack. Destroy drops both collections together.
 */
using System.Collections.Generic;
using static Civilization.GameLogic.API;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.XML;
using Civilization.Logic;
using UnityEngine;
using API = Civilization.GameLogic.API;

public class DCardPackInfoSer : XmlSerializer
{
    //卡包表
    [SerializeField]
    private DCardPackInfo[] mArrays;
    private Dictionary<int, List<DCardPackInfo>> mDic;

    public string FileName
    {
        get
        {
            return API.Role.WorldIndex("CardPack");
        }
    }

    public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
    {
        if (mArrays == null)
        {
            mArrays = new DCardPackInfo[iMaxRows];
        }
        if(mDic == null)
        {
            mDic = new Dictionary<int, List<DCardPackInfo>>();
        }
        DCardPackInfo info = new DCardPackInfo (table);
        mArrays[iRow] = info;
        // Groups keep load order: rows with pack IDs 3, 3, 4 give mDic[3] two entries and mDic[4]
        // one entry.
        if (mDic.ContainsKey (info.CardPackID)) {
            mDic [info.CardPackID].Add(info);
        } else {
            List<DCardPackInfo> li = new List<DCardPackInfo> ();
            li.Add(info);
            mDic.Add (info.CardPackID, li);
        }
    }

    public override bool DataIsEmpty()
    {
        return mArrays == null || mDic == null;
    }
    
    public List<DCardPackInfo> GetHeroIDsByPackId (int PackId)
    {
        // Returns the stored group list itself, so any change a caller makes to it alters the
        // cached group. Returns null when nothing is loaded or the pack has no rows.
        if (mDic != null && mDic.ContainsKey (PackId)) {
            return mDic [PackId];
        }
        return null;
    }

    public override void Destroy()
    {
        mArrays = null;
        mDic = null;
    }
}
