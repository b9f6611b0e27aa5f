/*
 * Shows the general-challenge ranking rewards and lets the player claim them through custom server
 * messages. Start registers a reply callback and sends a reward-state query. The panel opens only
 * when the query reply arrives, and it is built from the role's challenge level and a level-sorted
 * reward list. Replies are parsed into a dictionary keyed by merged award ID and level. A
 * successful claim reply sets the matching entry's state to 3, refreshes the panel and shows the
 * award popup. GernalRewardItemData holds one reward plus its item display fields;
 * GeneralRewardData is a smaller holder of award ID, level and status.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Civilization.Core;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.GameLogic;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;
using Civilization.GameLogic.Event;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Model;
using System.Linq;

namespace Civilization.GameLogic.Service
{
    public class HeroChallengeRewardPanelService : BaseService
    {
        /// <summary>
        /// These values go into the first int of every CS_GENERAL_CHALLENGE_OPERATION request.
        /// </summary>
        public enum C2S_GERNAL_CHANLLENG
        {
            CS_CHALLENGE_MSG_GET_REWARD = 1,	//取排行榜奖励
            CS_CHALLENGE_MSG_QUERY_REWARD = 2,//奖励状态
        }

        /// <summary>
        /// Reply sub-codes, read from slot 2 of the reply VarStore.
        /// </summary>
        public enum S2C_GERNAL_CHANLLENG
        {
            SC_CHALLENGE_MSG_GET_REWARD = 1,	//取排行榜奖励
            SC_CHALLENGE_MSG_QUERY_REWARD = 2,//奖励状态
        }

        /// <summary>
        /// This is read as the first int after the sub-code in a claim reply; only Succeed updates
        /// anything.
        /// </summary>
        public enum GetReWardState
        {
            Fail = 0,//失败
            Succeed = 1//成功
        }

        #region member

        private HeroChallengeRewardPanel mPanel = null;

        /// <summary>
        /// Maps API.Tools.Mergeint(awardId, key2) to reward entries. It is created in Create and
        /// cleared by every query reply.
        /// </summary>
        Dictionary<int, GernalRewardItemData> dictionary;

        #endregion

        #region member property

        #endregion

        #region Public API
        public HeroChallengeRewardPanelService() { }
        #endregion

        #region Private API
        public override bool Create()
        {
            if (base.Create())
            {
                dictionary = new Dictionary<int, GernalRewardItemData>();
                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // The callback is registered before the query is sent so the query's reply can
                // reach OnReciveMsg.
                API.Recived.RegistCustomCallback(S2C.SC_GENERAL_CHALLENGE_OPERATION, OnReciveMsg);
                // No panel is shown yet; OpenPanel runs from the query reply.
                QueryAwardItem();
                return true;
            }
            return false;
        }

        /// <summary>
        /// The panel receives the challenge level in slot 0 and the sorted reward list in slot 1.
        /// This runs on every query reply, including the one that follows a Reset.
        /// </summary>
        void OpenPanel()
        {
            VarStore vs = VarStore.CreateVarStore();
            vs.AddInt(API.Role.GernalChallengLevel);
            vs.AddObject(GetList());

            mPanel = Helper.GUI.ShowPanel<HeroChallengeRewardPanel>(vs);
            mPanel.AddEventListener(EventDefine.Eventdefine_CloseWindow, OnCloseHandler);
            mPanel.AddEventListener(EventDefine.HeroChallengeRewardPanel_GetReward, OnGetRewardHanlder);

            // Keeps the panel's level display in step with later changes to the role's
            // GernalChallengLevel.
            API.Role.BindProp("GernalChallengLevel", OnGernalChangelLevelChange);
        }

        /// <summary>
        /// 发送请求奖励数据
        /// </summary>
        void QueryAwardItem()
        {
            VarStore vs = VarStore.CreateVarStore();
            vs.AddInt((int)C2S_GERNAL_CHANLLENG.CS_CHALLENGE_MSG_QUERY_REWARD);
            Helper.Net.SendCustom(C2S.CS_GENERAL_CHALLENGE_OPERATION, vs);
        }

        void OnReciveMsg(VarStore varStore)
        {
            // Slots 0 and 1 are skipped. Index advances by one for each value read, so the reads
            // must stay in the reply's field order.
            int Index = 2; //0,1的内部用不到。
            S2C_GERNAL_CHANLLENG sCode = (S2C_GERNAL_CHANLLENG)varStore.GetInt(Index++);
            switch (sCode)
            {
                case S2C_GERNAL_CHANLLENG.SC_CHALLENGE_MSG_GET_REWARD:
                    {
                        // Claim reply layout after the sub-code: state, index, award ID.
                        GetReWardState getstate = (GetReWardState)varStore.GetInt(Index++);
                        int index = varStore.GetInt(Index++);
                        int AwardId = varStore.GetInt(Index++);
                        if (getstate == GetReWardState.Succeed)
                        {
                            // Query entries are keyed by award ID and level, so an entry is found
                            // only when this reply's index value equals that entry's level.
                            int key = API.Tools.Mergeint(AwardId, index);
                            if (dictionary.ContainsKey(key))
                            {
                                GernalRewardItemData data = dictionary[key];
                                if (data != null)
                                {
                                    // Index, level and award ID are kept and only the state
                                    // becomes 3. UpdateData also reruns the item lookup.
                                    data.UpdateData(data.Index, data.Level, data.AwardID, 3);
                                    if (mPanel != null)
                                    {
                                        mPanel.SetReward(GetList());
                                    }
                                }
                            }

                            //item载入
                            List<string> item = new List<string>();
                            // The award popup is shown on every successful claim, even when no
                            // dictionary entry matched.
                            item.Add(AwardId.ToString());
                            API.CommonUI.ShowAwardPanel(item);
                        }
                    }
                    break;
                case S2C_GERNAL_CHANLLENG.SC_CHALLENGE_MSG_QUERY_REWARD:
                    {
                        // Query reply layout: count, then triples of award ID, state and level.
                        // For example, a count of 2 is read from slot 3, followed by triples at
                        // slots 4–6 and 7–9.
                        dictionary.Clear();
                        int len = varStore.GetInt(Index++);
                        for (int i = 0; i < len; i++)
                        {
                            int AwardId = varStore.GetInt(Index++);
                            int State = varStore.GetInt(Index++);
                            int level = varStore.GetInt(Index++);

                            int key = API.Tools.Mergeint(AwardId, level);
                            // For duplicate keys the first triple wins. Index stores the loop
                            // position i, so it counts skipped duplicates too.
                            if (!dictionary.ContainsKey(key))
                            {
                                GernalRewardItemData itemData = new GernalRewardItemData();
                                itemData.UpdateData(i, level, AwardId, State);
                                dictionary.Add(key, itemData);
                            }
                        }
                        // The panel is opened only after the dictionary holds the full reply.
                        OpenPanel();
                    }
                    break;
                default:
                    break;
            }
        }

        void OnGetRewardHanlder(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                BubbleEvent e = bEvent as BubbleEvent;
                if (e != null)
                {
                    // Event data carries level in slot 0 and index in slot 1. The request is sent
                    // as sub-code, index, level.
                    if (e.data != null && e.data.GetCount() > 0)
                    {
                        int Level = e.data.GetInt(0);
                        int Index = e.data.GetInt(1);

                        VarStore vs = VarStore.CreateVarStore();
                        vs.AddInt((int)C2S_GERNAL_CHANLLENG.CS_CHALLENGE_MSG_GET_REWARD);
                        vs.AddInt(Index);
                        vs.AddInt(Level);
                        Helper.Net.SendCustom(C2S.CS_GENERAL_CHALLENGE_OPERATION, vs);
                    }
                }
            }
        }

        void OnGernalChangelLevelChange()
        {
            if (mPanel != null)
            {
                mPanel.SetLevel(API.Role.GernalChallengLevel);
            }
        }

        /// <summary>
        /// Copies the dictionary values into a new list sorted by ascending level. A null or empty
        /// dictionary gives an empty list.
        /// </summary>
        List<GernalRewardItemData> GetList()
        {
            List<GernalRewardItemData> items = new List<GernalRewardItemData>();
            if (dictionary != null && dictionary.Count > 0)
            {
                foreach (var item in dictionary)
                {
                    items.Add(item.Value);
                }
            }

            if (items.Count > 0)
            {
                items.Sort(SortByLevel);
            }
            return items;
        }

        /// <summary>
        /// Returns 1 when data1 has the higher level and -1 when it is lower. List.Sort is not
        /// stable, so entries with equal levels may come out in any order.
        /// </summary>
        int SortByLevel(GernalRewardItemData data1, GernalRewardItemData data2)
        {
            if(data2.Level < data1.Level)
            {
                return 1;
            }
            else if (data2.Level > data1.Level)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Stop does not assume OpenPanel has run; if the query reply never came, mPanel is still
        /// null here.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                API.Recived.UnRegistCustomCallback(S2C.SC_GENERAL_CHALLENGE_OPERATION, OnReciveMsg);
                API.Role.UnBindProp("GernalChallengLevel", OnGernalChangelLevelChange);
                if (mPanel != null)
                {
                    mPanel.RemoveEventListener(EventDefine.Eventdefine_CloseWindow, OnCloseHandler);
                    mPanel.RemoveEventListener(EventDefine.HeroChallengeRewardPanel_GetReward, OnGetRewardHanlder);
                }
                // HidePanel is called even when the panel was never shown.
                Helper.GUI.HidePanel<HeroChallengeRewardPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<HeroChallengeRewardPanel>();
                return true;
            }
            return false;
        }
        public override bool Reset()
        {
            if (base.Reset())
            {
                // Restarts the service by stopping and then starting, which re-registers the
                // callback and resends the query. The old dictionary stays until the new reply
                // clears it.
                Stop();
                Start(null);
                return true;
            }
            return false;
        }
        #endregion

        void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<HeroChallengeRewardPanelService>();
        }
    }

    /// <summary>
    /// One reward row: index, level, award ID and claim state, plus item fields filled from the
    /// award ID.
    /// </summary>
    public class GernalRewardItemData
    {
        public GernalRewardItemData()
        {

        }
        /// <summary>
        /// 物品索引号
        /// </summary>
        public int Index { get; private set; }

        /// <summary>
        /// 等级
        /// </summary>
        public int Level
        { get; private set; }

        /// <summary>
        /// 物品ItemID
        /// </summary>
        public int AwardID { get; private set; }

        /// <summary>
        /// 获得状态
        /// </summary>
        public GernaerRewardStatus State { get; private set; }

        /// <summary>
        /// 物品ID
        /// </summary>
        public string ItemID { get; private set; }

        /// <summary>
        /// 物品名称
        /// </summary>
        public string ItemNameStr { get; private set; }

        /// <summary>
        /// 物品类型
        /// </summary>
        public ItemType ItemType { get; private set; }

        /// <summary>
        /// 表示图片名称
        /// </summary>
        public string ItemResPath { get; private set; }

        /// <summary>
        /// 道具数量
        /// </summary>
        public int ItemCount { get; private set; }

        /// <summary>
        /// 物件描述
        /// </summary>
        public string Desc { get; private set; }

        /// <summary>
        /// 物品颜色
        /// </summary>
        public int Color { get; private set; }

        /// <summary>
        /// The raw state int is cast to GernaerRewardStatus without a range check, and then the
        /// item fields are reloaded for the new award ID.
        /// </summary>
        public void UpdateData(int index, int level, int awardid, int state)
        {
            Index = index;
            Level = level;
            AwardID = awardid;
            State = (GernaerRewardStatus)state;
            SetItemInfo();
        }

        /// <summary>
        /// Looks up display data for this single award ID. If the lookup returns nothing or a null
        /// first item, the item fields keep their previous values.
        /// </summary>
        void SetItemInfo()
        {
            List<string> strAwardID = new List<string>();
            strAwardID.Add(this.AwardID.ToString());
            List<AwardItemData> items = new List<AwardItemData>();
            AwardItemCellDataModel.GetAwardItemCellData(strAwardID, ref items,false);
            if (items.Count > 0)
            {
                var item = items[0];
                if (item != null)
                {
                    this.ItemID = item.ItemID;
                    this.ItemNameStr = item.ItemNameStr;
                    this.ItemType = item.itemType;
                    this.ItemResPath = item.ItemResPath;
                    this.ItemCount = item.ItemCount;
                    this.Color = item.Color;
                }
            }
        }
    }
}

/// <summary>
/// Holds a reward's award ID, level and status.
/// </summary>
public class GeneralRewardData
{
    /// <summary>
    /// The constructor takes (awardID, State, level), but SetData reads award ID, level and status
    /// from slots 0, 1 and 2. Callers must follow each order separately.
    /// </summary>
    public GeneralRewardData(int awardID, int State,int level)
    {
        AwardID = awardID;
        Level = level;
        RewardStatus = (GernaerRewardStatus)State;
    }
    /// <summary>
    /// 物品ID
    /// </summary>
    public int AwardID
    {
        get; private set;
    }

    public int Level { get; private set; }

    public GernaerRewardStatus RewardStatus
    {
        get; private set;
    }

    public void SetData(VarStore varStore)
    {
        AwardID = varStore.GetInt(0);
        Level = varStore.GetInt(1);
        RewardStatus = (GernaerRewardStatus)varStore.GetInt(2);
    }
}
