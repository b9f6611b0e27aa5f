/*
 * Renders one activity reward tier: a title with the tier name and progress toward its condition,
 * a horizontal nested list of award cells, and a claim button. The button's label and
 * interactability follow the tier's award state. The inner LoopHorizontalScrollRect raises drag
 * and scroll events, and this class re-dispatches each one as a bubble event with its own ID. An
 * outer container can then forward them to its own scroll view. Clicking the button bubbles the
 * tier data under ACTIVITYAWARDBTNCLICK. Init wires the listeners, SetData refreshes text, button
 * and award list, and Destroy removes every listener Init added before calling the base.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Model;
using Civilization.Launch.Event;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class ActivityDetailLoopScrollItem : ScrollCellBase
    {
        CText mName;
        LoopHorizontalScrollRect mScrollRect;
        CButton mGetBtn;
        CText mGetBtnText;

        /// <summary>
        /// ID of the claim-button event; the four constants below tag the drag and scroll events
        /// re-dispatched from the inner award list.
        /// </summary>
        public const int ACTIVITYAWARDBTNCLICK = 20002;
        public const int OnBeginDragEventID = 20003;
        public const int OnEndDragEventID = 20004;
        public const int OnDragEventID = 20005;
        public const int OnScrollEventID = 20006;

        public override void Init()
        {
            mName = GetChild<CText>("Title");
            mScrollRect = GetChild<LoopHorizontalScrollRect>("AwardScroll");

            if (mScrollRect != null)
            {
                // Each inner cell is an ActivityAwardLoopScrollItem, so AwardContent entries need
                // to be AwardItemData for those cells to show anything.
                mScrollRect.SetCellClass<ActivityAwardLoopScrollItem>();

                mScrollRect.AddEventListener(LoopScrollRect.BEGIN_DRAG_EVENT, OnBeginDragEvent);
                mScrollRect.AddEventListener(LoopScrollRect.END_DRAG_EVENT, OnEndDragEvent);
                mScrollRect.AddEventListener(LoopScrollRect.DRAG_EVENT, OnDragEvent);
                mScrollRect.AddEventListener(LoopScrollRect.SCROLL_EVENT, OnScrollEvent);
            }

            mGetBtn = GetChild<CButton>("BtnGo");
            if (mGetBtn != null)
            {
                mGetBtn.onClick.AddListener(GetBtnClick);
            }

            mGetBtnText = GetChild<CText>("BtnGo/Text");
        }

        public override void SetData(object value)
        {
            base.SetData(value);

            var activityAward = value as ActivityAward;
            if (activityAward != null)
            {
                // Both helpers read the stored m_data rather than value, so they are called after
                // base.SetData.
                FreshNameText();
                FreshGetBtnState();

                if (mScrollRect != null && activityAward.AwardContent != null)
                {
                    // The awards are copied into a new ArrayList before filling, then RefillCells
                    // rebuilds the visible cells; a null AwardContent leaves the previous cells in
                    // place.
                    mScrollRect.SetObjectsToFill(new System.Collections.ArrayList(activityAward.AwardContent));
                    mScrollRect.RefillCells();
                }
            }
        }

        private void FreshNameText()
        {
            //设置文本
            var activityAward = m_data as ActivityAward;
            if (activityAward != null)
            {
                if (mName != null)
                {
                    // Current progress is cast to int and formatted against the condition. For
                    // example, 3 of 5 takes the below-target color, while 5 of 5 takes the reached
                    // color.
                    var formatStr = API.Text.GetUIString("ActivityDetailLoopScrollItem", (int)activityAward.AwardCurCondition, activityAward.AwardCondition);

                    if (activityAward.AwardCurCondition < activityAward.AwardCondition)
                        formatStr = API.StringHelper.SetColor(formatStr, "FF0000FF");

                    else
                        formatStr = API.StringHelper.SetColor(formatStr, "00FF00FF");

                    // Progress is appended after the name only until the award is claimed; a
                    // claimed tier shows the plain name.
                    if (activityAward.GState != GetAwardState.ACT_AWARD_STATE_GOT)
                    {
                        var name = API.StringHelper.StringBuilder(activityAward.Name, formatStr);
                        mName.text = name;
                    }
                    else
                    {
                        mName.text = activityAward.Name;
                    }
                }
            }
        }

        private void FreshGetBtnState()
        {
            var activityAward = m_data as ActivityAward;
            if (activityAward != null && mGetBtn != null && mGetBtnText != null)
            {
                // Only the claimable state enables the button. The claimed state switches to a
                // different label. Every other state, including unlisted values, shows the claim
                // label with the button disabled.
                switch (activityAward.GState)
                {
                    case GetAwardState.ACT_AWARD_STATE_CAN://可领取
                        mGetBtn.interactable = true;
                        mGetBtnText.text = API.Text.GetUIString("UI_Activity_02");
                        break;

                    case GetAwardState.ACT_AWARD_STATE_CANNOT://不可领取
                        mGetBtn.interactable = false;
                        mGetBtnText.text = API.Text.GetUIString("UI_Activity_02");
                        break;

                    case GetAwardState.ACT_AWARD_STATE_GOT://已领取
                        mGetBtn.interactable = false;
                        mGetBtnText.text = API.Text.GetUIString("UI_Activity_03");
                        break;

                    case GetAwardState.ACT_AWARD_STATE_UNKOWN://未知
                        mGetBtn.interactable = false;
                        mGetBtnText.text = API.Text.GetUIString("UI_Activity_02");
                        break;

                    default:
                        mGetBtn.interactable = false;
                        mGetBtnText.text = API.Text.GetUIString("UI_Activity_02");
                        break;
                }
            }
        }

        public void OnBeginDragEvent(BubbleEventBase bEvent)
        {
            // Each forwarder keeps the original payload and only swaps in this class's event ID;
            // events without data are dropped.
            var eEvt = bEvent as BubbleEvent;
            if (eEvt != null && eEvt.data != null)
            {
                BubbleEvent click_evt = new BubbleEvent(OnBeginDragEventID, eEvt.data);
                DispatchEvent(click_evt);
            }
        }

        public void OnEndDragEvent(BubbleEventBase bEvent)
        {
            var eEvt = bEvent as BubbleEvent;
            if (eEvt != null && eEvt.data != null)
            {
                BubbleEvent click_evt = new BubbleEvent(OnEndDragEventID, eEvt.data);
                DispatchEvent(click_evt);
            }
        }

        public void OnDragEvent(BubbleEventBase bEvent)
        {
            var eEvt = bEvent as BubbleEvent;
            if (eEvt != null && eEvt.data != null)
            {
                BubbleEvent click_evt = new BubbleEvent(OnDragEventID, eEvt.data);
                DispatchEvent(click_evt);
            }
        }

        public void OnScrollEvent(BubbleEventBase bEvent)
        {
            var eEvt = bEvent as BubbleEvent;
            if (eEvt != null && eEvt.data != null)
            {
                BubbleEvent click_evt = new BubbleEvent(OnScrollEventID, eEvt.data);
                DispatchEvent(click_evt);
            }
        }

        public override void Destroy()
		{
            mName = null;
            mGetBtnText = null;

            if (mGetBtn != null)
            {
                mGetBtn.onClick.RemoveListener(GetBtnClick);
                mGetBtn = null;
            }

            if (mScrollRect != null)
            {
                // Cells are cleared and the listeners removed before the reference is dropped, so
                // the inner list no longer calls back into this cell.
                mScrollRect.ClearCells(false);

                mScrollRect.RemoveEventListener(LoopScrollRect.BEGIN_DRAG_EVENT, OnBeginDragEvent);
                mScrollRect.RemoveEventListener(LoopScrollRect.END_DRAG_EVENT, OnEndDragEvent);
                mScrollRect.RemoveEventListener(LoopScrollRect.DRAG_EVENT, OnDragEvent);
                mScrollRect.RemoveEventListener(LoopScrollRect.SCROLL_EVENT, OnScrollEvent);

                mScrollRect = null;
            }

            base.Destroy();
        }

		/// <summary>
		/// 点击按钮领取奖励
		/// </summary>
		private void GetBtnClick()
        {
            VarStore store = VarStore.CreateVarStore();
            if (store != null)
            {
                store.AddObject(m_data);
                BubbleEvent click_evt = new BubbleEvent(ACTIVITYAWARDBTNCLICK, store);
                DispatchEvent(click_evt);
            }
        }

        private void InitAwardContent(System.Collections.ArrayList temp)
        {
            
        }
    }
}
