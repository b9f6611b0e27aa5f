/*
 * Drives an eight-slot lottery for a trade house's task, keyed by the source trade ID passed on
 * show. Each slot's cell data is built from the task record: its reward key and value, and whether
 * its index is in TaskIndexList. The cells are pushed into a looping horizontal scroll. Clicking a
 * cell sends an obtain-reward request unless the used count has hit the cap of paid plus free
 * draws. Record changes re-render through a short debounce timer, and the tip text shows free
 * draws left or the silver cost of the next paid draw. On destroy, the panel unregisters and may
 * send a delete-task request before asking the server for fresh trade info.
 */
using System;
using System.Collections.Generic;
using Civilization.Core.Helpers;
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Define;
using Civilization.Lanuch.SystemText;
using UnityEngine;
using UnityEngine.UI.Extends;
using UnityEngine.UI;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.Launch.Event;

/// <summary>
/// 装备点亮
/// </summary>
namespace Civilization.GameLogic.UI
{
    public class EquipLotteryPanel : IPanel
    {
        CButton mBtnClose;                              //关闭按钮
        CButton mBtnTip;                                //打开提示
        LoopHorizontalScrollRect mScrollRect;           //横向滚动
        CText mTipTxt; //提示
        CText mProfitTxt; //利润
        CText mHasSilverTxt; //银币
        CText mCostSilverTxt; //银币消耗
        RectTransform mCostSilverTrans;
        Button mOnClickAdd;                             //添加按钮，前往商店
        /// <summary>
        /// Source trade-house ID; all task lookups in this panel use GetDataBySourceTradeUID with
        /// it.
        /// </summary>
        int mTradeID;
        /// <summary>
        /// Slot states captured at OnShow. ShowEquip compares against this snapshot, so slots
        /// already obtained when the panel opened stay hidden after later refreshes.
        /// </summary>
        List<EquipLotteryCellData> mInitLotteryDataList;        //初始化抽奖数据

        CRawImage mBgCimage; //任务背景2
        CRawImage mBgCimage2; //任务背景3
        CRawImage mBgCimage3; //任务背景3




        public EquipLotteryPanel() : base("EquipLotteryPanel", true) { }

        public override void OnStart()
        {
            mBtnClose = GetChild<CButton>("Area/Close");
            mBtnClose.onClick.AddListener(OnClickCloseHandler);

            mBtnTip = GetChild<CButton>("btnTip");
            mBtnTip.onClick.AddListener(OnClickPreview);

            mScrollRect = GetChild<LoopHorizontalScrollRect>("ItemScroll");
            // Each cell is an EquipLotteryCell, and cell clicks bubble up as ON_CLICK_ITEM to
            // OnObtainRewardHandler.
            mScrollRect.SetCellClass<EquipLotteryCell>();
            mScrollRect.AddEventListener(EquipLotteryCell.ON_CLICK_ITEM, OnObtainRewardHandler);

            mTipTxt = GetChild<CText>("Tip");
            mHasSilverTxt = GetChild<CText>("Area/Silver/Text");
            mCostSilverTxt = GetChild<CText>("Tip/CostSilver/Text");
            mCostSilverTrans = GetChild<RectTransform>("Tip/CostSilver");
            mProfitTxt = GetChild<CText>("Benefit");

            // The record callback is registered once here and removed in OnDestroy. Every
            // task-record change while the panel lives schedules a refresh.
            SearborneTradeDataService service = API.DataService.Get<SearborneTradeDataService>();
            if (service != null && service.tradeHouseTaskRecord != null)
            {
                service.tradeHouseTaskRecord.RegistCallback(OnTradeRecordChange);
            }

            mOnClickAdd = GetChild<Button>("Area/Silver/Add");
            if (mOnClickAdd != null)
            {
                mOnClickAdd.onClick.AddListener(OnClickShop);
            }

            // All three background images load the same "SevenBg" texture.
            mBgCimage = GetChild<CRawImage>("CBgRawImage");
            if (mBgCimage != null)
            {
                API.UITools.SetRawImage(mBgCimage, ResourceDefine.BackgroundPath, "SevenBg");
            }

            mBgCimage2 = GetChild<CRawImage>("CBgRawImage2");
            if (mBgCimage2 != null)
            {
                API.UITools.SetRawImage(mBgCimage2, ResourceDefine.BackgroundPath, "SevenBg");
            }

            mBgCimage3 = GetChild<CRawImage>("CBgRawImage3");
            if (mBgCimage3 != null)
            {
                API.UITools.SetRawImage(mBgCimage3, ResourceDefine.BackgroundPath, "SevenBg");
            }
        }

        //奖品获得者：选择一个抽奖
        private void OnObtainRewardHandler(BubbleEventBase bEvent)
        {
            UIEvent @event = bEvent as UIEvent;
            // A click with no payload is ignored; otherwise the payload is expected to be the
            // clicked cell's EquipLotteryCellData.
            if (@event.data == null || @event.data.GetCount() == 0)
                return;

            DTradeHouseDiamondSer tDaimondSer = API.Serial.GetXmlSerializer<DTradeHouseDiamondSer>();
            EquipLotteryCellData cellData = @event.data.GetObject() as EquipLotteryCellData;
            SearborneTradeDataService service = API.DataService.Get<SearborneTradeDataService>();
            if (service != null && tDaimondSer != null)
            {
                TradeHouseTaskData taskData = service.tradeHouseTaskRecord.GetDataBySourceTradeUID(mTradeID);
                if (taskData != null)
                {
                    // The cap is paid draws (MaxTradeCount) plus this task's free draws. For
                    // example, 5 + 2 = 7, so a used count of 7 shows the no-task message and sends
                    // nothing.
                    if (taskData.TaskUsedCount >= tDaimondSer.MaxTradeCount + taskData.MaxTaskFreeCount)
                    {
                        //当前商会已经没有任何任务可做了。"UI_Trade24":"暂时没有任何任务可做了。"
                        API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_Trade24"), SystemType.Text);
                        return;
                    }
                    // Only the slot index goes to the server; the panel redraws when the resulting
                    // record change arrives.
                    service.SendObtainReward(mTradeID, taskData.TaskUID, taskData.ArmyUID, cellData.slot);
                }
            }
        }
        /// <summary>
        /// Debounce: each change destroys any pending "DelayUpdateUI" timer and starts a new 0.15 s
        /// one. A burst of record updates therefore causes one UpdateUI, 0.15 s after the last
        /// update.
        /// </summary>
        private void OnTradeRecordChange(RecordMode mode, Record<TradeHouseTaskData> record, TradeHouseTaskData item, int row)
        {
            //加延时刷新UI（防止服务器下发后序数据造成客户端界面刷新闪烁）
            if (Helper.Timer.IsHaveTimer("DelayUpdateUI"))
            {
                Helper.Timer.DestroyTimer("DelayUpdateUI");
            }
            Helper.Timer.CreateNormalTimer("DelayUpdateUI", 0.15f, DelayUpdateUI);
        }

        private void DelayUpdateUI(VarStore var)
        {
            UpdateUI();
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();
            if (varStore != null)
            {
                // Without a VarStore, the previous trade ID is reused. The snapshot and UI below
                // are still rebuilt.
                mTradeID = varStore.GetInt();
            }
            // The snapshot is taken before the first UpdateUI, so on this first render ShowEquip
            // is already based on the current state.
            mInitLotteryDataList = GetEquipLotteryDataList();
            UpdateUI();
        }

        //初始化抽奖数据
        List<EquipLotteryCellData> GetEquipLotteryDataList()
        {
            // Returns an empty list when the service, table or task is missing; ShowEquip then
            // treats every slot as showable.
            List<EquipLotteryCellData> cellDataList = new List<EquipLotteryCellData>();
            DTradeHouseDiamondSer tDaimondSer = API.Serial.GetXmlSerializer<DTradeHouseDiamondSer>();
            SearborneTradeDataService service = API.DataService.Get<SearborneTradeDataService>();
            if (service != null && tDaimondSer != null && tDaimondSer.Arrays != null)
            {
                TradeHouseTaskData taskData = service.tradeHouseTaskRecord.GetDataBySourceTradeUID(mTradeID);
                if (taskData != null && taskData.TaskIndexList != null)
                {
                    int maxCount = tDaimondSer.MaxTradeCount + taskData.MaxTaskFreeCount;
                    // Always eight slots. A slot missing from ItemGroupDic gets an empty key and
                    // value 0, and it is marked obtained when its index is in TaskIndexList.
                    for (int i = 0; i < 8; i++)
                    {
                        string key = string.Empty;
                        int value = 0;
                        if (taskData.ItemGroupDic.ContainsKey(i))
                        {
                            key = taskData.ItemGroupDic[i].Key;
                            value = taskData.ItemGroupDic[i].Value;
                        }
                        EquipLotteryCellData cellData = new EquipLotteryCellData(mTradeID, i, taskData.TaskIndexList.Contains(i), key, value);
                        cellDataList.Add(cellData);
                    }
                }
            }
            return cellDataList;
        }

        /// <summary>
        /// Returns false only for a slot that was marked obtained in the OnShow snapshot. Indexes
        /// beyond the snapshot and a null snapshot both yield true.
        /// </summary>
        bool ShowEquip(int slot)
        {
            if (mInitLotteryDataList != null && slot < mInitLotteryDataList.Count)
            {
                if (mInitLotteryDataList[slot].obtained)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Rebuilds all eight cells the same way as GetEquipLotteryDataList, then adds each cell's
        /// bShowEquip flag from the snapshot.
        /// </summary>
        public void UpdateUI()
        {
            DTradeHouseDiamondSer tDaimondSer = API.Serial.GetXmlSerializer<DTradeHouseDiamondSer>();
            SearborneTradeDataService service = API.DataService.Get<SearborneTradeDataService>();
            if (service != null && tDaimondSer != null && tDaimondSer.Arrays != null)
            {
                TradeHouseTaskData taskData = service.tradeHouseTaskRecord.GetDataBySourceTradeUID(mTradeID);
                if (taskData != null && taskData.TaskIndexList != null)
                {
                    int maxCount = tDaimondSer.MaxTradeCount + taskData.MaxTaskFreeCount;
                    List<EquipLotteryCellData> cellDataList = new List<EquipLotteryCellData>();
                    for (int i = 0; i < 8; i++)
                    {
                        string key = string.Empty;
                        int value = 0;
                        if (taskData.ItemGroupDic.ContainsKey(i))
                        {
                            key = taskData.ItemGroupDic[i].Key;
                            value = taskData.ItemGroupDic[i].Value;
                        }
                        EquipLotteryCellData cellData = new EquipLotteryCellData(mTradeID, i, taskData.TaskIndexList.Contains(i), key, value);
                        cellData.bShowEquip = ShowEquip(i);
                        cellDataList.Add(cellData);
                    }

                    // Clears and refills the scroll with fresh data on every refresh, rather than
                    // updating cells in place.
                    mScrollRect.ClearCells();
                    mScrollRect.SetObjectsToFill(new System.Collections.ArrayList(cellDataList));
                    mScrollRect.RefreshCells();

                    if (mTipTxt != null)
                    {
                        // Same cap as the click handler. At or past the cap, the tip shows the
                        // no-task text and the profit line is hidden.
                        if (taskData.TaskUsedCount >= maxCount)
                        {
                            mTipTxt.text = API.Text.GetUIString("UI_Trade24");//"暂时没有任何任务可做了。"
                            mProfitTxt.gameObject.SetActive(false);
                        }
                        else
                        {
                            // While free draws remain, the tip shows how many remain. For example,
                            // MaxTaskFreeCount 3 with 1 used shows 2.
                            if (taskData.TaskUsedCount < taskData.MaxTaskFreeCount)
                            {
                                string freeNumber = API.Text.GetUIString("UI_Trade22", (taskData.MaxTaskFreeCount - taskData.TaskUsedCount).ToString(), 1);
                                // The colour wrapper depends on the total free count, not on how
                                // many are left: 2 is green, 3 is blue, 4 is purple, and any other
                                // count stays uncoloured.
                                switch (taskData.MaxTaskFreeCount)
                                {
                                    case 2:
                                        freeNumber = API.Text.GetUIString("StaticsFontColorGreen", freeNumber);
                                        break;
                                    case 3:
                                        freeNumber = API.Text.GetUIString("StaticsFontColorBlue", freeNumber);
                                        break;
                                    case 4:
                                        freeNumber = API.Text.GetUIString("StaticsFontColorPurple", freeNumber);
                                        break;
                                }
                                mTipTxt.text = freeNumber; //剩余免费机会X次（每天1次）
                                mProfitTxt.gameObject.SetActive(true);
                                //当前利润：+XXX定价
                                mProfitTxt.text = API.Text.GetUIString("UI_Trade29", taskData.ActualProfit.ToString());
                            }
                            else
                            {
                                //当前免费机会已使用，选择一单进行抽奖。
                                mTipTxt.text = API.Text.GetUIString("UI_Trade23");
                                if (mCostSilverTrans != null)
                                {
                                    // Places the cost badge just right of the centred tip text.
                                    // For example, a preferred width of 300 puts it at x = 260,
                                    // with y unchanged.
                                    mCostSilverTrans.anchoredPosition = new Vector2(mTipTxt.preferredWidth / 2 + 110, mCostSilverTrans.anchoredPosition.y);
                                }
                                mProfitTxt.gameObject.SetActive(false);
                            }
                        }
                    }

                    CapitalService capitalService = API.DataService.Get<CapitalService>();
                    if (capitalService != null && mHasSilverTxt != null)
                    {
                        mHasSilverTxt.text = capitalService.Silver.ToString();
                        // Maps the next paid draw to a diamond-table row. For example, 3 rewards
                        // obtained with 2 free gives row 3 − 2 + 1 = 2.
                        int index = taskData.ObtainRewardCount - taskData.MaxTaskFreeCount + 1;
                        DTradeHouseDiamondInfo dTraderInfo = tDaimondSer.GetByuid(index);
                        // A missing row or a cost of 0 or less hides the whole cost badge,
                        // including while free draws remain.
                        if (dTraderInfo != null && dTraderInfo.cost > 0)
                        {
                            mCostSilverTxt.transform.parent.gameObject.SetActive(true);
                            string currentSilver = dTraderInfo.cost.ToString();
                            // Green when the current silver covers the cost, red otherwise; this
                            // only colours the text and blocks nothing.
                            if (dTraderInfo.cost <= capitalService.Silver)
                            {
                                currentSilver = API.Text.GetUIString("StaticsFontColorGreen", currentSilver);
                            }
                            else
                            {
                                currentSilver = API.Text.GetUIString("StaticsFontColorRed2", currentSilver);
                            }
                            mCostSilverTxt.text = currentSilver;
                        }
                        else
                        {
                            mCostSilverTxt.transform.parent.gameObject.SetActive(false);
                        }
                    }
                }
            }
        }
        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Teardown order matters: listeners and the record callback go first, then GiveupTask runs
        /// while the service is still reachable.
        /// </summary>
        public override void OnDestroy()
        {
            if (mInitLotteryDataList != null)
            {
                mInitLotteryDataList.Clear();
                mInitLotteryDataList = null;
            }
            if (null != mBtnClose)
            {
                mBtnClose.onClick.RemoveListener(OnClickCloseHandler);
                mBtnClose = null;
            }
            if (null != mBtnTip)
            {
                mBtnTip.onClick.RemoveListener(OnClickPreview);
                mBtnTip = null;
            }
            if (null != mScrollRect)
            {
                mScrollRect.RemoveEventListener(EquipLotteryCell.ON_CLICK_ITEM, OnObtainRewardHandler);
                mScrollRect.ClearCells();
            }
            if (null != mOnClickAdd)
            {
                mOnClickAdd.onClick.RemoveListener(OnClickShop);
                mOnClickAdd = null;
            }

            SearborneTradeDataService service = API.DataService.Get<SearborneTradeDataService>();
            if (service != null && service.tradeHouseTaskRecord != null)
            {
                service.tradeHouseTaskRecord.UnRegistCallback(OnTradeRecordChange);
            }

            GiveupTask();
            base.OnDestroy();
        }

        /// <summary>
        /// The task is deleted only once every free draw is used. The trade info is re-queried in
        /// either case, so other views get fresh server data after the panel closes.
        /// </summary>
        void GiveupTask()
        {
            SearborneTradeDataService service = API.DataService.Get<SearborneTradeDataService>();
            if (service != null)
            {
                TradeHouseTaskData taskData = service.tradeHouseTaskRecord.GetDataBySourceTradeUID(mTradeID);
                if (taskData != null && taskData.TaskUsedCount >= taskData.MaxTaskFreeCount)
                {
                    service.SendDelTask(mTradeID, taskData.TaskUID);
                }
                service.QueryTradeInfo(mTradeID);
            }
        }

        #region 事件处理
        //关闭事件
        private void OnClickCloseHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE));
        }

        //商店
        void OnClickShop()
        {
            //打开购买面板
            if (API.Text.GetGameConfigString("OpenPayPanel") == "1")
            {
                API.UIService.Open<ShopPanelService>();
            }
        }

        void OnClickPreview()
        {
            DTradeHouseBaseDataSer tBaseDataSer = API.Serial.GetXmlSerializer<DTradeHouseBaseDataSer>();
            if (tBaseDataSer == null) { return; }
            DTradeHouseBaseDataInfo dTradeData = tBaseDataSer.GetByTradeID(mTradeID);
            if (dTradeData == null) { return; }
            // Builds a drop preview from the trade house's DropID. A missing table, row or drop
            // list ends it silently.
            List<MaterialCard> list = HeroManager.Instance.GetDropPercentData(dTradeData.DropID);
            if (list == null) { return; }
            // Packs two fixed ints, then the card count, then each card, for
            // HeroDropCardsPanelService.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(1);
            varStore.AddInt(6);
            varStore.AddInt(list.Count);    //产出的数量
            // The list is sorted in place with SortHeroColor3 before packing, so the cards are
            // passed in that order.
            list.Sort(HeroManager.Instance.SortHeroColor3);
            for (int i = 0; i < list.Count; i++)
            {
                varStore.AddObject(list[i]);    //所有产出卡片
            }
            API.UIService.Open<HeroDropCardsPanelService>(varStore);
            return;
        }
        #endregion
    }
}
