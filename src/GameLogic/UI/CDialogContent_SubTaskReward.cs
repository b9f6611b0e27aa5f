/*
 * Adds a horizontal strip of reward items to the dialog page. OnStart adds the strip to the base
 * widgets. UpdateUI runs the base layout, sets the strip's right edge by the same selector test,
 * and then calls ShowReward when the dialog info asks for a reward and the tree holds an award ID
 * from outside. ShowReward turns the award into item cells and pads the strip on the left so that
 * a few items sit centred.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Lanuch.Serializer;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Event;
namespace Civilization.GameLogic.UI
{
    public class CDialogContent_SubTaskReward : CDialogContent_SubBase
    {
        protected LoopHorizontalScrollRect loopRewardHorizontal;
        protected RectTransform loopRewardRectTrans;

        public CDialogContent_SubTaskReward(GameObject go) : base(go)
        {  
        }
        public override void OnStart()
        {
            base.OnStart();
            loopRewardRectTrans = GetChild<RectTransform>("LoopHorizontalScrollRect");
            loopRewardHorizontal = GetChild<LoopHorizontalScrollRect>("LoopHorizontalScrollRect");
            loopRewardHorizontal.SetCellClass<TaskAwardItem>();
        }

        /// <summary>
        /// Mirrors the base choice-list test: with the list shown, the strip ends 400 units from
        /// the right like the text; otherwise it ends 63 units from the right.
        /// </summary>
        protected override void UpdateUI()
        {
            base.UpdateUI();
            if (mChosenScroll != null && loopRewardRectTrans != null)
            {
                if (mDialogTree.mCurrentNode.mNodeType == CDialogNode.NodeType.ActiveSelectorNode || mDialogTree.mCurrentNode.mNodeType == CDialogNode.NodeType.TradeSelectorNode)
                {
                    if (mdCDialogInfo.Options !=null && mdCDialogInfo.Options.Count > 1)
                    {
                        loopRewardRectTrans.offsetMax = new Vector2(-400, loopRewardRectTrans.offsetMax.y);
                    }
                    else
                    {
                        loopRewardRectTrans.offsetMax = new Vector2(-63, loopRewardRectTrans.offsetMax.y);
                    }
                }
                else
                {
                    loopRewardRectTrans.offsetMax = new Vector2(-63, loopRewardRectTrans.offsetMax.y);
                }
            }
            // A reward appears only when ShowReward equals 1 and mAwardID is non-empty; otherwise
            // the strip keeps whatever it held before.
            if (mdCDialogInfo != null && mdCDialogInfo.ShowReward == 1 && mDialogTree != null && mDialogTree.mDialogDataFromOuter != null && !String.IsNullOrEmpty(mDialogTree.mDialogDataFromOuter.mAwardID))
            {
                ShowReward(mDialogTree.mDialogDataFromOuter.mAwardID);
            }
        }

        /// <summary>
        /// GetAward fills rewardData through the ref argument from a one-element ID list; the strip
        /// is then cleared, filled and refreshed.
        /// </summary>
        protected void ShowReward(string awardID)
        {
            if (!String.IsNullOrEmpty(awardID))
            {
                List<string> randomIds = new List<string>();
                randomIds.Add(awardID);
                List<AwardItemCellData> rewardData = new List<AwardItemCellData>();
                API.CommonUI.GetAward(randomIds, ref rewardData);

                if (loopRewardHorizontal != null && loopRewardHorizontal.content != null)
                {
                    loopRewardHorizontal.ClearCells(false);
                    loopRewardHorizontal.SetObjectsToFill(new ArrayList(rewardData));
                    loopRewardHorizontal.RefreshCells();

                    LayoutGroup layout = loopRewardHorizontal.content.GetComponent<LayoutGroup>();
                    RectTransform scrollRectTrans = loopRewardHorizontal.GetComponent<RectTransform>();
                    // Without a LayoutGroup on the content or a RectTransform on the scroll, the
                    // cells stay filled but the padding is left unchanged.
                    if (scrollRectTrans == null || layout == null)
                    {
                        return;
                    }
                    // Centres the items as if each cell were 100 wide, counting no more cells than
                    // fit: a width of 450 fits 4, so 2 items give 225 - 100 = 125 and 6 items give
                    // 225 - 200 = 25. Negative results become 0.
                    float width = scrollRectTrans.rect.width;
                    int dis = (int)(width / 100);
                    int count = rewardData.Count;
                    int left = 0;
                    if (count < dis)
                    {
                        left = (int)(width / 2 - count * 50);
                    }
                    else
                    {
                        left = (int)(width / 2 - dis * 50);
                    }
                    left = left < 0 ? 0 : left;
                    layout.padding.left = left;
                }
            }
        }       
    }
}
