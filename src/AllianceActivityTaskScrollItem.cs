/*
 * Shows one alliance activity task as a scroll list cell. It displays a numbered quality icon, the
 * task description, the first award's count and a horizontal list of award items. It highlights
 * the task when the player's current battle score or exploit value falls within the task's range.
 * Init finds the children and subscribes to the inner award list's drag and scroll events. Each
 * handler re-dispatches the event's data under this class's own IDs, so an enclosing view can
 * respond to gestures on the nested list. SetData reads live values from RuinsBattleDataService on
 * every call. Destroy clears the inner list and removes the listeners before calling the base.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.UI.Extends;
using UnityEngine.Events;
using Civilization.Core.Helpers;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Service;
using API = Civilization.GameLogic.API;

/// <summary>
/// 联盟活动任务滚动条目
/// </summary>
public class AllianceActivityTaskScrollItem : ScrollCellBase
{
    #region event ids

    /// <summary>
    /// These IDs are used when forwarding the nested award list's events, and each one maps one
    /// LoopScrollRect event to a distinct ID.
    /// </summary>
    public const int OnBeginDragEventID = 20003;
    public const int OnEndDragEventID = 20004;
    public const int OnDragEventID = 20005;
    public const int OnScrollEventID = 20006;

    #endregion

    #region member propertys

    // 任务对应的值
    private AllianceActivityTask mVal;

    // 任务品质(等级)图标
    private CImage mQualityLvl;
    // 任务描述
    private CText mQuality;
    // 奖励数
    private CText mNum;
    // 奖励列表
    private LoopHorizontalScrollRect mScrollRect;

    // 点亮条件
    private GameObject mCondition;
    private CText mConditionText;

    // 卡战力条件
    private GameObject mCondition2;
    private CText mConditionText2;
    #endregion

    #region constructor and destructor

    public AllianceActivityTaskScrollItem()
    {

    }

    #endregion

    #region public function

    /// <summary>
    /// 初始化
    /// </summary>
    public override void Init()
    {
        mQualityLvl = GetChild<CImage>("imgQuality/imgLvl");
        mQuality = GetChild<CText>("Quality");
        mNum = GetChild<CText>("Num");
        mScrollRect = GetChild<LoopHorizontalScrollRect>("AwardScroll");

        mCondition = GetChild("condition");
        mConditionText = GetChild<CText>("condition/CText");

        mCondition2 = GetChild("condition2");
        mConditionText2 = GetChild<CText>("condition2/CText");

        if (mScrollRect != null)
        {
            // Sets which cell class the award list creates when SetData later refills it.
            mScrollRect.SetCellClass<ActivityAwardLoopScrollItem>();
            mScrollRect.AddEventListener(LoopScrollRect.BEGIN_DRAG_EVENT, OnBeginDragEvent);
            mScrollRect.AddEventListener(LoopScrollRect.END_DRAG_EVENT, OnEndDragEvent);
            mScrollRect.AddEventListener(LoopScrollRect.DRAG_EVENT, OnDragEvent);
            mScrollRect.AddEventListener(LoopScrollRect.SCROLL_EVENT, OnScrollEvent);
        }
    }

    /// <summary>
    /// 设置对象
    /// </summary>
    /// <param name="value"></param>
    public override void SetData(object value)
    {
        base.SetData(value);

        AllianceActivityTask val = value as AllianceActivityTask;
        mVal = val;
        if (mQualityLvl != null)
        {
            // The icon follows the row index, not the task data. Index 0 builds the key from
            // "UI_Welfare_Num_" and 1, and index 2 from the same prefix and 3. The icon is set
            // even when value is null.
            string tsrKey = API.StringHelper.StringBuilder("UI_Welfare_Num_", (index + 1));
            mQualityLvl.ChangeSprite(tsrKey);
            mQualityLvl.SetNativeSize();
        }

        if (val != null)
        {
            if (mQuality != null)
            {
                string desc = string.Empty;
                // The occupying guild and its time are shown only when both a guild name and a
                // positive time exist. Otherwise a single space fills the description's argument.
                if (!string.IsNullOrEmpty(val.occupyGuild) && val.occupySecond > 0)
                {
                    desc = API.Text.GetUIString(mVal.TaskDesc, API.StringHelper.StringBuilder("（", mVal.occupyGuild, "：", API.UITools.GetTimeContent2(mVal.occupySecond), "）"));
                }
                else
                {
                    desc = API.Text.GetUIString(mVal.TaskDesc, " ");
                }
                mQuality.text = desc;


                // 点亮情报
                int score = 0;
                int exploit = 0;
                bool isFight = false;   // 是否是PK
                bool isCountryFight = false;    // 是否是国战
                // When the service is missing, both values stay 0 and both flags stay false, which
                // keeps both conditions hidden below.
                RuinsBattleDataService rbs = API.DataService.Get<RuinsBattleDataService>();
                if (rbs != null)
                {
                    score = rbs.PlayerPoint;
                    exploit = rbs.ExploitPoint;
                    if (rbs.mCityWar == RuinsBattleDataService.CityWar.Fight)
                    {   // PK
                        isFight = true;
                    }
                    else if (rbs.mCityWar == RuinsBattleDataService.CityWar.CountryFight)
                    {   // 国战
                        isCountryFight = true;
                    }
                }
                if (mConditionText != null)
                {
                    mConditionText.text = API.Text.GetUIString("AllianceActivityTaskScrollItem001", score);
                }
                // A score of 0 never counts, so a player with no points is not highlighted even
                // when MinLoseScore is 0. For example, in a Fight with score 150 and a range of
                // 100..200, the text turns green and the condition shows.
                if (isFight && score != 0 && score >= val.MinLoseScore && score <= val.MaxLoseScore)
                {
                    mQuality.color = Color.green;
                    if (mCondition != null)
                    {
                        mCondition.SetActive(true);
                    }
                }
                else
                {
                    mQuality.color = Color.white;
                    if (mCondition != null)
                    {
                        mCondition.SetActive(false);
                    }
                }

                // When both lose-score bounds are 0, the exploit check decides instead. It runs
                // after the score check, so its color overwrites the earlier green or white.
                if (val.MinLoseScore == 0 && val.MaxLoseScore == 0)  // 说明卡战力条件不生效
                {
                    if (mConditionText2 != null)
                    {
                        mConditionText2.text = API.Text.GetUIString("AllianceActivityTaskScrollItem001", exploit);
                    }

                    // Uses MinExploit and MaxExplot from the task. For example, exploit 50 with a
                    // range of 10..100 during a CountryFight highlights the task.
                    if (isCountryFight && exploit != 0 && exploit >= val.MinExploit && exploit <= val.MaxExplot)
                    {
                        mQuality.color = Color.green;
                        if (mCondition2 != null)
                        {
                            mCondition2.SetActive(true);
                        }
                    }
                    else
                    {
                        mQuality.color = Color.white;
                        if (mCondition2 != null)
                        {
                            mCondition2.SetActive(false);
                        }
                    }
                }
                else
                {
                    // When a score range is set, the exploit condition is always hidden and the
                    // score check's color stands.
                    if (mCondition2 != null)
                    {
                        mCondition2.SetActive(false);
                    }
                }
            }

            if (mNum != null)
            {
                if (val.AwardContent != null && val.AwardContent.Count > 0)
                {
                    // Only the first award's count is shown. With no awards, the text keeps
                    // whatever a previous SetData left in this reused cell.
                    mNum.text = val.AwardContent[0].ItemCount.ToString();
                }

                // 当前选中的菜单项更新时更新物品列表
                if (mScrollRect != null && val.AwardContent != null)
                {
                    // A new ArrayList holds the award entries, and RefillCells(0) rebuilds the
                    // list from its first item.
                    mScrollRect.SetObjectsToFill(new System.Collections.ArrayList(val.AwardContent));
                    mScrollRect.RefillCells(0);
                }
            }
        }
    }

    public void OnBeginDragEvent(BubbleEventBase bEvent)
    {
        // Events without a BubbleEvent payload are dropped rather than forwarded, and the other
        // three handlers follow the same pattern.
        BubbleEvent e = bEvent as BubbleEvent;
        if (e != null && e.data != null)
        {
            BubbleEvent bubble = new BubbleEvent(OnBeginDragEventID, e.data);
            DispatchEvent(bubble);
        }
    }

    public void OnEndDragEvent(BubbleEventBase bEvent)
    {
        BubbleEvent e = bEvent as BubbleEvent;
        if (e != null && e.data != null)
        {
            BubbleEvent bubble = new BubbleEvent(OnEndDragEventID, e.data);
            DispatchEvent(bubble);
        }
    }

    public void OnDragEvent(BubbleEventBase bEvent)
    {
        BubbleEvent e = bEvent as BubbleEvent;
        if (e != null && e.data != null)
        {
            BubbleEvent bubble = new BubbleEvent(OnDragEventID, e.data);
            DispatchEvent(bubble);
        }
    }

    public void OnScrollEvent(BubbleEventBase bEvent)
    {
        BubbleEvent e = bEvent as BubbleEvent;
        if (e != null && e.data != null)
        {
            BubbleEvent bubble = new BubbleEvent(OnScrollEventID, e.data);
            DispatchEvent(bubble);
        }
    }

    /// <summary>
    /// 销毁
    /// </summary>
    public override void Destroy()
    {
        mQualityLvl = null;
        mQuality = null;
        mNum = null;
        // Listeners are removed before the reference is cleared, so the inner list no longer calls
        // into this cell.
        if (mScrollRect != null)
        {
            mScrollRect.ClearCells();
            mScrollRect.RemoveEventListener(LoopScrollRect.BEGIN_DRAG_EVENT, OnBeginDragEvent);
            mScrollRect.RemoveEventListener(LoopScrollRect.END_DRAG_EVENT, OnEndDragEvent);
            mScrollRect.RemoveEventListener(LoopScrollRect.DRAG_EVENT, OnDragEvent);
            mScrollRect.RemoveEventListener(LoopScrollRect.SCROLL_EVENT, OnScrollEvent);
            mScrollRect = null;
        }

        base.Destroy();
    }

    /// <summary>
    /// 清除数据
    /// </summary>
    public override void ClearData()
    {
        base.ClearData();
    }

    #endregion
}
