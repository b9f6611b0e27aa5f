/*
 * Hosts up to eleven welfare sub-panels in one window, with a scrolling menu on the left. OnStart
 * creates a sub-panel only for each named child object it finds, stores it in two dictionaries
 * keyed by SubPanel, and wires the sub-panel's events back to this panel; most handlers
 * re-dispatch the event unchanged so an outer listener can act on it. InitMenu fills and shows the
 * menu. A menu click dispatches ChooseWelfareSubPanelEvent, while SetSelectToggle and
 * ChooseSubPanel open the chosen sub-panel and close the others, and both selection paths ask the
 * server to clear a set red note. OnStart must run first, because the dictionaries, menu and
 * toggle are created there, and layout is redone by aspect ratio whenever the global screen event
 * fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Service;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI;
using Civilization.Core.Helpers;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Model;
using Civilization.Core.Net;
using Civilization.GameLogic.RedPoint;
using System.Collections.Generic;

namespace Civilization.GameLogic.UI
{
    // 福利面板
    public class WelfarePanel : IPanel
    {        
        /// <summary>
        /// Event ids this panel dispatches or listens for; sub-panels raise the same ids and most
        /// reach the outer listener unchanged, while OnCloseSubWindowEvent carries a SubPanel value
        /// as its first int.
        /// </summary>
        public const int ChooseWelfareSubPanelEvent = 10001;
        public const int ClosePanelEvent = 10002;
        public const int FirstChargeGetReward = 10003;
        public const int FirstChargeGoTo = 10004;
        public const int OnWelfarePanelNextFrameShow = 10005;
        public const int OnFoundationBuyEvent = 10006;
        public const int OnInvestBuyEvent = 10007;
        public const int OnClickHeroBtn = 10008;
        public const int OnCloseSubWindowEvent = 11000;

        // 首充活动
        private FirstChargeSubPanel mFirstChargeSubPanel;

        // 成长基金
        private FoundationSubPanel mFoundationSubPanel;

        // 投资中心
        private InvestSubPanel mInvestSubPanel;

        // CDK兑换
        private CDKExchange mCDKExchange;

        // 兑换码
        private ItemExchangeUI mItemExchangeUI;

        // 英雄福利
        private HeroWelfare mHeroWelfare;

        // 七日奖励
        private WeekRewardUI mWeekRewardPanel;

        // 月签到
        private MonthRewardUI mMonthRewardPanel;

        // 成长礼包
        private GrouthPackUI mGrouthPackUI;

        // 自动托管
        private AutoAssistPanel mAutoAssistPanel;

        // 联盟快速建造
        private FastUpgradePanel mFastUpgradePanel;

        /// <summary>
        /// Holds only the sub-panels whose child object was found in OnStart, so a missing child
        /// means no entry; ChooseSubPanel walks it to open one and close the rest. It is null until
        /// OnStart.
        /// </summary>
        private Dictionary<SubPanel, ISubUI> mSubParts = null;
        /// <summary>
        /// Root objects of the same sub-panels, keyed the same way; ScreenAdaption uses it to move
        /// each one's left edge.
        /// </summary>
        private Dictionary<SubPanel, GameObject> mSubPartObjs = null;
        private GameObject mFastUpgradeObj = null;
        private GameObject mAutoAssistObj = null;
        private GameObject mGrouthPackObj = null;
        private GameObject mWeekObj = null;
        private GameObject mMonthObj = null;
        private GameObject mFirstChargeObj = null;
        private GameObject mFoundationObj = null;
        private GameObject mInverstObj = null;
        private GameObject mCDKExchangeObj = null;
        private GameObject mItemExchangeObj = null;
        private GameObject mHeroWelfareObj = null;
        private CButton mCloseBtn = null;

        /// <summary>
        /// 背景图片
        /// </summary>
        private CRawImage mBgTex = null;

        /// <summary>
        /// 背景遮罩
        /// </summary>
        private CRawImage mBgMask = null;

        /// <summary>
        /// 提醒按钮
        /// </summary>
        private CToggle mRemindBtn = null;
        /// <summary>
        /// Left menu whose ObjectData holds the WelfareIndex entries given to InitMenu, in that
        /// order; SelectedIndex is the highlighted cell.
        /// </summary>
        private LoopVerticalScrollRect mActivityMenu = null;
        /// <summary>
        /// The "Left" container; ScreenAdaption changes only its x position.
        /// </summary>
        private RectTransform mActivityMenuRectTrans;
        private RedDispatcher mRedDispatcher;

        /// <summary>
        /// Passes the prefab name and a flag to the base panel; the children looked up in OnStart
        /// live under that prefab.
        /// </summary>
        public WelfarePanel() : base("WelfarePanel", true)
        {
            
        }

        /// <summary>
        /// Runs once to build the panel: every sub-panel block is guarded by a null check, so the
        /// panel still works with any subset of children, and the panel ends hidden until InitMenu
        /// shows it.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();

            // Both dictionaries must exist before ScreenAdaption runs at the end of this method
            // and before any call to ChooseSubPanel.
            mSubParts = new Dictionary<SubPanel, ISubUI>();
            mSubPartObjs = new Dictionary<SubPanel, GameObject>();

            mFirstChargeObj = GetChild("FirstCharge");
            if (mFirstChargeObj != null)
            {
                mFirstChargeSubPanel = new FirstChargeSubPanel(mFirstChargeObj);                           
                // Reward, go-to-charge, hero and award-item clicks from first charge are all
                // forwarded upward by handlers that call DispatchEvent unchanged.
                mFirstChargeSubPanel.AddEventListener(FirstChargeGetReward, OnFirstChargeGetReward);
                mFirstChargeSubPanel.AddEventListener(FirstChargeGoTo, OnFirstChargeGoTo);
                mFirstChargeSubPanel.AddEventListener(OnClickHeroBtn, OnClickHero);
                mFirstChargeSubPanel.AddEventListener((int)EventEnumDefine.ActivityAwardLoopScrollItemClick, ActivityAwardLoopScrollItemClick);
                mSubParts.Add(SubPanel.FirstCharge, mFirstChargeSubPanel);
                mSubPartObjs.Add(SubPanel.FirstCharge, mFirstChargeObj);
            }

            mFoundationObj = GetChild("Foundation");
            if (mFoundationObj != null)
            {
                mFoundationSubPanel = new FoundationSubPanel(mFoundationObj);
                mFoundationSubPanel.AddEventListener(OnFoundationBuyEvent, OnFoundationBuy);
                // Foundation and Invest share GetRewardBtnClick, so the outer listener gets one
                // event id for reward claims from either sub-panel.
                mFoundationSubPanel.AddEventListener((int)EventEnumDefine.GetRewardBtnClick, GetRewardBtnClick);                                
                mSubParts.Add(SubPanel.GrouthFoundation, mFoundationSubPanel);
                mSubPartObjs.Add(SubPanel.GrouthFoundation, mFoundationObj);
            }

            mInverstObj = GetChild("Invest");
            if (mInverstObj != null)
            {
                mInvestSubPanel = new InvestSubPanel(mInverstObj);
                mInvestSubPanel.AddEventListener((int)EventEnumDefine.GetRewardBtnClick, GetRewardBtnClick);
                mInvestSubPanel.AddEventListener(OnInvestBuyEvent, OnInvestBuy);
                mSubParts.Add(SubPanel.Invest, mInvestSubPanel);
                mSubPartObjs.Add(SubPanel.Invest, mInverstObj);
            }

            mCDKExchangeObj = GetChild("CDKExchange");
            if (mCDKExchangeObj != null)
            {
                mCDKExchange = new CDKExchange(mCDKExchangeObj);
                mSubParts.Add(SubPanel.CDKExchange, mCDKExchange);
                mSubPartObjs.Add(SubPanel.CDKExchange, mCDKExchangeObj);
            }

            mItemExchangeObj = GetChild("ItemExchange");
            if (mItemExchangeObj != null)
            {
                mItemExchangeUI = new ItemExchangeUI(mItemExchangeObj);
                mSubParts.Add(SubPanel.ExchangeItem, mItemExchangeUI);
                mSubPartObjs.Add(SubPanel.ExchangeItem, mItemExchangeObj);
            }

            mHeroWelfareObj = GetChild("HeroWelfare");
            if (mHeroWelfareObj != null)
            {
                mHeroWelfare = new HeroWelfare(mHeroWelfareObj);
                mSubParts.Add(SubPanel.HeroWelfare, mHeroWelfare);
                mSubPartObjs.Add(SubPanel.HeroWelfare, mHeroWelfareObj);
            }

            mWeekObj = GetChild("WeekReward");
            if (mWeekObj != null)
            {
                mWeekRewardPanel = new WeekRewardUI(mWeekObj);
                mSubParts.Add(SubPanel.WeekReward, mWeekRewardPanel);
                mSubPartObjs.Add(SubPanel.WeekReward, mWeekObj);
            }

            mMonthObj = GetChild("MonthReward");
            if (mMonthObj != null)
            {
                mMonthRewardPanel = new MonthRewardUI(mMonthObj);
                mSubParts.Add(SubPanel.MonthReward, mMonthRewardPanel);
                mSubPartObjs.Add(SubPanel.MonthReward, mMonthObj);
            }

            mGrouthPackObj = GetChild("GrouthPack");
            if (mGrouthPackObj != null)
            {
                mGrouthPackUI = new GrouthPackUI(mGrouthPackObj);
                mGrouthPackUI.AddEventListener(OnClickHeroBtn, OnClickHero);
                // GrouthPack and AutoAssist can ask to close a sub-panel themselves;
                // OnCloseSubWindow reads which one from the event data.
                mGrouthPackUI.AddEventListener(OnCloseSubWindowEvent, OnCloseSubWindow);
                mSubParts.Add(SubPanel.GrouthReward, mGrouthPackUI);
                mSubPartObjs.Add(SubPanel.GrouthReward, mGrouthPackObj);
            }

            mAutoAssistObj = GetChild("AutoAssist");
            if (mAutoAssistObj != null)
            {
                mAutoAssistPanel = new AutoAssistPanel(mAutoAssistObj);
                mAutoAssistPanel.AddEventListener(OnCloseSubWindowEvent, OnCloseSubWindow);
                mSubParts.Add(SubPanel.AutoAssist, mAutoAssistPanel);
                mSubPartObjs.Add(SubPanel.AutoAssist, mAutoAssistObj);
            }

            mFastUpgradeObj = GetChild("FastUpgrade");
            if (mFastUpgradeObj != null)
            {
                mFastUpgradePanel = new FastUpgradePanel(mFastUpgradeObj);
                mSubParts.Add(SubPanel.FastUpgrade, mFastUpgradePanel);
                mSubPartObjs.Add(SubPanel.FastUpgrade, mFastUpgradeObj);
            }

            mActivityMenuRectTrans = GetChild<RectTransform>("Left");
            mActivityMenu = GetChild<LoopVerticalScrollRect>("Left/LeftScroll");
            if (mActivityMenu != null)
            {
                // Cells are built as WelfareMenuLoopScrollItem; their click bubbles as
                // ActivityMenuLoopScrollItemClick to OnMenuEventHandler.
                mActivityMenu.SetCellClass<WelfareMenuLoopScrollItem>();
                mActivityMenu.AddEventListener((int)EventEnumDefine.ActivityMenuLoopScrollItemClick, OnMenuEventHandler);
            }

            mCloseBtn = GetChild<CButton>("UIFrame/Close");
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.AddListener(OnCloseBtnClick);
            }

            mBgTex = GetChild<CRawImage>("Bg");
            if (mBgTex != null)
            {
                // Background and mask are loaded with the same resource arguments.
                API.UITools.SetRawImage(mBgTex, Define.ResourceDefine.BackgroundPath, ViewData.Background_Path, "default");
            }

            mBgMask = GetChild<CRawImage>("Mask");
            if (mBgMask != null)
            {
                API.UITools.SetRawImage(mBgMask, Define.ResourceDefine.BackgroundPath, ViewData.Background_Path, "default");
            }

            mRemindBtn = GetChild<CToggle>("CToggle");
            if (mRemindBtn != null)
            {
                // Local date used below to decide whether the saved reminder time falls on today.
                var time = API.GameTime.GetLocalDataTime;
                // The listener is added before isOn is assigned, so if this assignment raises
                // onValueChanged, RemindBtnChange rewrites the saved value.
                mRemindBtn.onValueChanged.AddListener(RemindBtnChange);                
                // Seconds saved by RemindBtnChange; PlayerPrefs returns 0 when the key is absent,
                // and 0 is also what switching the toggle off stores.
                float remindTime = PlayerPrefs.GetFloat("RemindTime");
                var remindTime1 = API.GameTime.ConvertSecsToServerDataTime((long) remindTime);
                // The toggle comes back on only when the saved time converts to the same year,
                // month and day as now, so a reminder set yesterday shows as off today.
                if (remindTime1.Year == time.Year &&
                    remindTime1.Month == time.Month && remindTime1.Day == time.Day)
                {                                   
                    mRemindBtn.isOn = true;
                }
                else
                {                   
                    mRemindBtn.isOn = false;
                }                
            }

            if (Canvas != null)
            {
                mRedDispatcher = Canvas.GetComponent<RedDispatcher>();
            }
            
            // Stays hidden until InitMenu sets Active back to true.
            Active = false;
            // Subscribes to the screen change event, then applies the layout once at once so the
            // first show already matches the current screen.
            API.Event.Add(Civilization.Launch.Event.EventDefine.Reserved_Message_Define_9, OnScreenChanged);
            OnScreenChanged(null);
        }

        private void OnScreenChanged(ObjectEvent oEvent)
        {
            ScreenAdaption();
        }

        /// <summary>
        /// Picks menu x and sub-panel left offset from the aspect ratio: 2340x1080 gives 2.17,
        /// above 2, so menu x 150 and offset (260,0); 1920x1080 gives 1.78, so 110 and (220,0). A
        /// ratio of exactly 2 takes the narrower values.
        /// </summary>
        private void ScreenAdaption()
        {                
            var subPanelOffset = Vector2.zero;
            float menuPosition = 0.0f;
            float ratio = (float)Screen.width / Screen.height;
            if (ratio > 2)
            {
                subPanelOffset = new Vector2(260, 0);
                menuPosition = 150.0f;
            }
            else
            {
                subPanelOffset = new Vector2(220, 0);
                menuPosition = 110.0f;
            }           
                
            if (mActivityMenuRectTrans != null)
            {
                // Only x changes; the container keeps its current y.
                mActivityMenuRectTrans.anchoredPosition = new Vector2(menuPosition, mActivityMenuRectTrans.anchoredPosition.y);
            }

            if (mSubPartObjs != null)
            {
                foreach (var pair in mSubPartObjs)
                {
                    if (pair.Value != null)
                    {
                        var rectTransform = pair.Value.GetComponent<RectTransform>();
                        if (rectTransform != null)
                        {
                            // offsetMin moves the lower-left corner relative to the anchors; x
                            // pushes the left edge right and y 0 keeps the bottom edge where the
                            // anchors put it.
                            rectTransform.offsetMin = subPanelOffset;
                        }    
                    }                    
                }
            }
        }

        /// <summary>
        /// Does not call base.OnShow and does not pass varStore on; it schedules OnNextFrameShow
        /// through API.NextFrame.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            API.NextFrame.Add(1, OnNextFrameShow);
        }

        

        private void OnNextFrameShow(VarStore varStore)
        {
            // Lets the outer listener run its show logic only after the deferred callback fires,
            // not inside OnShow itself.
            var evt = new BubbleEvent(OnWelfarePanelNextFrameShow);
            DispatchEvent(evt);
        }

        public override void OnHide()
        {
            base.OnHide();            
        }

        /// <summary>
        /// Tears down in the reverse of OnStart: each listener added there is removed before the
        /// sub-panel's own OnDestroy, then the field is nulled, and base.OnDestroy runs last.
        /// </summary>
        public override void OnDestroy()
        {   
            mFirstChargeObj = null;
            mFoundationObj = null;
            mInverstObj = null;
            mWeekObj = null;
            mMonthObj = null;
            mGrouthPackObj = null;       
            if (mFirstChargeSubPanel != null)
            {
                mFirstChargeSubPanel.RemoveEventListener(FirstChargeGetReward, OnFirstChargeGetReward);
                mFirstChargeSubPanel.RemoveEventListener(FirstChargeGoTo, OnFirstChargeGoTo);
                mFirstChargeSubPanel.RemoveEventListener(OnClickHeroBtn, OnClickHero);
                mFirstChargeSubPanel.RemoveEventListener((int)EventEnumDefine.ActivityAwardLoopScrollItemClick, ActivityAwardLoopScrollItemClick);
                mFirstChargeSubPanel.OnDestroy();
                mFirstChargeSubPanel = null;
            }
            if (mFoundationSubPanel != null)
            {
                mFoundationSubPanel.RemoveEventListener(OnFoundationBuyEvent, OnFoundationBuy);
                mFoundationSubPanel.RemoveEventListener((int)EventEnumDefine.GetRewardBtnClick, GetRewardBtnClick);
                mFoundationSubPanel.OnDestroy();
                mFoundationSubPanel = null;
            }
            if (mInvestSubPanel != null)
            {
                mInvestSubPanel.RemoveEventListener((int)EventEnumDefine.GetRewardBtnClick, GetRewardBtnClick);
                mInvestSubPanel.RemoveEventListener(OnInvestBuyEvent, OnInvestBuy);
                mInvestSubPanel.OnDestroy();
                mInvestSubPanel = null;
            }
            if(mCDKExchange != null)
            {
                mCDKExchange.OnDestroy();
                mCDKExchange = null;
            }
            if(mItemExchangeUI != null)
            {
                mItemExchangeUI.OnDestroy();
                mItemExchangeUI = null;
            }
            if(mHeroWelfare != null)
            {
                mHeroWelfare.OnDestroy();
                mHeroWelfare = null;
            }
            if (mWeekRewardPanel != null)
            {
                mWeekRewardPanel.OnDestroy();
                mWeekRewardPanel = null;
            }
            if (mMonthRewardPanel != null)
            {
                mMonthRewardPanel.OnDestroy();
                mMonthRewardPanel = null;
            }
            if (mGrouthPackUI != null)
            {
                mGrouthPackUI.RemoveEventListener(OnCloseSubWindowEvent, OnCloseSubWindow);
                mGrouthPackUI.RemoveEventListener(OnClickHeroBtn, OnClickHero);
                mGrouthPackUI.OnDestroy();
                mGrouthPackUI = null;
            }
            if (mAutoAssistPanel != null)
            {
                mAutoAssistPanel.RemoveEventListener(OnCloseSubWindowEvent, OnCloseSubWindow);
                mAutoAssistPanel.OnDestroy();
                mAutoAssistPanel = null;
            }
            if(mFastUpgradePanel != null)
            {
                mFastUpgradePanel.OnDestroy();
                mFastUpgradePanel = null;
            }

            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(OnCloseBtnClick);
            }
            // Unsubscribing stops OnScreenChanged from running on this panel after it is
            // destroyed.
            API.Event.Remove(Civilization.Launch.Event.EventDefine.Reserved_Message_Define_9, OnScreenChanged);
            if (mActivityMenu != null)
            {
                // Cells are cleared before the click listener is removed and the menu reference
                // dropped.
                mActivityMenu.ClearCells();
                mActivityMenu.RemoveEventListener((int) EventEnumDefine.ActivityMenuLoopScrollItemClick,
                    OnMenuEventHandler);
                mActivityMenu = null;
            }  
            mBgTex = null;
            mBgMask = null;
                      
            base.OnDestroy();
        }
        

        /// <summary>
        /// Shows the panel and loads the menu; the list order sets the cell indexes that
        /// SetSelectToggle and OnMenuEventHandler use. A null list makes the ArrayList constructor
        /// throw.
        /// </summary>
        public void InitMenu(List<WelfareIndex> data)
        {
            Active = true;

            if (mActivityMenu != null)
            {
                mActivityMenu.SetObjectsToFill(new ArrayList(data));
                mActivityMenu.RefillCells();
            }
        }

        /// <summary>
        /// Selects menu cell index, scrolls to it and opens subPanel with varStore.
        /// RefillCellsFromEnd gets the cell's distance from the last item: with 5 items and index 1
        /// it gets 3.
        /// </summary>
        public void SetSelectToggle(int index, SubPanel subPanel, VarStore varStore)
        {
            if(mActivityMenu != null)
            {
                mActivityMenu.SelectedIndex = index;
                mActivityMenu.RefillCellsFromEnd(mActivityMenu.ObjectData.Count - 1 - index);
                ChooseSubPanel(subPanel, varStore);
                // The red note is cleared only when index falls inside the menu data and the entry
                // is a WelfareIndex.
                if (mActivityMenu.ObjectData != null &&
                    mActivityMenu.	ObjectData.Count > index)
                {
                    var welfareIndex = mActivityMenu.	ObjectData[index] as WelfareIndex;
                    if (welfareIndex != null)
                    {
                        var redPointDataService = API.DataService.Get<RedPointDataService>();
                        // The delete request goes out only while the red flag for this entry's
                        // note type is set, so selecting an already cleared entry sends nothing.
                        if (redPointDataService != null && redPointDataService.mRedPointRecord != null &&
                            redPointDataService.mRedPointRecord.GetRedFlag((int) welfareIndex.RedNoteType))
                        {
                            var paramVar = VarStore.CreateVarStore();
                            paramVar.AddInt((int) welfareIndex.RedNoteType);
                            Civilization.Core.Helpers.Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_ASK_ASK_DEL_REDNOTE, paramVar);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hides the remind toggle, then shows it again only for FirstCharge, GrouthFoundation and
        /// Invest. If varStore is null or its object 0 is not WelfarePanelParams, nothing opens or
        /// closes and the toggle stays hidden.
        /// </summary>
        public void ChooseSubPanel(SubPanel subPanel, VarStore varStore)
        {           
            if (mRemindBtn != null)
            {
                mRemindBtn.gameObject.SetActive(false);
            }

            if (varStore != null)
            {
                var welfarePanelParams = varStore.GetObject(0) as WelfarePanelParams;
                if (welfarePanelParams != null)
                {
                    // Opens the match with the whole varStore and closes every other registered
                    // sub-panel; if subPanel has no entry, all of them are closed.
                    foreach (var pair in mSubParts)
                    {
                        if (pair.Value != null)
                        {
                            if (pair.Key == subPanel)
                            {
                                switch (subPanel)
                                {
                                    case SubPanel.FirstCharge:
                                        if (mRemindBtn != null)
                                        {
                                            mRemindBtn.gameObject.SetActive(true);
                                        }
                                        break;
                                    case SubPanel.GrouthFoundation:
                                        if (mRemindBtn != null)
                                        {
                                            mRemindBtn.gameObject.SetActive(true);
                                        }
                                        break;
                                    case SubPanel.Invest:
                                        if (mRemindBtn != null)
                                        {
                                            mRemindBtn.gameObject.SetActive(true);
                                        }
                                        break;
                                    default:
                                        break;
                                }
                                
                                pair.Value.Open(varStore);
                            }
                            else
                            {
                                pair.Value.Close();
                            }                            
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles a menu cell click, whose data holds the clicked index as int 0 and its
        /// WelfareIndex as object 1. Clicking the cell that is already selected does nothing.
        /// </summary>
        private void OnMenuEventHandler(BubbleEventBase bEvent)
        {
            var evt = bEvent as BubbleEvent;
            if (evt != null && evt.data != null)
            {
                var selectIndex = evt.data.GetInt(0);
                var welfareIndex = evt.data.GetObject(1) as WelfareIndex;
                if (welfareIndex != null && mActivityMenu != null)
                {
                    if (mActivityMenu.SelectedIndex != selectIndex)
                    {
                        mActivityMenu.SelectedIndex = selectIndex;
                        // Redraws the cells so the new SelectedIndex shows; no sub-panel is opened
                        // here.
                        mActivityMenu.RefreshCells();
                        var subPanelVar = VarStore.CreateVarStore();
                        subPanelVar.AddInt((int) welfareIndex.WelfareType);
                        // Sends the entry's WelfareType as an int so the outer listener decides
                        // what to open.
                        var bubbleEvent = new BubbleEvent(ChooseWelfareSubPanelEvent, subPanelVar);
                        DispatchEvent(bubbleEvent);

                        // Same red note clearing as SetSelectToggle, done here for clicks.
                        var redPointDataService = API.DataService.Get<RedPointDataService>();
                        if (redPointDataService != null && redPointDataService.mRedPointRecord != null &&
                            redPointDataService.mRedPointRecord.GetRedFlag((int) welfareIndex.RedNoteType))
                        {
                            var paramVar = VarStore.CreateVarStore();
                            paramVar.AddInt((int) welfareIndex.RedNoteType);
                            Civilization.Core.Helpers.Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_ASK_ASK_DEL_REDNOTE, paramVar);
                        }
                    }
                }
            }
        }

        private void ActivityAwardLoopScrollItemClick(BubbleEventBase bEvent)
        {
            // Passes the event upward unchanged.
            DispatchEvent(bEvent);
        }

        private void OnClickHero(BubbleEventBase bEvent)
        {
            DispatchEvent(bEvent);
        }

        /// <summary>
        /// 关閉子界面
        /// </summary>
        private void OnCloseSubWindow(BubbleEventBase bEvent)
        {
            // Closes the sub-panel named by the event's first int, read as a SubPanel; None and
            // any unknown value fall to default and close nothing. Events with no data are
            // ignored.
            var evt = bEvent as BubbleEvent;
            if (evt != null && evt.data != null && evt.data.GetCount() > 0)
            {
                var window = (SubPanel) evt.data.GetInt(0);
                switch (window)
                {
                    case SubPanel.FirstCharge:
                        mFirstChargeSubPanel.Close();
                        break;
                    case SubPanel.GrouthFoundation:
                        mFoundationSubPanel.Close();
                        break;
                    case SubPanel.Invest:
                        mInvestSubPanel.Close();
                        break;
                    case SubPanel.CDKExchange:
                        mCDKExchange.Close();
                        break;
                    case SubPanel.ExchangeItem:
                        mItemExchangeUI.Close();
                        break;
                    case SubPanel.HeroWelfare:
                        mHeroWelfare.Close();
                        break;
                    case SubPanel.WeekReward:
                        mWeekRewardPanel.Close();
                        break;
                    case SubPanel.MonthReward:
                        mMonthRewardPanel.Close();
                        break;
                    case SubPanel.GrouthReward:
                        mGrouthPackUI.Close();
                        break;
                    case SubPanel.AutoAssist:
                        mAutoAssistPanel.Close();
                        break;
                    case SubPanel.FastUpgrade:
                        mFastUpgradePanel.Close();
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// 是否提示按钮
        /// </summary>
        /// <param name="toggle"></param>
        private void RemindBtnChange(CToggle toggle)
        {
            // On, saves the server timestamp as a float under "RemindTime"; off, saves 0, which
            // OnStart never reads as today. The on state therefore lasts only until the date
            // changes.
            if(toggle != null)
            {   
                if(toggle.isOn)
                {
                    var time = API.GameTime.GetServerTimestamp;
                    PlayerPrefs.SetFloat("RemindTime", time);
                }
                else
                {
                    PlayerPrefs.SetFloat("RemindTime", 0);
                }
            }
        }

        /// <summary>
        /// 购买投资
        /// </summary>
        private void OnInvestBuy(BubbleEventBase bEvent)
        {
            // Forwarded unchanged so the outer listener handles the invest purchase.
            DispatchEvent(bEvent);
        }

        /// <summary>
        /// 领取奖励
        /// </summary>
        private void GetRewardBtnClick(BubbleEventBase bEvent)
        {
            // Shared by Foundation and Invest; forwarded unchanged.
            DispatchEvent(bEvent);
        }

        /// <summary>
        /// 购买基金
        /// </summary>
        private void OnFoundationBuy(BubbleEventBase bEvent)
        {
            DispatchEvent(bEvent);
        }

        /// <summary>
        /// 首充领取奖励
        /// </summary>
        private void OnFirstChargeGetReward(BubbleEventBase bEvent)
        {            
            DispatchEvent(bEvent);            
        }        

        /// <summary>
        /// 首充前往充值
        /// </summary>
        private void OnFirstChargeGoTo(BubbleEventBase bEvent)
        {
            DispatchEvent(bEvent);
        }

        /// <summary>
        /// The panel does not hide itself; it dispatches ClosePanelEvent and leaves closing to the
        /// listener.
        /// </summary>
        private void OnCloseBtnClick()
        {
            var evt = new BubbleEvent(ClosePanelEvent);
            DispatchEvent(evt);
        }
        /// <summary>
        /// 显隐处理
        /// </summary>
        private bool Active
        {
            // Set-only; toggles the prefab's root object and does nothing while moPrefab is null.
            set
            {
                if (moPrefab != null)
                {
                    moPrefab.SetActive(value);
                }
            }
        }

        /// <summary>
        /// Keys for mSubParts and mSubPartObjs and the value carried by OnCloseSubWindowEvent; None
        /// is never registered.
        /// </summary>
        public enum SubPanel
        {
            None = -1,
            FirstCharge = 0,     // 首充
            GrouthReward = 1,    // 成长礼包
            GrouthFoundation = 2, //成长基金
            Invest = 3, //投资
            HeroWelfare = 4,    // 领取英雄
            WeekReward = 5, // 七日奖励
            MonthReward = 6,    // 月签到     
            ExchangeItem = 7,     //兑换码
            CDKExchange = 8,    // CDK兑换
            FastUpgrade = 9,    // 联盟快速建造
            AutoAssist = 10,    // 自动托管
        }        

        /// <summary>
        /// Returns the index of the first entry in state CAN; if there is none, the last entry in
        /// state GOT; otherwise 0. States [GOT, GOT, other, CAN, GOT] give 3 and [GOT, GOT, other]
        /// give 1. A null list returns 0 and null entries are skipped.
        /// </summary>
        public static int GetWelfareActivityIndex(List<WelfareActivity> welfareActivityList)
        {
            if (welfareActivityList == null)
            {
                return 0;
            }
            int selectIndex = 0;
            for (int i = 0; i < welfareActivityList.Count; i++)
            {
                if(welfareActivityList[i] == null)
                {
                    continue;
                }
                if (welfareActivityList[i].State == GetAwardState.ACT_AWARD_STATE_GOT)
                {
                    selectIndex = i;
                }
                else if (welfareActivityList[i].State == GetAwardState.ACT_AWARD_STATE_CAN)
                {
                    selectIndex = i;
                    break;
                }
            }

            return selectIndex;
        }

        /// <summary>
        /// Comparison for sorting: entries in state CAN come before all others, and ties are
        /// ordered by ascending ID. A(CAN, ID 9) against B(GOT, ID 2) gives -1, while two GOT
        /// entries with IDs 2 and 9 give -1 by ID. A null on either side returns 0.
        /// </summary>
        public static int SortWelfareActivityd(WelfareActivity l, WelfareActivity r)
        {
            if (l == null || r == null)
            {
                return 0;
            }
            if (l.State == GetAwardState.ACT_AWARD_STATE_CAN
                && r.State != GetAwardState.ACT_AWARD_STATE_CAN)
            {
                return -1;
            }
            if (r.State == GetAwardState.ACT_AWARD_STATE_CAN
                && l.State != GetAwardState.ACT_AWARD_STATE_CAN)
            {
                return 1;
            }
            return l.ID.CompareTo(r.ID);
        }
    }    
}
