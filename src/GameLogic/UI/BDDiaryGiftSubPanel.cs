/*
 * Drives a panel of three reward areas: a vertical list of BDDiaryGiftCell rows and two single
 * horizontal item strips, plus buttons that only dispatch events. OnStart looks up the widgets and
 * registers listeners, and it binds seven role properties to UpdateUI so that a change redraws the
 * panel. Open and each bound change run ShowRewards, which builds the row list from the module's
 * level table and sets each claim button's text and clickability. Drag and scroll events re-sent
 * by the rows are unpacked and fed back into the vertical list, so dragging on a row's inner strip
 * still moves the outer list. OnDestroy removes the listeners and bindings.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using UnityEngine.EventSystems;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.UI
{
    public class BDDiaryGiftSubPanel: ISubUI
    {
        private CRawImage mBg;
        /// <summary>
        /// mNormalScroll holds the per-level rows, while mAnnualScroll and mLuxuryScroll each show
        /// the items of a single reward ID.
        /// </summary>
        private LoopVerticalScrollRect mNormalScroll;
        private LoopHorizontalScrollRect mAnnualScroll;
        private LoopHorizontalScrollRect mLuxuryScroll;
        private CButton mOpenBJWebBtn;
        private CButton mUnlockDiamondBtn;
        private CButton mUnlockAnnualDiamondBtn;
        private CButton mObtainAnnualGift;
        private CButton mObtainLuxuryGift;
        private CText mObtainAnnualGiftTxt;
        private CText mObtainLuxuryGiftTxt;
        public BDDiaryGiftSubPanel(GameObject go) : base(go)
        {
        }
        /// <summary>
        /// Each lookup is null-checked, so a missing child just leaves that feature inactive. Open
        /// must follow OnStart, because ShowRewards uses these fields.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            mNormalScroll = GetChild<LoopVerticalScrollRect>("NormalGift/Scroll");
            if (mNormalScroll != null)
            {
                mNormalScroll.SetCellClass<BDDiaryGiftCell>();
                mNormalScroll.AddEventListener(BDDiaryGiftCell.OnBeginDragEventID, OnBeginDragEvent);
                mNormalScroll.AddEventListener(BDDiaryGiftCell.OnEndDragEventID, OnEndDragEvent);
                mNormalScroll.AddEventListener(BDDiaryGiftCell.OnDragEventID, OnDragEvent);
                mNormalScroll.AddEventListener(BDDiaryGiftCell.OnScrollEventID, OnScrollEvent);
                // A row's claim event, which bubbles through the vertical list, is caught here and
                // passed further up by DispaScrollEvent.
                mNormalScroll.AddEventListener(BDWelfarePanel.ObtainDiaryReward, DispaScrollEvent);
            }
            mAnnualScroll = GetChild<LoopHorizontalScrollRect>("AnnualGift/Item/ItemScroll");
            if (mAnnualScroll != null)
            {
                mAnnualScroll.SetCellClass<PropItemCellClass>();
            }
            mLuxuryScroll = GetChild<LoopHorizontalScrollRect>("LuxuryGift/Item/ItemScroll");
            if (mLuxuryScroll != null)
            {
                mLuxuryScroll.SetCellClass<PropItemCellClass>();
            }
            mUnlockDiamondBtn = GetChild<CButton>("Bg/UnlockDiamond");
            if (mUnlockDiamondBtn!=null)
            {
                mUnlockDiamondBtn.onClick.AddListener(OnClickUnlockDiamond);
            }
            mUnlockAnnualDiamondBtn = GetChild<CButton>("Bg/UnlockAnnualDiamond");
            if (mUnlockAnnualDiamondBtn!=null)
            {
                mUnlockAnnualDiamondBtn.onClick.AddListener(OnClickUnlockAnnualDiamond);
            }
            mObtainAnnualGift= GetChild<CButton>("AnnualGift/BtnGet");
            if (mObtainAnnualGift!=null)
            {
                mObtainAnnualGift.onClick.AddListener(OnClickGetAnnualReward);
            }
            mObtainLuxuryGift = GetChild<CButton>("LuxuryGift/BtnGet");
            if (mObtainLuxuryGift!=null)
            {
                mObtainLuxuryGift.onClick .AddListener(OnClickGetLuxuryReward);
            }
            mOpenBJWebBtn = GetChild<CButton>("Bg/OpenWeb");
            if (mOpenBJWebBtn !=null)
            {
                mOpenBJWebBtn.onClick .AddListener(OnOpenBlueDiamondWeb);
            }
            mObtainAnnualGiftTxt = GetChild<CText>("AnnualGift/BtnGet/Text");
            mObtainLuxuryGiftTxt = GetChild<CText>("LuxuryGift/BtnGet/Text");
            mBg = GetChild<CRawImage>("Bg/BgImg");
            if (mBg != null)
            {
                API.UITools.SetRawImage(mBg, "Local/Textures/", "UI_CommonFrame_Small", "default", false, null);
            }
            // Any change to one of these role properties reruns UpdateUI; OnDestroy unbinds the
            // same names with the same delegate.
            API.Role.BindProp("BJ_IsDrawNewGift",UpdateUI);
            API.Role.BindProp("BJ_Type",UpdateUI);
            API.Role.BindProp("BJ_Level",UpdateUI);
            API.Role.BindProp("BJ_IsYear",UpdateUI);
            API.Role.BindProp("BJ_CurDrawTime",UpdateUI);
            API.Role.BindProp("BJ_CurDrawTime1",UpdateUI);
            API.Role.BindProp("BJ_CurDrawTime2",UpdateUI);
        }
        /// <summary>
        /// Re-dispatches a row's claim event unchanged and ignores a null event.
        /// </summary>
        public void DispaScrollEvent(BubbleEventBase bEvent)
        {
            if(bEvent == null)
            {
                return;
            }
            DispatchEvent(bEvent);
        }
        /// <summary>
        /// Redraws on every open, so the panel reflects role state even if no bound property
        /// changed since the last display.
        /// </summary>
        public override void Open(VarStore store)
        {
            base.Open(store);
            UpdateUI();
        }

        public void UpdateUI()
        {
            ShowRewards();
        }

        /// <summary>
        /// Returns without touching any widget when the module serializer is not available.
        /// </summary>
        private void ShowRewards()
        {
            var mModule = API.Serial.GetXmlSerializer<DBlueJewelModuleSer>(string.Empty);
            if (mModule == null)
            {
                return;
            }
            var mBDRewardList = new System.Collections.Generic.List<BDDiaryGiftCellData>();
            var mRewardInfo = mModule.GetBJLevelReward();
            if (mRewardInfo != null)
            {
                for (int i = 0; i < mRewardInfo.Length; i++)
                {
                    // Keeps only levels at or above the role's current level. For example, a role
                    // at level 3 with table levels 1 to 5 gets rows for 3, 4 and 5. Null entries
                    // are skipped.
                    if( mRewardInfo[i]!=null &&  mRewardInfo[i].BJLevel >= API.Role.BJLevel)
                    {
                        mBDRewardList.Add(new BDDiaryGiftCellData(mRewardInfo[i].NormalId, mRewardInfo[i].BJLevel));
                    }
                }
                // The row data is wrapped in an ArrayList as SetObjectsToFill takes it, and
                // RefreshCells then rebuilds the visible cells.
                mNormalScroll.SetObjectsToFill(new System.Collections.ArrayList(mBDRewardList));
                mNormalScroll.RefreshCells();
                // Selects the table entry for the role's own level, treating level 0 as level 1.
                // For example, level 3 reads index 2 and level 0 reads index 0. That entry's
                // LuxuryId and YearCardId fill the two single strips; a null item list leaves a
                // strip as it was.
                if( mRewardInfo.Length >= API.Role.BJLevel)
                {
                    int nData = API.Role.BJLevel < 1 ? 1 : API.Role.BJLevel;
                    var rewardData= mRewardInfo[nData - 1];
                    var rewardItem = DSerMgr.Ins.GetRewardItemInfoList(rewardData.LuxuryId);
                    if(rewardItem != null)
                    {   
                        mLuxuryScroll.ClearCells();
                        mLuxuryScroll.SetObjectsToFill(new System.Collections.ArrayList(rewardItem));
                        mLuxuryScroll.RefreshCells();
                    }
                    var rewardItem1 = DSerMgr.Ins.GetRewardItemInfoList(rewardData.YearCardId);
                    if(rewardItem1 != null)
                    {
                        mAnnualScroll.ClearCells();
                        mAnnualScroll.SetObjectsToFill(new System.Collections.ArrayList(rewardItem1));
                        mAnnualScroll.RefreshCells();
                    }
                }
            }
            // The annual button can only be clicked when the role has a positive type and level,
            // the time comparison with the annual draw time is true, and BJIsYear is 1. If
            // BJIsYear is 1 but the comparison fails, the text becomes "UI_Activity_03". Every
            // other case shows "UI_BattleArena_12".
            if (API.Role.BjType > 0 && API.Role.BJLevel > 0)
            {
                var result = API.Tools.CompareTime(API.GameTime.GetServerTimestamp, API.Role.BJAnnualCurDrawTime);
                bool isCanGet = result && API.Role.BJIsYear == 1;
                mObtainAnnualGift.interactable = isCanGet;
                if (!isCanGet)
                {
                    mObtainAnnualGiftTxt.text = API.Text.GetUIString( API.Role.BJIsYear == 1 ? "UI_Activity_03" : "UI_BattleArena_12");
                }
                else
                {
                    mObtainAnnualGiftTxt.text = API.Text.GetUIString("UI_BattleArena_12");
                }
            }
            else
            {
                mObtainAnnualGift.interactable = false;
                mObtainAnnualGiftTxt.text = API.Text.GetUIString("UI_BattleArena_12");
            }
            // Same rule as the annual button, but it uses the luxury draw time and requires BjType
            // to equal BJ_LUXURY instead of BJIsYear being 1.
            if (API.Role.BjType > 0 && API.Role.BJLevel > 0)
            {
                var result = API.Tools.CompareTime(API.GameTime.GetServerTimestamp, API.Role.BJLuxuryCurDrawTime);
                bool isCanGet = result && API.Role.BjType == Service.BJType.BJ_LUXURY;
                mObtainLuxuryGift.interactable = isCanGet;
                if (!isCanGet)
                {
                    mObtainLuxuryGiftTxt.text = API.Text.GetUIString( API.Role.BjType == Service.BJType.BJ_LUXURY ? "UI_Activity_03" : "UI_BattleArena_12");
                }
                else
                {
                    mObtainLuxuryGiftTxt.text = API.Text.GetUIString("UI_BattleArena_12");
                }
            }
            else
            {
                mObtainLuxuryGift.interactable= false;
                mObtainLuxuryGiftTxt.text = API.Text.GetUIString("UI_BattleArena_12");
            }
        }
        /// <summary>
        /// Removes the listeners OnStart added to the vertical list, the buttons and the role
        /// properties, then calls base teardown.
        /// </summary>
        public override void OnDestroy()
        {
            if (mNormalScroll != null)
            {
                mNormalScroll.ClearCells();
                mNormalScroll.RemoveEventListener(BDDiaryGiftCell.OnBeginDragEventID, OnBeginDragEvent);
                mNormalScroll.RemoveEventListener(BDDiaryGiftCell.OnEndDragEventID, OnEndDragEvent);
                mNormalScroll.RemoveEventListener(BDDiaryGiftCell.OnDragEventID, OnDragEvent);
                mNormalScroll.RemoveEventListener(BDDiaryGiftCell.OnScrollEventID, OnScrollEvent);
                mNormalScroll = null;
            }
            if(mAnnualScroll!=null)
            {
                mAnnualScroll.ClearCells();
                mAnnualScroll.RemoveEventListeners();
                mAnnualScroll=null;
            }
            if (mLuxuryScroll != null)
            {
                mLuxuryScroll.SetCellClass<PropItemCellClass>();
                mLuxuryScroll.RemoveEventListeners();
                mLuxuryScroll = null;
            }
            if (mUnlockDiamondBtn != null)
            {
                mUnlockDiamondBtn.onClick.RemoveListener(OnClickUnlockDiamond);
            }
            if (mObtainAnnualGift!=null)
            {
                mObtainAnnualGift.onClick.RemoveListener(OnClickGetAnnualReward);
            }
            if (mObtainLuxuryGift!=null)
            {
                mObtainLuxuryGift.onClick.RemoveListener(OnClickGetLuxuryReward);
            }
            if (mUnlockAnnualDiamondBtn!=null)
            {
                mUnlockAnnualDiamondBtn.onClick.RemoveListener(OnClickUnlockAnnualDiamond);
            }
            if (mOpenBJWebBtn!=null)
            {
                mOpenBJWebBtn.onClick .RemoveListener(OnOpenBlueDiamondWeb);
            }
            // The names must match the BindProp calls exactly, or UpdateUI stays bound after the
            // panel is gone.
            API.Role.UnBindProp("BJ_IsDrawNewGift", UpdateUI);
            API.Role.UnBindProp("BJ_Type", UpdateUI);
            API.Role.UnBindProp("BJ_Level", UpdateUI);
            API.Role.UnBindProp("BJ_IsYear", UpdateUI);
            API.Role.UnBindProp("BJ_CurDrawTime", UpdateUI);
            API.Role.UnBindProp("BJ_CurDrawTime1", UpdateUI);
            API.Role.UnBindProp("BJ_CurDrawTime2", UpdateUI);
            base.OnDestroy();
        }

        /// <summary>
        /// These five button handlers only dispatch BDWelfarePanel event IDs with no payload and
        /// leave the actual handling to whatever catches the bubble.
        /// </summary>
        private void OnOpenBlueDiamondWeb()
        {
            DispatchEvent(new BubbleEvent(BDWelfarePanel.OpenBlueDiamondWeb, null));
        }

        private void OnClickUnlockDiamond()
        {
            DispatchEvent(new BubbleEvent(BDWelfarePanel.UnlockNormalBlueDiamond, null));
        }
        private void OnClickUnlockAnnualDiamond()
        {
            DispatchEvent(new BubbleEvent(BDWelfarePanel.UnlockAnnualBlueDiamond, null));
        }

        private void OnClickGetLuxuryReward()
        {
            DispatchEvent(new BubbleEvent(BDWelfarePanel.ObtainDiaryLuxuryReward, null));
        }
        private void OnClickGetAnnualReward()
        {
            DispatchEvent(new BubbleEvent(BDWelfarePanel.ObtainAnnualReward, null));
        }
        /// <summary>
        /// The PointerEventData that the row's inner strip re-sent is read from slot 0 of the
        /// payload and handed to the vertical list's own drag entry point, so the outer list
        /// follows the drag. A missing payload, a missing pointer data or a missing list is
        /// ignored.
        /// </summary>
        public void OnBeginDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent bubble = bEvent as BubbleEvent;
            if (bubble != null && bubble.data != null)
            {
                PointerEventData ed = bubble.data.GetObject(0) as PointerEventData;
                if (ed != null)
                {
                    if (mNormalScroll != null)
                    {
                        mNormalScroll.OnBeginDrag(ed);
                    }
                }
            }
        }
        /// <summary>
        /// Ends the forwarded drag on the vertical list, completing the sequence started in
        /// OnBeginDragEvent.
        /// </summary>
        public void OnEndDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent bubble = bEvent as BubbleEvent;
            if (bubble != null && bubble.data != null)
            {
                PointerEventData ed = bubble.data.GetObject(0) as PointerEventData;
                if (ed != null)
                {
                    if (mNormalScroll != null)
                    {
                        mNormalScroll.OnEndDrag(ed);
                    }
                }
            }
        }

        public void OnDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent bubble = bEvent as BubbleEvent;
            if (bubble != null && bubble.data != null)
            {
                PointerEventData ed = bubble.data.GetObject(0) as PointerEventData;
                if (ed != null)
                {
                    if (mNormalScroll != null)
                    {
                        mNormalScroll.OnDrag(ed);
                    }
                }
            }
        }

        /// <summary>
        /// Forwards wheel or scroll input in the same way, through the vertical list's OnScroll.
        /// </summary>
        public void OnScrollEvent(BubbleEventBase bEvent)
        {
            BubbleEvent bubble = bEvent as BubbleEvent;
            if (bubble != null && bubble.data != null)
            {
                PointerEventData ed = bubble.data.GetObject(0) as PointerEventData;
                if (ed != null)
                {
                    if (mNormalScroll != null)
                    {
                        mNormalScroll.OnScroll(ed);
                    }
                }
            }
        }

    }
}
