/*
 * Shows level gifts as a vertical list in which each row carries a horizontal strip of reward
 * items. BDPlayerLvSubPanel builds one BDPlayerLvCellData per PlayerLevelGift item of the first
 * DBlueJewelModuleSer entry. It rebuilds the list on Open and whenever one of seven bound BJ_ role
 * properties changes, and it redraws only the matching rows when the welfare service's level
 * record changes. Each BDPlayerLvCell sets its strip, level image and claim button from its level.
 * It re-bubbles drag and scroll events from its strip under its own IDs, and the sub panel passes
 * their pointer data to the vertical list's own handlers. Each listener, binding or callback
 * registered in OnStart or Init is removed in OnDestroy or Destroy.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.Serializer;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class BDPlayerLvSubPanel : ISubUI
    {
        private CRawImage mBg;
        private CButton mOpenBJWebBtn;
        /// <summary>
        /// Vertical list of level rows; its listeners receive the events each BDPlayerLvCell
        /// dispatches.
        /// </summary>
        private LoopVerticalScrollRect mScroll;

        private CButton mUnlockDiamondBtn;
        private CButton mUnlockAnnualDiamondBtn;

        public BDPlayerLvSubPanel(GameObject go) : base(go)
        {

        }

        public override void OnStart()
        {
            base.OnStart();
            mScroll = GetChild<LoopVerticalScrollRect>("LvGift/Scroll");
            if (mScroll != null)
            {
                // OnDragEventID has two handlers. OnDragEvent passes the pointer data to mScroll,
                // and DispaScrollEvent re-dispatches the same event up from this panel. OnDestroy
                // removes all five ID and handler pairs.
                mScroll.SetCellClass<BDPlayerLvCell>();
                mScroll.AddEventListener(BDPlayerLvCell.OnBeginDragEventID, OnBeginDragEvent);
                mScroll.AddEventListener(BDPlayerLvCell.OnEndDragEventID, OnEndDragEvent);
                mScroll.AddEventListener(BDPlayerLvCell.OnDragEventID, OnDragEvent);
                mScroll.AddEventListener(BDPlayerLvCell.OnScrollEventID, OnScrollEvent);
                mScroll.AddEventListener(BDPlayerLvCell.OnDragEventID, DispaScrollEvent);
            }

            mUnlockDiamondBtn = GetChild<CButton>("Bg/UnlockDiamond");
            if (mUnlockDiamondBtn != null)
            {
                mUnlockDiamondBtn.onClick.AddListener(OnClickUnlockDiamond);
            }
            mUnlockAnnualDiamondBtn = GetChild<CButton>("Bg/UnlockAnnualDiamond");
            if (mUnlockAnnualDiamondBtn != null)
            {
                mUnlockAnnualDiamondBtn.onClick.AddListener(OnClickUnlockAnnualDiamond);
            }
            mOpenBJWebBtn = GetChild<CButton>("Bg/OpenWeb");
            if (mOpenBJWebBtn != null)
            {
                mOpenBJWebBtn.onClick.AddListener(OnOpenBlueDiamondWeb);
            }

            mBg = GetChild<CRawImage>("Bg/BgImg");
            if (mBg != null)
            {
                API.UITools.SetRawImage(mBg, "Local/Textures/", "UI_CommonFrame_Small", "default", false, null);
            }

            // These are the same seven properties the first-charge page binds. Each change reruns
            // UpdateUI, which rebuilds the whole row list from config.
            API.Role.BindProp("BJ_IsDrawNewGift", UpdateUI);
            API.Role.BindProp("BJ_Type", UpdateUI);
            API.Role.BindProp("BJ_Level", UpdateUI);
            API.Role.BindProp("BJ_IsYear", UpdateUI);
            API.Role.BindProp("BJ_CurDrawTime", UpdateUI);
            API.Role.BindProp("BJ_CurDrawTime1", UpdateUI);
            API.Role.BindProp("BJ_CurDrawTime2", UpdateUI);

            // Redraws for newly claimed levels come through this record callback, not through the
            // property bindings. It is skipped when the service or its record is missing, and
            // OnDestroy looks the service up again to unregister.
            NWelfareDataService wdService = API.DataService.Get<NWelfareDataService>();
            if (wdService != null && wdService.mBJNoteLvRecord != null)
            {
                wdService.mBJNoteLvRecord.RegistCallback(OnBJNoteLVDataRecordChange);
            }
        }

        public override void Open(VarStore store)
        {
            base.Open(store);
            UpdateUI();
        }

        public void UpdateUI()
        {
            ShowRewards();
        }
        private void ShowRewards()
        {
            DBlueJewelModuleSer ser = API.Serial.GetXmlSerializer<DBlueJewelModuleSer>();
            if (ser == null)
                return;
            // Rows are collected into a new list and then handed to the scroll as an ArrayList;
            // each cell receives its entry through SetData.
            List<BDPlayerLvCellData> testList = new List<BDPlayerLvCellData>();
            DBlueJewelModuleInfo[] infolist = ser.GetData();
            if (infolist != null && infolist.Length > 0)
            {
                if (infolist[0].PlayerLevelGift != null)
                {
                    // Each IS_ItemInfo supplies the row's level in ItemName and its reward ID in
                    // ItemVaule. Example: ItemName 20 with a reward ID in ItemVaule becomes a row
                    // for level 20 whose strip shows that reward's items.
                    List<IS_ItemInfo> itemInfo = infolist[0].PlayerLevelGift;
                    for (int i = 0; i < itemInfo.Count; i++)
                    {
                        testList.Add(new BDPlayerLvCellData(itemInfo[i].ItemName, itemInfo[i].ItemVaule));
                    }

                    // The list is refilled only when the first config entry has a non-null
                    // PlayerLevelGift; otherwise the current rows are left as they are.
                    mScroll.SetObjectsToFill(new ArrayList(testList));
                    mScroll.RefreshCells();
                }
            }
        }

        private void OnClickUnlockDiamond()
        {
            DispatchEvent(new Launch.Event.BubbleEvent(BDWelfarePanel.UnlockNormalBlueDiamond, null));
        }
        private void OnClickUnlockAnnualDiamond()
        {
            DispatchEvent(new Launch.Event.BubbleEvent(BDWelfarePanel.UnlockAnnualBlueDiamond, null));
        }

        /// <summary>
        /// Forwards any non-null event from a cell up the hierarchy unchanged. It is registered
        /// only for OnDragEventID, which is also the ID that a cell's claim click uses, so claim
        /// clicks travel on through here.
        /// </summary>
        public void DispaScrollEvent(Launch.Event.BubbleEventBase bEvent)
        {
            if (bEvent == null)
                return;
            DispatchEvent(bEvent);

        }

        public override void OnDestroy()
        {
            if (mScroll != null)
            {
                // Clears the rows and removes the five listeners with the same ID and handler
                // pairs used in OnStart, then drops the list reference.
                mScroll.ClearCells(false);
                mScroll.RemoveEventListener(BDPlayerLvCell.OnBeginDragEventID, OnBeginDragEvent);
                mScroll.RemoveEventListener(BDPlayerLvCell.OnEndDragEventID, OnEndDragEvent);
                mScroll.RemoveEventListener(BDPlayerLvCell.OnDragEventID, OnDragEvent);
                mScroll.RemoveEventListener(BDPlayerLvCell.OnScrollEventID, OnScrollEvent);
                mScroll.RemoveEventListener(BDPlayerLvCell.OnDragEventID, DispaScrollEvent);
                mScroll = null;
            }

            if (mUnlockDiamondBtn != null)
            {
                mUnlockDiamondBtn.onClick.RemoveListener(OnClickUnlockDiamond);
            }
            if (mUnlockAnnualDiamondBtn != null)
            {
                mUnlockAnnualDiamondBtn.onClick.RemoveListener(OnClickUnlockAnnualDiamond);
            }
            if (mOpenBJWebBtn != null)
            {
                mOpenBJWebBtn.onClick.RemoveListener(OnOpenBlueDiamondWeb);
            }

            API.Role.UnBindProp("BJ_IsDrawNewGift", UpdateUI);
            API.Role.UnBindProp("BJ_Type", UpdateUI);
            API.Role.UnBindProp("BJ_Level", UpdateUI);
            API.Role.UnBindProp("BJ_IsYear", UpdateUI);
            API.Role.UnBindProp("BJ_CurDrawTime", UpdateUI);
            API.Role.UnBindProp("BJ_CurDrawTime1", UpdateUI);
            API.Role.UnBindProp("BJ_CurDrawTime2", UpdateUI);

            NWelfareDataService wdService = API.DataService.Get<NWelfareDataService>();
            if (wdService != null && wdService.mBJNoteLvRecord != null)
            {
                wdService.mBJNoteLvRecord.UnRegistCallback(OnBJNoteLVDataRecordChange);
            }
            base.OnDestroy();
        }
        private void OnOpenBlueDiamondWeb()
        {
            DispatchEvent(new Launch.Event.BubbleEvent(BDWelfarePanel.OpenBlueDiamondWeb, null));
        }

        /// <summary>
        /// Checks every row's data and refreshes only rows whose playerLv equals the changed item's
        /// ObtainedLv. Example: a record change for level 20 redraws just the level 20 row through
        /// FreshSingleItem.
        /// </summary>
        private void OnBJNoteLVDataRecordChange(RecordMode mode, Record<BJNoteLVData> record, BJNoteLVData item, int row)
        {
            if (mScroll != null && mScroll.ObjectData != null && item != null)
            {
                for (int i = 0; i < mScroll.ObjectData.Count; i++)
                {
                    var rowData = mScroll.ObjectData[i] as BDPlayerLvCellData;
                    if (rowData != null && rowData.playerLv == item.ObtainedLv)
                    {
                        mScroll.FreshSingleItem(rowData, i);
                    }
                }
            }
        }

        /// <summary>
        /// Takes the pointer data that the cell stored as the first object of the event's data and
        /// passes it to the vertical list's begin-drag handler. Events without data are ignored,
        /// and the next three handlers do the same for end drag, drag and scroll.
        /// </summary>
        public void OnBeginDragEvent(Launch.Event.BubbleEventBase bEvent)
        {
            Launch.Event.BubbleEvent bubbleEvent = bEvent as Launch.Event.BubbleEvent;
            if (bubbleEvent != null && bubbleEvent.data != null)
            {
                // The as cast gives null for anything at index 0 that is not PointerEventData, and
                // the handler then does nothing.
                PointerEventData eventData = bubbleEvent.data.GetObject(0) as PointerEventData;
                if (eventData != null && mScroll != null)
                {
                    mScroll.OnBeginDrag(eventData);
                }
            }
        }

        public void OnEndDragEvent(Launch.Event.BubbleEventBase bEvent)
        {
            Launch.Event.BubbleEvent bubbleEvent = bEvent as Launch.Event.BubbleEvent;
            if (bubbleEvent != null && bubbleEvent.data != null)
            {
                PointerEventData eventData = bubbleEvent.data.GetObject(0) as PointerEventData;
                if (eventData != null && mScroll != null)
                {
                    // End drag goes to the same list as begin drag and drag, so all three phases
                    // of one gesture reach mScroll.
                    mScroll.OnEndDrag(eventData);
                }
            }
        }
        public void OnDragEvent(Launch.Event.BubbleEventBase bEvent)
        {
            Launch.Event.BubbleEvent bubbleEvent = bEvent as Launch.Event.BubbleEvent;
            if (bubbleEvent != null && bubbleEvent.data != null)
            {
                PointerEventData eventData = bubbleEvent.data.GetObject(0) as PointerEventData;
                if (eventData != null && mScroll != null)
                {
                    mScroll.OnDrag(eventData);
                }
            }
        }

        public void OnScrollEvent(Launch.Event.BubbleEventBase bEvent)
        {
            Launch.Event.BubbleEvent bubbleEvent = bEvent as Launch.Event.BubbleEvent;
            if (bubbleEvent != null && bubbleEvent.data != null)
            {
                PointerEventData eventData = bubbleEvent.data.GetObject(0) as PointerEventData;
                if (eventData != null && mScroll != null)
                {
                    // Scroll-wheel input over a row's strip is handed to the vertical list in the
                    // same way.
                    mScroll.OnScroll(eventData);
                }
            }

        }
    }

    //单元格数据
    public class BDPlayerLvCellData
    {
        /// <summary>
        /// Level at which the row becomes claimable. SetData compares it with the role level and
        /// the obtained record, and OnBJNoteLVDataRecordChange matches it against ObtainedLv.
        /// </summary>
        public int playerLv = 0;
        /// <summary>
        /// Key passed to DSerMgr.Ins.GetRewardItemInfoList to get the items shown in the row's
        /// strip.
        /// </summary>
        public string rewardID;
        public BDPlayerLvCellData(int lv, string r)
        {
            playerLv = lv;
            rewardID = r;

        }
    }

    //单个单元格
    public class BDPlayerLvCell : ScrollCellBase
    {
        /// <summary>
        /// Event IDs this cell dispatches; the sub panel registers listeners on its list under the
        /// four drag and scroll IDs.
        /// </summary>
        public const int GetRewardBtnClickEvent = 20001;
        public const int OnBeginDragEventID = 20003;
        public const int OnEndDragEventID = 20004;
        public const int OnDragEventID = 20005;
        public const int OnScrollEventID = 20006;

        private BDPlayerLvCellData mData;
        private CText mGetTxt;
        private CButton mGetBtn;

        //奖励
        private LoopHorizontalScrollRect mScrollRect;
        private CImage lvImg;

        /// <summary>
        /// The children are used straight after lookup, so the cell prefab is expected to contain
        /// BtnGet, BtnGet/Text and ItemScroll. The strip's four LoopScrollRect drag and scroll
        /// events are subscribed here so they can be re-bubbled under this cell's IDs.
        /// </summary>
        public override void Init()
        {
            mGetTxt = GetChild<CText>("BtnGet/Text");
            mGetBtn = GetChild<CButton>("BtnGet");
            mGetBtn.onClick.AddListener(OnClickGet);

            mScrollRect = GetChild<LoopHorizontalScrollRect>("ItemScroll");
            mScrollRect.SetCellClass<PropItemCellClass>();

            mScrollRect.AddEventListener(LoopScrollRect.BEGIN_DRAG_EVENT, OnBeginDragEvent);
            mScrollRect.AddEventListener(LoopScrollRect.END_DRAG_EVENT, OnEndDragEvent);
            mScrollRect.AddEventListener(LoopScrollRect.DRAG_EVENT, OnDragEvent);
            mScrollRect.AddEventListener(LoopScrollRect.SCROLL_EVENT, OnScrollEvent);

            //等级
            lvImg = GetChild<CImage>("txt/imgLvl");
        }

        public override void SetData(object value)
        {
            base.SetData(value);
            NWelfareDataService wdService = API.DataService.Get<NWelfareDataService>();

            mData = value as BDPlayerLvCellData;

            // If the data is not a BDPlayerLvCellData, or the strip or welfare record is missing,
            // the method returns before touching any widget, so the cell keeps what it last
            // showed.
            if (mData == null || mScrollRect == null || wdService == null || wdService.mBJNoteLvRecord == null)
                return;


            // The strip is cleared before the lookup, so a reward ID with no item list leaves the
            // strip empty instead of showing the previous row's items.
            mScrollRect.ClearCells(false);
            List<ItemInfo> itemInfoList = DSerMgr.Ins.GetRewardItemInfoList(mData.rewardID);
            if (itemInfoList != null)
            {
                mScrollRect.SetObjectsToFill(new ArrayList(itemInfoList));
                mScrollRect.RefreshCells();
            }

            if (lvImg != null)
            {
                // The sprite name is built from the level; for example, level 30 gives
                // UI_Welfare_Num_30.
                lvImg.ChangeSprite("UI_Welfare_Num_" + mData.playerLv.ToString());
            }

            if (API.Role.BJLevel > 0 && API.Role.BjType > 0)
            {
                // Claiming needs a role level at least the row level and no obtained entry for
                // that level. Example: at role level 35, an unclaimed row for level 30 is enabled
                // and a row for level 40 is disabled. The label depends only on the obtained flag,
                // so an unreached level still shows UI_BattleArena_12.
                bool isObtained = wdService.mBJNoteLvRecord.Obtained(mData.playerLv);
                bool isBtnActive = API.Role.Level >= mData.playerLv && API.Role.BJLevel > 0 && !isObtained ? true : false;
                mGetBtn.interactable = isBtnActive;
                mGetTxt.text = API.Text.GetUIString(isObtained ? "UI_Activity_03" : "UI_BattleArena_12");
            }
            else
            {
                // Unless both values are above zero, no row can be claimed and the obtained record
                // is not consulted.
                mGetBtn.interactable = false;
                mGetTxt.text = API.Text.GetUIString("UI_BattleArena_12");
            }
        }


        /// <summary>
        /// Re-wraps the strip's event data in a new BubbleEvent under OnBeginDragEventID. The other
        /// three handlers do the same with their own IDs, and events with no data are dropped.
        /// </summary>
        public void OnBeginDragEvent(Launch.Event.BubbleEventBase bEvent)
        {
            Launch.Event.BubbleEvent bubbleEvent = bEvent as Launch.Event.BubbleEvent;
            if (bubbleEvent != null && bubbleEvent.data != null)
            {
                Launch.Event.BubbleEvent evt = new Launch.Event.BubbleEvent(OnBeginDragEventID, bubbleEvent.data);
                DispatchEvent(evt);
            }
        }

        public void OnEndDragEvent(Launch.Event.BubbleEventBase bEvent)
        {
            Launch.Event.BubbleEvent bubbleEvent = bEvent as Launch.Event.BubbleEvent;
            if (bubbleEvent != null && bubbleEvent.data != null)
            {
                Launch.Event.BubbleEvent evt = new Launch.Event.BubbleEvent(OnEndDragEventID, bubbleEvent.data);
                DispatchEvent(evt);
            }
        }
        public void OnDragEvent(Launch.Event.BubbleEventBase bEvent)
        {
            Launch.Event.BubbleEvent bubbleEvent = bEvent as Launch.Event.BubbleEvent;
            if (bubbleEvent != null && bubbleEvent.data != null)
            {
                Launch.Event.BubbleEvent evt = new Launch.Event.BubbleEvent(OnDragEventID, bubbleEvent.data);
                DispatchEvent(evt);
            }
        }

        public void OnScrollEvent(Launch.Event.BubbleEventBase bEvent)
        {
            Launch.Event.BubbleEvent bubbleEvent = bEvent as Launch.Event.BubbleEvent;
            if (bubbleEvent != null && bubbleEvent.data != null)
            {
                Launch.Event.BubbleEvent evt = new Launch.Event.BubbleEvent(OnScrollEventID, bubbleEvent.data);
                DispatchEvent(evt);
            }
        }

        public override void Destroy()
        {
            // Detaches the button and strip listeners added in Init before clearing the references
            // and calling the base Destroy.
            if (mGetBtn != null)
            {
                mGetBtn.onClick.RemoveListener(OnClickGet);
                mGetBtn = null;
            }

            if (mScrollRect != null)
            {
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
        /// Packs the row level as the first int of a new VarStore and bubbles it under
        /// OnDragEventID. At the sub panel that ID is handled by OnDragEvent and by
        /// DispaScrollEvent, which passes the event further up.
        /// </summary>
        private void OnClickGet()
        {
            VarStore store = VarStore.CreateVarStore();
            store.AddInt(mData.playerLv);
            Launch.Event.BubbleEvent evt = new Launch.Event.BubbleEvent(OnDragEventID, store);
            DispatchEvent(evt);
        }
    }
}
