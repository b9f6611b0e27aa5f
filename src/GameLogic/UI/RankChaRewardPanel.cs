/*
 * Shows the reward tiers of the General challenge difficulty in a looping scroll list. OnStart
 * binds the scroll and the close button and registers the close handler. OnShow rebuilds the list
 * on every show, giving each reward a label for the ranks it covers. OnDestroy detaches both
 * before the base teardown. Closing does not hide the panel directly; it dispatches a close UI
 * event for the listener to act on.
 */
using System.Collections.Generic;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.Core.Event;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine.UI.Extends;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI {
public class RankChaRewardPanel : IPanel
{

    private LoopScrollRect mLoopHorizontalScrollRect;
    private CButton mBtnClose;

    public RankChaRewardPanel()
    : base("RankChaRewardPanel", true)
    { }

    public override void OnStart()
    {
        mLoopHorizontalScrollRect = GetChild<LoopScrollRect>("RewardScroll");
        // The scroll creates RankRewardScrollItem cells for the entries later passed to
        // SetObjectsToFill.
        mLoopHorizontalScrollRect.SetCellClass<RankRewardScrollItem>();
        mBtnClose = GetChild<CButton>("btnClose");
        mBtnClose.onClick.AddListener(OnCloseHandler);
    }

    public override void OnShow(VarStore varStore = null)
    {
        base.OnShow();
        // The list is sized from Count, or left empty when there is no result.
        List<DRankChallengeRewardInfo> rankRewardData = DSerMgr.Ins.DRankChaRewardSer.GetByDifficultID((int)GameLogic.Xml.Serializer.ChallengeDifficultID.General);   
        List<RankChaRewardData> data = new List<RankChaRewardData>(rankRewardData != null ? rankRewardData.Count : 0);

        if (rankRewardData != null && rankRewardData.Count > 0)
        {
            for (int i = 0; i < rankRewardData.Count; i++)
            {
                string conditionStr = string.Empty;
                int curConditionNum = rankRewardData[i].ConditionNum;
                // A bound of zero or below gets a fixed text label instead of a rank range.
                if (curConditionNum <= 0)
                {
                    if (curConditionNum < 0)
                    {
                        conditionStr = API.Text.GetUIString("UIRankCha14");
                    }
                    else
                    {
                        conditionStr = API.Text.GetUIString("UIRankCha15");
                    }
                }
                else
                {
                    int startNum = 0;
                    if (i == 0)
                    {
                        startNum = 0;
                    }
                    else
                    {
                        // A tier starts just after the previous tier's bound. The first tier uses
                        // 0, so a first bound of 3 gives the range 1–3. Later bounds are taken as
                        // rising.
                        startNum = rankRewardData[i - 1].ConditionNum;
                    }

                    // A span of one rank or less gets the single-rank label; otherwise it gets a
                    // range. Bounds 1, 3 and 10 give spans 1, 2 and 7, so the labels are 1 via
                    // UIRankCha07, then 2 to 3 and 4 to 10 via UIRankCha06. A bound equal to the
                    // previous one also gives a span of 0 and the single label.
                    if (curConditionNum - startNum <= 1)
                    {
                        conditionStr = API.Text.GetUIString("UIRankCha07", curConditionNum);
                    }
                    else
                    {
                        conditionStr = API.Text.GetUIString("UIRankCha06", startNum + 1, curConditionNum);
                    }
                }
                data.Add(new RankChaRewardData(rankRewardData[i], conditionStr));
            }
            // The tiers are copied into a new ArrayList for the scroll; with no rewards this call
            // is skipped, so the scroll is not refilled.
            mLoopHorizontalScrollRect.SetObjectsToFill(new System.Collections.ArrayList(data));

        }
    }

    public override void OnHide()
    {
        base.OnHide();
    }

    public override void OnDestroy()
    {
        if (mBtnClose != null)
        {
            mBtnClose.onClick.RemoveAllListeners();
            mBtnClose = null;
        }

        if (mLoopHorizontalScrollRect != null)
        {
            // ClearCells and RemoveEventListeners run before base.OnDestroy; unlike the button,
            // the scroll reference itself is not cleared.
            mLoopHorizontalScrollRect.ClearCells(false);
            mLoopHorizontalScrollRect.RemoveEventListeners();
        }
        base.OnDestroy();
    }

    void OnCloseHandler()
    {
        DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE));
    }
}
}
