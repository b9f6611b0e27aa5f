/*
 * Keeps a reward ID and a message tip for a battle type across a scene change, with one subclass
 * per battle type. The arena subclass rebuilds both values from the role's current arena grade and
 * today's win count. DoSth then shows them either as a reward panel or as a plain system text.
 */
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.UI;
using Civilization.Lanuch.SystemText;
using System.Collections.Generic;
using API = Civilization.GameLogic.API;

#region CrossSceneCustomData

/// <summary>
/// The base versions of UpdateData and DoSth do nothing, so unlock and drill data only carry the
/// values given to their constructors.
/// </summary>
public abstract class CrossSceneCustomData
{
    public CrossSceneCustomData(BattleType battle, string rewardID,
        string contentTip = "")
    {
        battleType = battle;
        RewardID = rewardID;
        ContentTip = contentTip;
    }

    public BattleType battleType { get; protected set; }
    public string RewardID { get; protected set; }
    public string ContentTip { get; protected set; }

    public virtual void UpdateData()
    {
    }

    public virtual void DoSth()
    {
    }
}

public class UnLockCustomData : CrossSceneCustomData
{
    public UnLockCustomData(string rewardID, string contentTip = "")
        : base(BattleType.BT_UNLOCK, rewardID, contentTip) { }
}

public class YanWuCustomData : CrossSceneCustomData
{
    public YanWuCustomData(string rewardID, string contentTip = "")
        : base(BattleType.BT_YANWU, rewardID, contentTip) { }
}

public class ArenaBattleCustomData : CrossSceneCustomData
{
    public ArenaBattleCustomData(string rewardID, string contentTip = "")
        : base(BattleType.BT_ARENA, rewardID, contentTip) { }

    public override void UpdateData()
    {
        // 竞技场数据
        ArenaGrade newgrade = BattleArenaDataService.GetBattleArenaStage(
            (Grade)API.Role.ArenaGrade);
        if (newgrade != null)
        {
            int winCount = API.Role.ArenaTodayVictoryCount;
            Grade newGradeData = Grade.None;
            int tempCount = 0;
            // The lookup also fills tempCount and newGradeData through ref. newGradeData stays
            // Grade.None unless the call sets it.
            RewardID = newgrade.GetRewardIDByWinCount(
                winCount, ref tempCount, ref newGradeData);
            // 每日达到30胜提示
            if (winCount >= 30)
            {
                // Thirty or more wins takes priority over the promotion and reward branches, and
                // it keeps the RewardID found by the lookup.
                ContentTip = API.Text.GetUIString("UI_BattleArena_ReportTip2",
                    winCount.ToString());
            }
            // 升级
            else if (newGradeData != Grade.None)
            {
                // This counts as a promotion only when tempCount equals today's wins exactly.
                // Clearing the reward makes DoSth show plain text instead of the reward panel.
                if (tempCount == winCount)
                {
                    RewardID = string.Empty;
                    // The rank key uses the new grade's value minus one, so a grade value of 3
                    // gives "UI_BattleArena_Rank_2".
                    string gradeName = API.Text.GetUIString(
                        API.StringHelper.StringBuilder(
                            "UI_BattleArena_Rank_", (int)newGradeData - 1));
                    ContentTip = API.Text.GetUIString("UI_BattleArena_ReportTip3",
                        winCount.ToString(), gradeName);
                }
            }
            else if (!string.IsNullOrEmpty(RewardID))
            {
                // If no branch matches, ContentTip keeps whatever it held before, such as the
                // constructor value.
                ContentTip = API.Text.GetUIString("UI_BattleArena_ReportTip1",
                    winCount.ToString());
            }
        }
    }

    public override void DoSth()
    {
        // Refreshing first makes the tip and reward reflect the role's state at the time of the
        // call, not at construction.
        UpdateData();
        // An empty tip means nothing is shown at all, even when a reward ID exists.
        if (!string.IsNullOrEmpty(ContentTip))
        {
            // A reward ID of "-1" is handled the same as no reward.
            if (!string.IsNullOrEmpty(RewardID) && RewardID != "-1")
            {
                // 奖励
                List<string> awardIDList = new List<string>();
                awardIDList.Add(RewardID);
                List<AwardItemData> awardItems = new List<AwardItemData>();
                // This expands the single reward ID into item entries, which are copied into the
                // panel's item type below.
                AwardItemCellDataModel.GetAwardItemCellData(awardIDList,
                    ref awardItems, true);
                List<PropItemCellClass2.ItemData> items =
                    new List<PropItemCellClass2.ItemData>();
                for (int i = 0; i < awardItems.Count; i++)
                {
                    items.Add(new PropItemCellClass2.ItemData(
                        awardItems[i].ItemID, awardItems[i].ItemCount));
                }
                // The panel takes the items, with the tip as its content text, through a VarStore.
                FullRewardClass Data = new FullRewardClass(items, null, null);
                Data.strItemRewardContent = ContentTip;
                Civilization.Core.Var.VarStore store = Civilization.Core.Var.VarStore.CreateVarStore();
                store.AddObject(Data);
                API.UIService.Open<FullRewardPanelService>(store);
            }
            else
            {
                API.CommonUI.ShowSystemText(ContentTip, SystemType.Text, false);
            }
        }
    }
}

#endregion
