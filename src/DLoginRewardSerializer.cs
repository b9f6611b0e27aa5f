/*
 * Loads login reward rows and serves them by ID or as a whole list. Rows land in mArrays as the
 * table is read. The first lookup then builds LoginRewardDic from them once, guarded by mInit.
 * Destroy clears both, so a later load rebuilds the index.
 */
using System.Collections.Generic;
using UnityEngine;
using Civilization.Lanuch.XML;
using Civilization.GameLogic.Xml.Serializer;
using static Civilization.GameLogic.API;

/// <summary>
/// 登陆奖励数据解析
/// </summary>
public class DLoginRewardSerializer : XmlSerializer
{
    [SerializeField]
    private DLoginRewardInfo[] mArrays;

    private Dictionary<int, DLoginRewardInfo> LoginRewardDic;

    private bool mInit = false;

    public DLoginRewardSerializer() : base()
    {

    }

    public string FileName
    {
        get { return GetLanguageRewardType_XMLName("LoginReward"); }
    }

    /// <summary>
    /// Stays true after rows load until the first lookup has run Init, because the dictionary is
    /// only created there.
    /// </summary>
    public override bool DataIsEmpty()
    {
        return null == mArrays || null == LoginRewardDic;
    }

    public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
    {
        if (mArrays == null)
            mArrays = new DLoginRewardInfo[iMaxRows];

        mArrays[iRow] = new DLoginRewardInfo(table);
    }

    /// <summary>
    /// Runs only when rows exist and the index has not been built yet. Null rows are skipped, and
    /// with duplicate IDs the earliest row wins.
    /// </summary>
    private void Init()
    {
        if (null != mArrays && false == mInit)
        {
            if (null == LoginRewardDic)
                LoginRewardDic = new Dictionary<int, DLoginRewardInfo>();

            LoginRewardDic.Clear();
            DLoginRewardInfo temp = null;
            for (int i = 0; i < mArrays.Length; ++i)
            {
                temp = mArrays[i];
                if (null != temp && false == LoginRewardDic.ContainsKey(temp.ID))
                {
                    LoginRewardDic.Add(temp.ID, temp);
                }
            }
            mInit = true;
        }
    }

    /// <summary>
    /// Walks the dictionary entries one by one. Returns null when no entry has that ID or nothing
    /// is loaded.
    /// </summary>
    public DLoginRewardInfo GetLoginRewardByID(int loginRewardID)
    {
        DLoginRewardInfo reward = null;
        if (false == mInit)
            Init();
        if (null != LoginRewardDic)
        {
            foreach (var reward_kv in LoginRewardDic)
            {
                if (reward_kv.Key == loginRewardID)
                {
                    reward = reward_kv.Value;
                    break;
                }
            }
        }
        return reward;
    }

    /// <summary>
    /// Appends to the caller's list without clearing it, and creates the list when null. Order
    /// follows dictionary enumeration.
    /// </summary>
    public void GetLoginRewards(ref List<DLoginRewardInfo> list)
    {
        if (false == mInit)
            Init();
        if (null == list)
            list = new List<DLoginRewardInfo>();
        if (null != LoginRewardDic)
        {
            foreach (var reward_kv in LoginRewardDic)
            {
                list.Add(reward_kv.Value);
            }
        }
    }

    public override void Destroy()
    {
        mArrays = null;
        if (null != LoginRewardDic)
            LoginRewardDic.Clear();
        mInit = false;
        base.Destroy();
    }
}
