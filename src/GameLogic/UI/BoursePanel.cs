/*
 * Shows the trade-house task list for one source trade house and routes a click on each row to a
 * reward, submit or ship-dispatch flow. OnShow stores the source ID, UpdateUI looks up its
 * TradeInfoArrData in SearborneTradeDataService.tradeInfoDic, and UpdateTradeInfo fills the
 * header, sets othersCantReceive on every row and hands the list to a looping scroll whose
 * BourseTaskCell rows render each TradeInfo. A row's take button dispatches event 1100 carrying
 * its TradeInfo, which the panel hears on the scroll in OnClickTaskHandler; that handler needs
 * mTaskArrData, so UpdateTradeInfo must have finished first. Role property bindings refresh the
 * daily trade count, and a screen event reruns the aspect-ratio layout of background, side masks
 * and the FFRectTrans frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI.Extends;

using Civilization.Core.Var;
using Civilization.Core.Event;

using Civilization.Launch;

using Civilization.Launch.Event;


using Civilization.GameLogic;
using Civilization.GameLogic.Event;

using Civilization.GameLogic.Scene;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Xml;
using Civilization.GameLogic.Manager;

using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.UI
{
    //贸易行会任务列表
    public class BoursePanel : FFBasePanel
    {

        /// <summary>
        /// One row of the task scroll. Init must run before SetData, because SetData writes
        /// straight into the CText fields and the take button that Init looks up.
        /// </summary>
        public class BourseTaskCell : ScrollCellBase
        {
            private CText nameTxt, posTxt, buyPriceTxt, purchasePriceTxt, capacityTxt, remainCountTxt, gotoTxt;
            private Button gotoBtn;
            private CButton receiveBtn;

            /// <summary>
            /// The row's current data, replaced on each SetData. If the value passed in is not a
            /// TradeInfo this becomes null and every text keeps what it showed before.
            /// </summary>
            private SearborneTradeDataService.TradeInfoArrData.TradeInfo mTradeInfo;

            /// <summary>
            /// Static data for the row's target trade house. OnClickGoTo reads its PosX and PosZ.
            /// It is only assigned when the serializer is found, and is not cleared between rows.
            /// </summary>
            private DTradeHouseBaseDataInfo mBaseData;

            public BourseTaskCell() : base() { }

            public override void Init()
            {
                // Paths are relative to the row prefab; the position label doubles as a button
                // under "Pos".
                nameTxt = GetChild<CText>("Name/Text");
                posTxt = GetChild<CText>("Pos/Text");
                buyPriceTxt = GetChild<CText>("BuyPrice/Text");
                purchasePriceTxt = GetChild<CText>("PurchasePrice/Text");
                capacityTxt = GetChild<CText>("Capacity/Text");
                remainCountTxt = GetChild<CText>("RemainCount/Text");
                receiveBtn = GetChild<CButton>("TakeBtn");
                // The take button only raises an event. The panel decides what a click does, since
                // that depends on the task state and the panel's source ID.
                receiveBtn.onClick.AddListener(OnClickReceiveTask);
                gotoTxt = GetChild<CText>("TakeBtn/Text");
                gotoBtn = GetChild<Button>("Pos");
                // Clicking the coordinates jumps the map to the target trade house instead of
                // taking the task.
                gotoBtn.onClick.AddListener(OnClickGoTo);
            }

            public override void Destroy()
            {
                // Listeners are removed so the button delegates no longer reference this cell once
                // it is destroyed.
                base.Destroy();
                if (receiveBtn != null)
                {
                    receiveBtn.onClick.RemoveListener(OnClickReceiveTask);
                    receiveBtn = null;
                }
                if (gotoBtn != null)
                {
                    gotoBtn.onClick.RemoveListener(OnClickGoTo);
                    gotoBtn = null;
                }
            }

            /// <summary>
            /// Chooses the take button label and whether it is clickable from the task record for
            /// this route, then fills prices, capacity and counts, and tints the row by its colour
            /// type.
            /// </summary>
            public override void SetData(object value)
            {
                base.SetData(value);
                mTradeInfo = value as SearborneTradeDataService.TradeInfoArrData.TradeInfo;
                if (mTradeInfo != null)
                {
                    // Without the service or its task record the button state is left untouched,
                    // but the texts below are still filled.
                    SearborneTradeDataService sService = API.DataService.Get<SearborneTradeDataService>();
                    if (sService != null && sService.tradeHouseTaskRecord != null)
                    {
                        // The lookup key is (target ID, source ID), in that order, matching the
                        // panel's own lookups.
                        TradeHouseTaskData taskData = sService.tradeHouseTaskRecord.GetDataBySTTradeUID(mTradeInfo.targetTradeID, mTradeInfo.srcTradeID);
                        if (taskData != null)
                        {
                            // Running or unfunded states disable the button with a status label.
                            // Any state not listed here leaves the label and button as they were
                            // for this row's previous data.
                            switch(taskData.TaskState)
                            {
                                case SearborneTradeDataService.TaskState.TH_TASK_STATE_SRC_TO_DST:
                                case SearborneTradeDataService.TaskState.TH_TASK_STATE_BUY_DONE:
                                    gotoTxt.text = API.Text.GetUIString("UI_Trade16");
                                    receiveBtn.interactable = false;
                                    break;
                                case SearborneTradeDataService.TaskState.TH_TASK_STATE_DST_TO_SRC:
                                    gotoTxt.text = API.Text.GetUIString("UI_Trade17");
                                    receiveBtn.interactable = false;
                                    break;
                                case SearborneTradeDataService.TaskState.TH_TASK_STATE_NO_MONEY:
                                    gotoTxt.text = API.Text.GetUIString("UI_Trade15");
                                    receiveBtn.interactable = false;
                                    break;
                                case SearborneTradeDataService.TaskState.TH_TASK_STATE_CAN_SUBMIT:
                                case SearborneTradeDataService.TaskState.TH_TASK_STATE_CAN_GET_REWARD:
                                case SearborneTradeDataService.TaskState.TH_TASK_STATE_GETTED_REWARD:
                                    gotoTxt.text = API.Text.GetUIString("UI_Trade19");
                                    // Only submit-group states ordered below
                                    // TH_TASK_STATE_CAN_GET_REWARD are blocked by
                                    // othersCantReceive. The reward states stay clickable, so the
                                    // panel can open the reward screen for them.
                                    if (taskData.TaskState < SearborneTradeDataService.TaskState.TH_TASK_STATE_CAN_GET_REWARD && mTradeInfo.othersCantReceive)
                                    {
                                        receiveBtn.interactable = false;
                                    }
                                    else {
                                        receiveBtn.interactable = true;
                                    }
                                     break;
                            }
                        }
                        else
                        {
                            // No record means the task has not been taken, so the label offers to
                            // take it.
                            gotoTxt.text = API.Text.GetUIString("UI_Trade10");
                            // The task is blocked when its cargo exceeds the role's trade capacity
                            // or another task from this house is active. For example, capacity 500
                            // with TradeCap 400 disables the button, and the same check turns the
                            // capacity text red below.
                            if (mTradeInfo.capacity > API.Role.TradeCap || mTradeInfo.othersCantReceive)
                            {
                                receiveBtn.interactable = false;
                            }
                            else {
                                receiveBtn.interactable = true;
                            }
                        }
                    }
                    // Static trade-house data is fetched with an empty key. If it is missing, the
                    // name and position texts keep their previous values.
                    DTradeHouseBaseDataSer baseData = API.Serial.GetXmlSerializer<DTradeHouseBaseDataSer>(string.Empty);
                    if (baseData != null)
                    {
                        mBaseData = baseData.GetByTradeID(mTradeInfo.targetTradeID);
                        if (mBaseData != null)
                        {
                            // The row name is the region name at the target's coordinates followed
                            // by the specialty suffix, giving the target house's specialty.
                            string regionName = API.Text.GetRegionString(WorldMapManager.Instance.GetRegionCityName2(mBaseData.PosX, mBaseData.PosZ));
                            nameTxt.text = API.StringHelper.StringBuilder(regionName, API.Text.GetUIString("UI_Specialty"));
                            // Shows the target coordinates as "(x,z)", which is also what
                            // OnClickGoTo jumps to.
                            posTxt.text = API.StringHelper.StringBuilder("(", mBaseData.PosX, ",", mBaseData.PosZ, ")");
                        }
                    }
                    buyPriceTxt.text = mTradeInfo.buyPrice.ToString();
                    purchasePriceTxt.text = mTradeInfo.purchasePrice.ToString();
                    string CapacityString = mTradeInfo.capacity.ToString();
                    // A load larger than the role's TradeCap is wrapped in the red font format, so
                    // the player sees why the row cannot be taken.
                    if(mTradeInfo.capacity > API.Role.TradeCap) {
                        CapacityString = API.Text.GetUIString("StaticsFontColorRed2", CapacityString);
                    }
                    capacityTxt.text = CapacityString;
                    // UIFacility3 is filled with the remaining count first and the completed count
                    // second.
                    remainCountTxt.text = API.Text.GetUIString("UIFacility3", mTradeInfo.remainCount, mTradeInfo.completedCount);
                    // White is the default, so any colour type not listed below shows white.
                    Color _color = Color.white;
                    switch (mTradeInfo.colorType)
                    {
                        case SearborneTradeDataService.TradeInfoArrData.ColorType.White:
                            _color = Color.white;
                            break;
                        case SearborneTradeDataService.TradeInfoArrData.ColorType.Green:
                            _color = Color.green;
                            break;
                        case SearborneTradeDataService.TradeInfoArrData.ColorType.Purple:
                            // Purple as RGB (235/255, 0, 1), roughly (0.92, 0, 1), at full alpha.
                            _color = new Color(235f / 255f, 0f, 1f, 1f);
                            break;
                        case SearborneTradeDataService.TradeInfoArrData.ColorType.Blue:
                            _color = Color.blue;
                            break;

                    }
                    // The chained assignment gives five texts one colour. posTxt and the button
                    // label keep their own colours.
                    nameTxt.color = remainCountTxt.color = purchasePriceTxt.color = buyPriceTxt.color = capacityTxt.color = _color;
                }
            }

            /// <summary>
            /// The TradeInfo is placed at object index 0, which is where OnClickTaskHandler reads
            /// it.
            /// </summary>
            private void OnClickReceiveTask()
            {
                VarStore tmpVarStore = VarStore.CreateVarStore();
                tmpVarStore.AddObject(mTradeInfo);
                UIEvent evt = new UIEvent(OnClickTaskEvent, tmpVarStore);
                DispatchEvent(evt);
            }
            private void OnClickGoTo()
            {
                // Outside the main scene the common UI switches to the world scene at the
                // coordinates. Inside it, WorldMap_GotoPos is sent with x, z and true as
                // positional values.
                if (API.Scene.CurSceneType != SceneManager.SceneType.MainScene)
                {
                    API.CommonUI.GotoWorldScene(mBaseData.PosX, mBaseData.PosZ);
                }
                else
                {
                    VarStore varStore = VarStore.CreateVarStore();
                    varStore.AddInt(mBaseData.PosX);
                    varStore.AddInt(mBaseData.PosZ);
                    varStore.AddBool(true);
                    API.Event.Send(EventDefine.WorldMap_GotoPos, varStore);
                } 
                // Both this panel's service and any open dialog service are closed, so the map is
                // visible after the jump.
                if (API.UIService.StateRunning<BoursePanelService>())
                {
                    API.UIService.Close<BoursePanelService>();
                }
                if (API.UIService.StateRunning<CDialogPanelService>())
                {
                    API.UIService.Close<CDialogPanelService>();
                }
            }
        }

        /// <summary>
        /// Shared ID between the cell's dispatch and the panel's listener on the scroll; both must
        /// use the same value.
        /// </summary>
        public const int OnClickTaskEvent = 1100;

        /// <summary>
        /// Recycling vertical scroll that creates BourseTaskCell rows on demand and feeds each one
        /// a TradeInfo through SetData.
        /// </summary>
        private LoopVerticalScrollRect gpScroll;
        private Button mTipBtn, mBtnClose;
        private CText mCapacityTxt, mTradeCountTxt, mDailyPriceTxt, mTitleTxt, mSrcShopNameTxt;
        private CRawImage mSrcShopIcon;
        private CRawImage mBGImage;

        /// <summary>
        /// Background container and the two side masks repositioned by ScreenAdaption.
        /// </summary>
        private RectTransform mBGRectTrans, mLeftMaskTrans, mRightMaskTrans;

        /// <summary>
        /// Source trade house ID, taken from the first int of the OnShow arguments. It keeps its
        /// previous value (0 before any show) when no arguments are passed.
        /// </summary>
        private int mSrcTradeID;

        /// <summary>
        /// The list last shown. OnClickTaskHandler reads armyUID from it and ignores clicks while
        /// it is null; OnDestroy clears it.
        /// </summary>
        private SearborneTradeDataService.TradeInfoArrData mTaskArrData;

        //匹配高度的时候会超出的像素
        const float MATCH_HEIGHT_RATIO = 1280f / 720f;
        //最小横向拉伸范围
        const float MIN_MATCH_WIDTH_RATIO = 1f;

        /// <summary>
        /// Registers under the name "BoursePanel" with the base class.
        /// </summary>
        public BoursePanel() : base("BoursePanel", true)
        {
        }

        /// <summary>
        /// Looks up controls, wires listeners and property bindings, then lays out for the current
        /// screen. ScreenAdaption comes last because it needs the transforms found here.
        /// </summary>
        public override void OnStart()
        {
            gpScroll = GetChild<LoopVerticalScrollRect>("FF/GPList/GPScroll");
            gpScroll.SetCellClass<BourseTaskCell>();
            // The click event bubbles up from a cell to the scroll, so the panel listens on the
            // scroll rather than on each row.
            gpScroll.AddEventListener(OnClickTaskEvent, OnClickTaskHandler);

            mBtnClose = GetChild<Button>("FF/UIFrame/Close");
            mBtnClose.onClick.AddListener(OnClickCloseHandler);

            mTipBtn = GetChild<Button>("FF/G/TipBtn");
            mTipBtn.onClick.AddListener(OnClickTipHandler);

            mCapacityTxt = GetChild<CText>("FF/G/Capacity/Text");
            mTradeCountTxt = GetChild<CText>("FF/G/CouldTradeToday/Text");
            mDailyPriceTxt = GetChild<CText>("FF/G/DailyPrice/Value");
            mTitleTxt = GetChild<CText>("FF/UIFrame/txtTitle");
            mSrcShopNameTxt = GetChild<CText>("FF/G/ShopItem/Shop/Component/NameBg/name");
            mSrcShopIcon = GetChild<CRawImage>("FF/G/ShopItem/Shop/Component/Mask/Icon");
            mBGImage = GetChild<CRawImage>("BgParent/Background");

            mBGRectTrans = GetChild<RectTransform>("BgParent");
            mLeftMaskTrans = GetChild<RectTransform>("LeftMask");
            mRightMaskTrans = GetChild<RectTransform>("RightMask");

            // Reserved_Message_Define_9 is treated as a screen-change notice and reruns the
            // layout.
            API.Event.Add(EventDefine.Reserved_Message_Define_9, OnScreenChanged);

            // Any change to the three trade counters refreshes the daily count text. Each binding
            // has a matching UnBindProp in OnDestroy.
            API.Role.BindProp("TradeHouseTaskCompleteCount", OnTradePropChange, false);
            API.Role.BindProp("TradeHouseTaskMaxCompleteCount", OnTradePropChange, false);
            API.Role.BindProp("TradeHouseTaskMaxDispatchCount", OnTradePropChange, false);
            ScreenAdaption();
        }

        public override void OnShow(VarStore varStore = null)
        {
            // The base receives null, and the arguments are read here instead.
            base.OnShow(null);
            if (varStore != null && varStore.GetCount() > 0)
            {
                // Only the first int is used, as the source trade house ID.
                mSrcTradeID = varStore.GetInt(0);
            }
            // Refreshes on every show, so reopening with another ID rebuilds the list.
            UpdateUI();
        }

        private void UpdateUI()
        {
            SearborneTradeDataService sService = API.DataService.Get<SearborneTradeDataService>();
            if (sService != null && sService.tradeInfoDic != null)
            {
                // An unknown source ID refreshes nothing, and whatever the panel showed before
                // stays.
                if (sService.tradeInfoDic.ContainsKey(mSrcTradeID))
                {
                    UpdateTradeInfo(sService.tradeInfoDic[mSrcTradeID]);
                }
            }
        }
        private void OnTradePropChange()
        {
            if (mTradeCountTxt != null)
            {
                // Shows remaining and maximum daily completions. For example, max 5 with 2 done
                // gives "3" and "5" in the UIFacility3 format.
                mTradeCountTxt.text =
                    API.Text.GetUIString("UIFacility3",
                    (API.Role.TradeHouseTaskMaxCompleteCount - API.Role.TradeHouseTaskCompleteCount).ToString(),
                    (API.Role.TradeHouseTaskMaxCompleteCount).ToString());
            }

        }

        public override void OnHide()
        {
            base.OnHide();

        }

        /// <summary>
        /// Mirrors OnStart: clears cells, detaches scroll, button, property and event listeners,
        /// and drops the cached list before the base teardown.
        /// </summary>
        public override void OnDestroy()
        {
            if (gpScroll != null)
            {
                gpScroll.ClearCells(false);
                gpScroll.RemoveEventListener(OnClickTaskEvent, OnClickTaskHandler);
            }

            if (mBtnClose != null)
            {
                mBtnClose.onClick.RemoveListener(OnClickCloseHandler);
                mBtnClose = null;
            }
            if (mTipBtn != null)
            {
                mTipBtn.onClick.RemoveListener(OnClickTipHandler);
                mTipBtn = null;
            }



            API.Role.UnBindProp("TradeHouseTaskCompleteCount", OnTradePropChange);
            API.Role.UnBindProp("TradeHouseTaskMaxCompleteCount", OnTradePropChange);
            API.Role.UnBindProp("TradeHouseTaskMaxDispatchCount", OnTradePropChange);

            API.Event.Remove(EventDefine.Reserved_Message_Define_9, OnScreenChanged);

            mTaskArrData = null;
            base.OnDestroy();
        }

        private void OnClickCloseHandler()
        {
            // Closing is requested by bubbling UIEVENT_CLOSE up, rather than closing the service
            // directly.
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        private void OnClickTipHandler()
        {
            // Shows a single-OK message box built from the UI_Trade28 and UI_Trade26 strings, with
            // all callbacks null.
            API.CommonUI.ShowBigMsgBox(API.Text.GetUIString("UI_Trade28"), MessageBoxType.OK, null, null, null, null, string.Empty, string.Empty, API.Text.GetUIString("UI_Trade26"));
        }

        //点击任务
        private void OnClickTaskHandler(BubbleEventBase bEvent)
        {
            UIEvent evt = bEvent as UIEvent;
            // Cells always send the TradeInfo at index 0, so an empty payload is ignored.
            if (evt.data == null || evt.data.GetCount() == 0)
                return;

            SearborneTradeDataService.TradeInfoArrData.TradeInfo tradeInfo = evt.data.GetObject(0) as SearborneTradeDataService.TradeInfoArrData.TradeInfo;
            // Clicks before UpdateTradeInfo has stored a list are ignored, because submitting
            // needs its armyUID.
            if (tradeInfo != null && mTaskArrData != null)
            {
                SearborneTradeDataService sService = API.DataService.Get<SearborneTradeDataService>();
                if (sService != null && sService.tradeHouseTaskRecord != null)
                {
                    TradeHouseTaskData taskData = sService.tradeHouseTaskRecord.GetDataBySTTradeUID(tradeInfo.targetTradeID, tradeInfo.srcTradeID);
                    if (taskData != null)
                    {
                        //可以领奖：进入领奖界面
                        switch (taskData.TaskState)
                        {
                            case SearborneTradeDataService.TaskState.TH_TASK_STATE_CAN_GET_REWARD:
                            case SearborneTradeDataService.TaskState.TH_TASK_STATE_GETTED_REWARD:
                                VarStore ev = VarStore.CreateVarStore();
                                ev.AddInt(mSrcTradeID);
                                // The reward screen gets the source trade house ID, not the task.
                                API.UIService.Open<EquipLotteryPanelService>(ev);
                                break;
                            case SearborneTradeDataService.TaskState.TH_TASK_STATE_CAN_SUBMIT:
                                // Submits with the source ID, the task UID and the army UID of the
                                // list, then opens the reward screen at once without waiting for a
                                // reply.
                                sService.SendSubmitReward(mSrcTradeID, tradeInfo.taskUID, mTaskArrData.armyUID);
                                VarStore VarEV = VarStore.CreateVarStore();
                                VarEV.AddInt(mSrcTradeID);
                                API.UIService.Open<EquipLotteryPanelService>(VarEV);
                                break;
                        }
                    }
                    else
                    {
                        //领取贸易任务
                        if (API.Role.TradeHouseTaskCompleteCount >= API.Role.TradeHouseTaskMaxCount)
                        {
                            // The error text depends on cards: error_10 unless the role holds both
                            // a month and a quarter card, in which case error_11. In both cases
                            // the click ends here.
                            if (!API.Role.HasMonthCard || !API.Role.HasQuarterCard)
                            {
                                API.CommonUI.ShowSystemText(API.Text.GetSysString("tips_trade_house_error_10"));
                                //VIP特权显著血字提示（您今日无法继续派遣商船进行跨国贸易）
                                
                            }
                            else
                            {
                                API.CommonUI.ShowSystemText(API.Text.GetSysString("tips_trade_house_error_11"));
                            }
                            return;
                        }
                        // Static trade-house data and the army service are both needed to find the
                        // target and a ship. If either is missing the click does nothing.
                        DTradeHouseBaseDataSer tradeHouseBaseDataSer1 = API.Serial.GetXmlSerializer<DTradeHouseBaseDataSer>(String.Empty);
                        ArmyInfoService armyInfoService1 = API.DataService.Get<ArmyInfoService>();
                        if (armyInfoService1 != null && tradeHouseBaseDataSer1 != null)
                        {
                            DTradeHouseBaseDataInfo srcTradeInfo = tradeHouseBaseDataSer1.GetByTradeID(mSrcTradeID);
                            DTradeHouseBaseDataInfo targetTradeInfo = tradeHouseBaseDataSer1.GetByTradeID(tradeInfo.targetTradeID);
                            if (srcTradeInfo != null)
                            {
                                // When bFogWarTile is false for the target tile, the task cannot
                                // be taken. ShowExplorerTip picks which fog-lock message is shown.
                                if (!WorldMapManager.Instance.bFogWarTile(targetTradeInfo.PosX, targetTradeInfo.PosZ))
                                {
                                    if(WorldMapManager.Instance.ShowExplorerTip(targetTradeInfo.PosX, targetTradeInfo.PosZ))
                                    {
                                        API.CommonUI.ShowSystemText(API.Text.GetUIString("Area_Fog_Lock2"));
                                    }
                                    else
                                    {
                                        API.CommonUI.ShowSystemText(API.Text.GetUIString("Area_Fog_Lock1"));
                                    }
                                    return;
                                }

                                // Looks for armies at the source house's position. Only the first
                                // one found in one of the four trade move states below is offered,
                                // thanks to the break.
                                List<ArmyInfo> armyList = armyInfoService1.GetArmyBySeaborneTradePos(srcTradeInfo.PosX, srcTradeInfo.PosZ);
                                if (armyList != null)
                                {
                                    ArmyInfo armyInfo = null;
                                    for (int i = 0; i < armyList.Count; i++)
                                    {
                                        armyInfo = armyList[i];
                                        if (armyInfo != null)
                                        {
                                            //only goinganimation ,can jump
                                            if (armyInfo.GetMoveStatus() == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_TRADE_HOME_TO_SRC ||
                                                armyInfo.GetMoveStatus() == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_TRADE_DST_TO_SRC ||
                                                armyInfo.GetMoveStatus() == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_TRADE_TALK_TASK_SRC_TO_DST ||
                                                armyInfo.GetMoveStatus() == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_TRADE_TALK_TASK_DST_TO_SRC
                                                )
                                            {
                                                if (targetTradeInfo != null)
                                                {
                                                    IntVector2 begin = new IntVector2(armyInfo.nCurPosX, armyInfo.nCurPosY);
                                                    IntVector2 end = new IntVector2(targetTradeInfo.PosX, targetTradeInfo.PosZ);
                                                    long seconds = 0;
                                                    List<IntVector2> list = new List<IntVector2>();
                                                    // GetReachTime fills seconds and the path list
                                                    // through ref, and returns the battle count that
                                                    // ArmyItem takes along with them.
                                                    int battleTimes = FighterHelper.Instance.GetReachTime(begin, end, MarchType.PURPOSE_TYPE_TRADE_SRC_TO_DST, armyInfo.Speed, ref seconds, ref list);


                                                    string regionName = API.Text.GetRegionString(WorldMapManager.Instance.GetRegionCityName2(targetTradeInfo.PosX, targetTradeInfo.PosZ));
                                                    // The confirm title is the target region's name plus
                                                    // the trade-house suffix.
                                                    string title = API.StringHelper.StringBuilder(regionName, API.Text.GetUIString("UI_Trade11"));
                                                    // VarStore values are read by position, so the order
                                                    // here (state, false, true, x, z) is part of the
                                                    // contract with ChooseArmyLogicWorldMap.
                                                    VarStore sureStore = VarStore.CreateVarStore();
                                                    sureStore.AddInt((int)ChooseArmyBtnState.CHOOSE_ARMY_UI_SCTYPE_TRADE_BACK);
                                                    sureStore.AddBool(false);
                                                    sureStore.AddBool(true);

                                                    sureStore.AddInt(targetTradeInfo.PosX);
                                                    sureStore.AddInt(targetTradeInfo.PosZ);

                                                    ChooseArmyLogicWorldMap logicWorldMap = new ChooseArmyLogicWorldMap(sureStore);
                                                    ArmyItem item = new ArmyItem(armyInfo, battleTimes, seconds, list, end, logicWorldMap);
                                                    // Positional arguments for the confirm panel: state,
                                                    // target x and z, the army item, a flag, the map
                                                    // logic, a flag and the title, with the TradeInfo
                                                    // last.
                                                    VarStore selectSureVarStore = VarStore.CreateVarStore();
                                                    selectSureVarStore.AddInt((int)ChooseArmyBtnState.CHOOSE_ARMY_UI_SCTYPE_TRADE_BACK);
                                                    selectSureVarStore.AddInt(targetTradeInfo.PosX);
                                                    selectSureVarStore.AddInt(targetTradeInfo.PosZ);
                                                    selectSureVarStore.AddObject(item);
                                                    selectSureVarStore.AddBool(false);
                                                    selectSureVarStore.AddObject(logicWorldMap);
                                                    selectSureVarStore.AddBool(true);
                                                    selectSureVarStore.AddString(title);
                                                    //存储贸易行会uid
                                                    selectSureVarStore.AddObject(tradeInfo);
                                                    API.UIService.Open<ChooseArmySurePanelService>(selectSureVarStore);
                                                    break;
                                                }
                                            }
                                        }


                                    }
                                }
                            }
                        }
                    }
                    
                }

            }

        }

        /// <summary>
        /// Public entry that fills the panel from a TradeInfoArrData. The daily count and capacity
        /// texts refresh first, even when the services below are missing.
        /// </summary>
        public void UpdateTradeInfo(SearborneTradeDataService.TradeInfoArrData taskArrData)
        {
            OnTradePropChange();
            if (mCapacityTxt != null)
            {
                mCapacityTxt.text = API.Role.TradeCap.ToString();
            }
            DTradeHouseBaseDataSer baseData = API.Serial.GetXmlSerializer<DTradeHouseBaseDataSer>(string.Empty);
            SearborneTradeDataService sService = API.DataService.Get<SearborneTradeDataService>();
            if (sService == null || baseData == null)
                return;

            if (sService != null && sService.tradeHouseTaskRecord != null && taskArrData != null && taskArrData.tradeInfoList != null && baseData != null)
            {
                //判断现在是否被 除了自己的贸易行会的存在该贸易行会的交接任务
                bool canOperate = false;
                for(int i = 0; i < taskArrData.tradeInfoList.Count; ++ i)
                {
                    // Keyed by mSrcTradeID, not the row's srcTradeID, so only tasks from this
                    // panel's house count.
                    TradeHouseTaskData taskData = sService.tradeHouseTaskRecord.GetDataBySTTradeUID(taskArrData.tradeInfoList[i].targetTradeID, mSrcTradeID);
                    if (taskData != null)
                    {
                        // Counts as active if the state is SRC_TO_DST or at or after
                        // CAN_GET_REWARD in the enum. One such row is enough, so the loop stops
                        // there.
                        if (taskData.TaskState >= SearborneTradeDataService.TaskState.TH_TASK_STATE_CAN_GET_REWARD ||
                            taskData.TaskState == SearborneTradeDataService.TaskState.TH_TASK_STATE_SRC_TO_DST)
                        {
                            canOperate = true;
                            break;
                        }
                    }
                }
                for (int i = 0; i < taskArrData.tradeInfoList.Count; ++i)
                {
                    // The same flag goes on every row. BourseTaskCell reads it, so it must be set
                    // before the scroll is filled.
                    taskArrData.tradeInfoList[i].othersCantReceive = canOperate;
                }
                DTradeHouseBaseDataInfo srcTradeHouse = baseData.GetByTradeID(taskArrData.srcTradeID);
                // Without static data for the source house the method stops before storing
                // mTaskArrData or filling the scroll, so clicks stay ignored and old rows remain.
                if (srcTradeHouse == null)
                    return;

                if (mBGImage != null)
                {
                    // Background and shop icon come from the source house's BG and ItemID in
                    // static data.
                    API.UITools.SetRawImage(mBGImage, ResourceDefine.BackgroundPath, srcTradeHouse.BG);
                }
                if (mSrcShopIcon != null)
                {
                    API.UITools.SetRawImage(mSrcShopIcon, ResourceDefine.ItemIcon, srcTradeHouse.ItemID);
                }

                // Stored only after the source house is confirmed, which is what arms
                // OnClickTaskHandler.
                mTaskArrData = taskArrData;

                if (mDailyPriceTxt != null)
                {
                    mDailyPriceTxt.text = taskArrData.srcPurchasePrice.ToString();
                }

                if (srcTradeHouse != null)
                {
                    string regionName = API.Text.GetRegionString(WorldMapManager.Instance.GetRegionCityName2(srcTradeHouse.PosX, srcTradeHouse.PosZ));
                    if (mTitleTxt != null)
                    {
                        // Title and shop name share the source region name with different
                        // suffixes.
                        mTitleTxt.text = API.StringHelper.StringBuilder(regionName, API.Text.GetUIString("UI_Trade11"));
                    }
                    if (mSrcShopNameTxt != null)
                    {
                        mSrcShopNameTxt.text = API.StringHelper.StringBuilder(regionName, API.Text.GetUIString("UI_Specialty"));
                    }
                }
 
                if (gpScroll != null)
                {
                    // Cells are cleared and refilled with a copy of the list in an ArrayList, then
                    // refreshed, so each row runs SetData with the othersCantReceive set above.
                    gpScroll.ClearCells(false);
                    gpScroll.SetObjectsToFill(new ArrayList(taskArrData.tradeInfoList));
                    gpScroll.RefreshCells();
                }
            }
        }

        #region 屏幕适配

        private void OnScreenChanged(ObjectEvent oEvent)
        {
            ScreenAdaption();
        }

        /// <summary>
        /// Sizes the background and the FF frame from the width-to-height ratio against a 1280x720
        /// design. Above 2.3 the width is capped at 1656 (720*2.3). From 2 to 2.3 the width is
        /// 720*ratio. The branches meet at 2.3 and at 2.
        /// </summary>
        private void ScreenAdaption()
        {
            float ratio = (float)Screen.width / (float)Screen.height;
            if (mBGRectTrans != null)
            {
                if (ratio > 2.3f)
                {
                    mBGRectTrans.sizeDelta = new Vector2(1656, 720);
                }
                else if(ratio >= 2f)
                {
                    mBGRectTrans.sizeDelta = new Vector2(720 * ratio, 720);
                }
                else if (ratio >= 1f)
                {
                    // For ratios from 1 up to 2 the background keeps a 2:1 shape. At 1920x1080 the
                    // height is 1080/1920*1280 = 720 and the width 1440. At 1024x768 the height is
                    // 960 and the width 1920.
                    float height = (float)Screen.height / (float)Screen.width * 1280;
                    height = height < 720 ? 720 : height;
                    float width = 2 * height;
                    mBGRectTrans.sizeDelta = new Vector2(width, height);
                }
                else
                {
                    // Portrait screens (ratio below 1) get a fixed 2560x1280 background.
                    float height = 1280;
                    float width = 2 * height;
                    mBGRectTrans.sizeDelta = new Vector2(width, height);
                }
                if (mLeftMaskTrans != null)
                {
                    // Each mask sits just outside a background edge. For example, a 200-wide mask
                    // beside a 1440-wide background lands at x = -(100+720) = -820, and the right
                    // mask at +820.
                    mLeftMaskTrans.anchoredPosition = new Vector2(-(mLeftMaskTrans.sizeDelta.x / 2 + mBGRectTrans.sizeDelta.x / 2), 0);
                }
                if (mRightMaskTrans != null)
                {
                    mRightMaskTrans.anchoredPosition = new Vector2(mRightMaskTrans.sizeDelta.x / 2 + mBGRectTrans.sizeDelta.x / 2, 0);
                }
            }

            if(FFRectTrans != null )
            {
                if (ratio > 2.3f)
                {
                    FFRectTrans.sizeDelta = new Vector2(1656, 720);
                }
                else if (ratio >= 2f)
                {
                    FFRectTrans.sizeDelta = new Vector2(ratio * 720, 720);
                }
                else if (ratio >= 1f)
                {
                    // In this branch the frame never goes below 1280x720. At 4:3 the height is 960
                    // and the width, 960 from 768/1024... rather 1024/768*720 = 960, is raised to
                    // 1280, giving 1280x960. At 16:9 it is exactly 1280x720.
                    float height = (float)Screen.height / (float)Screen.width * 1280;
                    height = height < 720 ? 720 : height;
                    float width = (float)Screen.width / (float)Screen.height * 720;
                    width = width < 1280 ? 1280 : width;
                    FFRectTrans.sizeDelta = new Vector2(width, height);
                }
                else
                {
                    // Portrait screens get a square 1280x1280 frame.
                    float height = 1280;
                    float width = 1280;
                    FFRectTrans.sizeDelta = new Vector2(width, height);
                }
               
            }
        }

        #endregion
    }

}
