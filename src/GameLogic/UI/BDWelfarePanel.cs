/*
 * Shows a welfare panel with three tabbed sub-panels (first charge, diary gift, player-level gift)
 * beside a scrolling menu. OnStart creates a sub-panel only for each child object it finds. It
 * registers the same event handlers on every sub-panel and wires up the menu scroll, toggle group,
 * close button and background. It then refreshes red points, which OnShow reads to pick the
 * opening tab. Reward-claim events from sub-panels become custom network messages, and unlock or
 * web events become calls on Helper.mQQMsgHelper. Tab changes from OnShow and the toggle group go
 * through the TabIndex setter, which shows one sub-panel and opens it.
 */
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.RedPoint;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.Launch.Utils;
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using System.Web;
using Civilization.Core.Helpers;
using Civilization.Launch.Delegate;

namespace Civilization.GameLogic.UI
{
    public class BDWelfarePanel : IPanel
    {
        /// <summary>
        /// Integer event ids: SubPanelAddEvent listens for the unlock and web ids on each
        /// sub-panel, and this panel dispatches ClosePanelEvent itself when the close button is
        /// clicked.
        /// </summary>
        public const int ClosePanelEvent = 10001;
        public const int UnlockNormalBlueDiamond = 15000;
        public const int UnlockAnnualBlueDiamond = 15001;
        public const int OpenBlueDiamondWeb = 10003;

        // 领取事件
        public const int ObtainNewPlayerReward = 20001;
        public const int ObtainDiaryReward = 20002;
        public const int ObtainDiaryLuxuryReward = 20003;
        public const int ObtainAnnualReward = 20004;
        /// <summary>
        /// ObtainLevelReward is the only claim event whose BubbleEvent data is forwarded with the
        /// network message.
        /// </summary>
        public const int ObtainLevelReward = 20005;

        /// <summary>
        /// 选项卡对应的面板索引
        /// </summary>
        public enum SubPanelEnum
        {
            /// <summary>
            /// Begin and End lie outside the three tab values and are never added to mSubUIDic.
            /// </summary>
            Begin = -1,
            /// <summary>
            /// 首次充值面板
            /// </summary>
            FirstCharge = 0,
            /// <summary>
            /// 日记：额外赠送
            /// </summary>
            DiaryGift = 1,
            /// <summary>
            /// 玩家等级：额外赠送
            /// </summary>
            PlayerLv = 2,
            End = 3,
        }

        /// <summary>
        /// 首次充值
        /// </summary>
        private BDFirstChargeSubPanel mFirstChargeSubPanel;

        /// <summary>
        /// 玩家等级，额外赠送
        /// </summary>
        private BDPlayerLvSubPanel mPlayerLvSubPanel;

        /// <summary>
        /// 日记：额外赠送
        /// </summary>
        private BDDiaryGiftSubPanel mDiaryGiftSubPanel;

        /// <summary>
        /// SubUI
        /// </summary>
        private Dictionary<SubPanelEnum, ISubUI> mSubUIDic;

        /// <summary>
        /// 关闭按钮
        /// </summary>
        private CButton mCloseBtn;

        /// <summary>
        /// Menu list built from BDWelfareMenuScroll cells; a cell click arrives as an
        /// AVTIVITYMENUCLICK event handled by OnActivityMenu.
        /// </summary>
        private LoopVerticalScrollRect mMenuScroll;

        /// <summary>
        /// Its toggle index is cast straight to SubPanelEnum, so toggles 0 to 2 must line up with
        /// FirstCharge, DiaryGift and PlayerLv.
        /// </summary>
        private CToggleGroup mMenuToggleGroup;

        /// <summary>
        /// 背景框
        /// </summary>
        private CRawImage mBgImg;

        private SubPanelEnum _tabIndex;
        private SubPanelEnum TabIndex
        {
            get
            {
                return _tabIndex;
            }
            // Activates only the sub-panel whose key equals the new value and calls Open(null) on
            // that one; if that key was never added in OnStart, every sub-panel ends up hidden.
            set
            {
                _tabIndex = value;
                foreach (var pair in mSubUIDic)
                {
                    pair.Value.gameObject.SetActive(pair.Key == value);
                    if (pair.Key == value)
                    {
                        pair.Value.Open(null);
                    }
                }
            }
        }

        public BDWelfarePanel() : base("BlueDiamondWelfarePanel")
        {
        }

        public override void OnStart()
        {
            base.OnStart();

            // 子界面初始化
            mSubUIDic = new Dictionary<SubPanelEnum, ISubUI>();
            // Each sub-panel is created only when its child object exists, so mSubUIDic may hold
            // fewer than three entries and the typed fields may stay null.
            GameObject subObj = GetChild("FirstCharge");
            if (subObj != null)
            {
                mFirstChargeSubPanel = new BDFirstChargeSubPanel(subObj);
                mSubUIDic.Add(SubPanelEnum.FirstCharge, mFirstChargeSubPanel);
            }
            subObj = GetChild("DiaryGift");
            if (subObj != null)
            {
                mDiaryGiftSubPanel = new BDDiaryGiftSubPanel(subObj);
                mSubUIDic.Add(SubPanelEnum.DiaryGift, mDiaryGiftSubPanel);
            }
            subObj = GetChild("PlayerLvGift");
            if (subObj != null)
            {
                mPlayerLvSubPanel = new BDPlayerLvSubPanel(subObj);
                mSubUIDic.Add(SubPanelEnum.PlayerLv, mPlayerLvSubPanel);
            }

            // 事件响应
            foreach (var pair in mSubUIDic)
            {
                // Every sub-panel gets the full handler set, so any of them may raise any of these
                // events.
                SubPanelAddEvent(pair.Value);
            }

            // 菜单栏
            mMenuScroll = GetChild<LoopVerticalScrollRect>("UIFrame/LoopVerticalScrollRect");
            mMenuScroll.AddEventListener(BDWelfareMenuScroll.AVTIVITYMENUCLICK, OnActivityMenu);

            // 关闭按钮
            mCloseBtn = GetChild<CButton>("UIFrame/Close");
            mCloseBtn.onClick.AddListener(OnCloseBtnClick);

            // 基本信息
            mMenuToggleGroup = GetChild<CToggleGroup>("UIFrame/LoopVerticalScrollRect/Content");
            // Toggle changes route through OnMenuToggleGroupChanged and then the TabIndex setter.
            mMenuToggleGroup.OnNotifyToggleOnEvent.AddListener(OnMenuToggleGroupChanged);

            // 背景图
            mBgImg = GetChild<CRawImage>("Bg");
            API.UITools.SetRawImage(mBgImg, ResourceDefine.BackgroundPath, "CommonBackground");

            // 根据红点确定选项卡
            API.RedPoint.Update();
        }

        private void SubPanelAddEvent(ISubUI subUI)
        {
            if (subUI == null)
            {
                return;
            }

            // Both unlock events lead to the same call, OnOpenChargeBlueDiamond.
            subUI.AddEventListener(UnlockNormalBlueDiamond, OnUnlockNormalBlueDiamondHandler);
            subUI.AddEventListener(UnlockAnnualBlueDiamond, OnUnlockAnnualBlueDiamondHandler);
            subUI.AddEventListener(OpenBlueDiamondWeb, OnOpenBlueWebHandler);

            subUI.AddEventListener(ObtainNewPlayerReward, OnObtainNewPlayerRewardHandler);
            subUI.AddEventListener(ObtainDiaryReward, OnObtainDiaryRewardHandler);
            subUI.AddEventListener(ObtainDiaryLuxuryReward, OnObtainDiaryLuxuryRewardHandler);
            subUI.AddEventListener(ObtainAnnualReward, OnObtainAnnualRewardHandler);
            subUI.AddEventListener(ObtainLevelReward, OnObtainLevelRewardHandler);
        }

        private void OnUnlockNormalBlueDiamondHandler(BubbleEventBase b)
        {
            OnOpenChargeBlueDiamond();
        }

        private void OnUnlockAnnualBlueDiamondHandler(BubbleEventBase b)
        {
            OnOpenChargeBlueDiamond();
        }

        private void OnOpenBlueWebHandler(BubbleEventBase b)
        {
            OnOpenBlueWeb();
        }

        /// <summary>
        /// Acts only when LaunchInfo.bQQ or bGM is set. It builds a JSON object with action openVip
        /// and the channel app id, adding openid and openkey when mQQMsgHelper exists. The JSON
        /// text is URL-encoded and passed to OpenBuyVipUrl, a call that needs both bQQ and a
        /// non-null helper.
        /// </summary>
        private void OnOpenChargeBlueDiamond()
        {
            if (LaunchInfo.bQQ || LaunchInfo.bGM)
            {
                JsonData jsonData = new JsonData();
                jsonData["action"] = "openVip";
                jsonData["appid"] = Config.ChannelAppID;
                if (Civilization.Core.Helpers.Helper.mQQMsgHelper != null)
                {
                    jsonData["openid"] = Civilization.Core.Helpers.Helper.mQQMsgHelper.openID;
                    jsonData["openkey"] = Civilization.Core.Helpers.Helper.mQQMsgHelper.openKey;
                } 

                string requestParam = Config.ChannelOpenApi;
                string jsonBy64 = HttpUtility.UrlEncode(jsonData.ToJson());
                if (LaunchInfo.bQQ && Civilization.Core.Helpers.Helper.mQQMsgHelper != null)
                {
                    Civilization.Core.Helpers.Helper.mQQMsgHelper.OpenBuyVipUrl(jsonBy64);
                }
            }
        }

        /// <summary>
        /// Calls OpenVip only when a launch flag is set and the helper exists; otherwise nothing
        /// happens.
        /// </summary>
        private void OnOpenBlueWeb()
        {
            if (LaunchInfo.bQQ || LaunchInfo.bGM)
            {
                if (Civilization.Core.Helpers.Helper.mQQMsgHelper != null)
                {
                    Civilization.Core.Helpers.Helper.mQQMsgHelper.OpenVip();
                }
            }
        }

        /// <summary>
        /// Claim handlers ignore a null event and send a custom message whose ClientMsgDefine id
        /// alone names the claim, with no payload.
        /// </summary>
        private void OnObtainNewPlayerRewardHandler(BubbleEventBase b)
        {
            if (b == null)
            {
                return;
            }
            Civilization.Core.Helpers.Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_BJ_NEW_HAND_DRAW); 
        }

        private void OnObtainDiaryRewardHandler(BubbleEventBase b)
        {
            if (b == null)
            {
                return;
            }
            Civilization.Core.Helpers.Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_BJ_EVERYDAY_GIFT); 
        }

        private void OnObtainDiaryLuxuryRewardHandler(BubbleEventBase b)
        {
            if (b == null)
            {
                return;
            }
            Civilization.Core.Helpers.Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_BJ_LUXURY_GIFT); 
        }

        private void OnObtainAnnualRewardHandler(BubbleEventBase b)
        {
            if (b == null)
            {
                return;
            }
            Civilization.Core.Helpers.Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_BJ_YEARCARD_GIFT); 
        }

        /// <summary>
        /// A level claim needs a BubbleEvent carrying data, because that data is the message
        /// payload; a plain BubbleEventBase or missing data sends nothing.
        /// </summary>
        private void OnObtainLevelRewardHandler(BubbleEventBase b)
        {
            if (b == null)
            {
                return;
            }
            BubbleEvent e = b as BubbleEvent;
            if (e == null || e.data == null)
            {
                return;
            }
            Civilization.Core.Helpers.Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_BJ_LEVEL_GIFT, e.data);
        }

        /// <summary>
        /// Rebuilds the tab choice and the menu on every show; varStore is not read.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            OnShowMenu();
        }

        /// <summary>
        /// Reads three red-point flags and opens the first tab whose flag is set, in the order
        /// first charge, diary gift, player level, falling back to FirstCharge when none is set.
        /// Example: flags false, true, true select DiaryGift.
        /// </summary>
        private void OnShowMenu()
        {
            bool showFirstCharge = false;    
            API.RedPoint.GetRedResult(RedPointType.BD_Noob, ref showFirstCharge);
            bool showDiaryGift = false;    
            API.RedPoint.GetRedResult(RedPointType.BD_DiaryGift, ref showDiaryGift);
            bool showPlayerLv = false;    
            API.RedPoint.GetRedResult(RedPointType.BD_UpgradeGift, ref showPlayerLv);

            SubPanelEnum openPanelEnum = SubPanelEnum.FirstCharge;
            if (showFirstCharge)
            {
                openPanelEnum = SubPanelEnum.FirstCharge;
            }
            else if (showDiaryGift)
            {
                openPanelEnum = SubPanelEnum.DiaryGift;
            }
            else if (showPlayerLv)
            {
                openPanelEnum = SubPanelEnum.PlayerLv;
            }
            // The chosen sub-panel is shown and opened before the menu cells are built.
            TabIndex = openPanelEnum;

            // Entries use indexes 0, 1 and 2 to match SubPanelEnum, each tied to the red-point
            // type read above; only the entry for the opened tab is marked selected.
            List<BDWelfareMenuScrollData> ret = new List<BDWelfareMenuScrollData>();
            ret.Add(new BDWelfareMenuScrollData(0, API.Text.GetUIString(API.StringHelper.StringBuilder("UI_WMenu_0")), RedPointType.BD_Noob, openPanelEnum == SubPanelEnum.FirstCharge));
            ret.Add(new BDWelfareMenuScrollData(1, API.Text.GetUIString(API.StringHelper.StringBuilder("UI_WMenu_1")), RedPointType.BD_DiaryGift, openPanelEnum == SubPanelEnum.DiaryGift));
            ret.Add(new BDWelfareMenuScrollData(2, API.Text.GetUIString(API.StringHelper.StringBuilder("UI_WMenu_2")), RedPointType.BD_UpgradeGift, openPanelEnum == SubPanelEnum.PlayerLv));

            // The cell class is set before filling; old cells are cleared, then the new list is
            // supplied and the cells redrawn.
            mMenuScroll.SetCellClass<BDWelfareMenuScroll>();
            mMenuScroll.ClearCells();
            mMenuScroll.SetObjectsToFill(new System.Collections.ArrayList(ret));
            mMenuScroll.RefreshCells();
        }

        private void OnMenuToggleGroupChanged(CToggle toggle)
        {
            TabIndex = (SubPanelEnum)toggle.ToggleIndex;
        }

        /// <summary>
        /// Expects the clicked BDWelfareMenuScrollData at slot 0 of the event data; any other type
        /// becomes null and OnSelectMenu returns.
        /// </summary>
        private void OnActivityMenu(BubbleEventBase bEvent)
        {
            BubbleEvent e = bEvent as BubbleEvent;
            if (e == null || e.data == null)
            {
                return;
            }

            BDWelfareMenuScrollData menuData = e.data.GetObject(0) as BDWelfareMenuScrollData;    
            OnSelectMenu(menuData);
        }

        /// <summary>
        /// Compares each key, as an int, with scrollData.Index to choose which sub-panel is active,
        /// and calls Open(null) on every entry whether shown or not; TabIndex is left unchanged.
        /// </summary>
        private void OnSelectMenu(BDWelfareMenuScrollData scrollData)
        {
            if (scrollData == null)
            {
                return;
            }
            foreach (var pair in mSubUIDic)
            {
                pair.Value.gameObject.SetActive((int)pair.Key == scrollData.Index);
                pair.Value.Open(null);
            }
        }

        /// <summary>
        /// Empties and drops the sub-panel map and unhooks the toggle listener before base
        /// teardown.
        /// </summary>
        public override void OnDestroy()
        {
            if (mSubUIDic != null)
            {
                mSubUIDic.Clear();
                mSubUIDic = null;
            }
            if (mMenuToggleGroup != null)
            {
                mMenuToggleGroup.OnNotifyToggleOnEvent.RemoveListener(OnMenuToggleGroupChanged);
            }

            base.OnDestroy();
        }

        /// <summary>
        /// Closing is left to whatever listens for ClosePanelEvent on this panel.
        /// </summary>
        private void OnCloseBtnClick()
        {
            DispatchEvent(new UIEvent(ClosePanelEvent));
        }
    }
}
