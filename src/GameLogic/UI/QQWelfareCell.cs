/*
 * QQLvCellData pairs a required player level with a reward id. QQLvCell renders one such pair as a
 * row: a level number image, a nested horizontal scroll of reward items, and a claim button. Init
 * wires the children once, while SetData may run many times as the loop scroll reuses the cell for
 * different rows. Drag and scroll events from the nested scroll are re-dispatched under this
 * cell's own ids, so that the parent panel can move the outer list. A claim click bubbles
 * QQWelfarePanel.QQPlayerLevelRewardEvent with the row's level as an int.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Event;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// The row model that QQPlayerLvSubPanel builds for each level gift. Its fields are read by
    /// QQLvCell.SetData and when rows are matched against the obtained-level record.
    /// </summary>
    public class QQLvCellData
    {
        public int playerLv;
        public int rewardID;

        public QQLvCellData(int lv, int r)
        {
            playerLv = lv;
            rewardID = r;
        }
    }

    public class QQLvCell : ScrollCellBase
    {
        public const int GetRewardBtnClickEvent = 20001;
        /// <summary>
        /// These ids are what QQPlayerLvSubPanel subscribes to on its vertical scroll.
        /// </summary>
        public const int OnBeginDragEventID = 20003;      //开始拖动
        public const int OnEndDragEventID = 20004;        //结束拖动
        public const int OnDragEventID = 20005;           //拖动中
        public const int OnScrollEventID = 20006;        //滚动条事件
        QQLvCellData mData;
        private CText mGetTxt;
        private CButton mGetBtn;
        private LoopHorizontalScrollRect mScrollRect;
        private CImage lvImg;
        /// <summary>
        /// BtnGet and ItemScroll are used without null checks, so the cell prefab must contain
        /// both.
        /// </summary>
        public override void Init()
        {
            mGetTxt = GetChild<CText>("BtnGet/Text");
            mGetBtn = GetChild<CButton>("BtnGet");
            mGetBtn.onClick.AddListener(OnClickGet);
            mScrollRect = GetChild<LoopHorizontalScrollRect>("ItemScroll");
            mScrollRect.SetCellClass<PropItemCellClass>();
            // The nested scroll's own drag events are caught here and re-raised under the cell ids
            // by the handlers below.
            mScrollRect.AddEventListener(LoopScrollRect.BEGIN_DRAG_EVENT, OnBeginDragEvent);
            mScrollRect.AddEventListener(LoopScrollRect.END_DRAG_EVENT, OnEndDragEvent);
            mScrollRect.AddEventListener(LoopScrollRect.DRAG_EVENT, OnDragEvent);
            mScrollRect.AddEventListener(LoopScrollRect.SCROLL_EVENT, OnScrollEvent);
            lvImg = GetChild<CImage>("txt/imgLvl");
        }

        /// <summary>
        /// Returns early, leaving the previous row's content, if the value is not QQLvCellData or
        /// the welfare record is unavailable. Otherwise the item scroll is cleared first, so a
        /// reused cell never shows another row's rewards.
        /// </summary>
        public override void SetData(object value)
        {
            base.SetData(value);
            mData = value as QQLvCellData;
            var welfareData = API.DataService.Get<NWelfareDataService>();
            if (mData == null || mScrollRect == null || welfareData == null || welfareData.mQQNoteLvRecord == null) return;
            mScrollRect.ClearCells();
            var rewards = DSerMgr.Ins.GetRewardItemInfoList(mData.rewardID.ToString());
            if (null != rewards)
            {
                mScrollRect.SetObjectsToFill(new System.Collections.ArrayList(rewards));
                mScrollRect.RefreshCells();
            }
            if (lvImg != null)
            {
                // The sprite name is built by concatenation; for example, level 20 gives
                // "UI_Welfare_Num_20".
                lvImg.ChangeSprite(API.StringHelper.StringBuilder("UI_Welfare_Num_", mData.playerLv.ToString()));
            }
            bool get = welfareData.mQQNoteLvRecord.Obtained(mData.playerLv);
            //领取奖励
            var enableReceive = API.Role.Level >= mData.playerLv && !get;
            mGetBtn.interactable = enableReceive;
            mGetTxt.text = API.Text.GetUIString(!get ? "UI_BattleArena_12" : "UI_Activity_03");
        }

        /// <summary>
        /// Re-wraps the original payload, including its PointerEventData, under OnBeginDragEventID.
        /// The three handlers below do the same with their own ids.
        /// </summary>
        public void OnBeginDragEvent(BubbleEventBase bEvent)
        {
            var mEvent = bEvent as BubbleEvent;
            if (mEvent != null)
                if (mEvent.data != null)
                {
                    var beginEvent = new BubbleEvent(OnBeginDragEventID, mEvent.data);
                    DispatchEvent(beginEvent);
                }
        }
        public void OnEndDragEvent(BubbleEventBase bEvent)
        {
            var mEvent = bEvent as BubbleEvent;
            if (mEvent != null)
                if (mEvent.data != null)
                {
                    var endEvent = new BubbleEvent(OnEndDragEventID, mEvent.data);
                    DispatchEvent(endEvent);
                }
        }
        public void OnDragEvent(BubbleEventBase bEvent)
        {
            var mEvent = bEvent as BubbleEvent;
            if (mEvent != null)
                if (mEvent.data != null)
                {
                    var dragEvent = new BubbleEvent(OnDragEventID, mEvent.data);
                    DispatchEvent(dragEvent);
                }
        }
        public void OnScrollEvent(BubbleEventBase bEvent)
        {
            var mEvent = bEvent as BubbleEvent;
            if (mEvent != null)
                if (mEvent.data != null)
                {
                    var scrollEvent = new BubbleEvent(OnScrollEventID, mEvent.data);
                    DispatchEvent(scrollEvent);
                }
        }
        /// <summary>
        /// Removes exactly the listeners that Init added, then lets the base class tear down the
        /// cell.
        /// </summary>
        public override void Destroy()
        {
            if (mGetBtn != null)
            {
                mGetBtn.onClick.RemoveListener(OnClickGet);
                mGetBtn = null;
            }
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
        /// Stores the row level in slot 0 of a new VarStore, so the receiver knows which level is
        /// being claimed. The method depends on SetData having set mData.
        /// </summary>
        void OnClickGet()
        {
            var varStore = VarStore.CreateVarStore();
            varStore.AddInt(mData.playerLv);
            BubbleEvent evt = new BubbleEvent(QQWelfarePanel.QQPlayerLevelRewardEvent, varStore);
            DispatchEvent(evt);
        }
    }
}
