/*
 * Hosts a welfare screen whose three tabbed sub-panels, first charge, daily gift and player level
 * gift, are switched from a side menu. OnStart creates a sub-panel for each child object that
 * exists, subscribes to its three reward events and forwards each event as a custom network
 * message. OnShow picks the starting tab from red-point state and builds the menu. Tab changes go
 * through TabIndex, which shows only the matching sub-panel and opens it.
 */
using System.Collections;
using System.Collections.Generic;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.RedPoint;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using UnityEngine;
using UnityEngine.UI;
using Civilization.Core.Event;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class QQWelfarePanel : IPanel
    {
        /// <summary>
        /// Begin and End bracket the real tabs, so FirstCharge, DiaryGift and PlayerLv are 0, 1 and
        /// 2; toggle indices are cast straight to this enum and menu indices are compared with its
        /// int values.
        /// </summary>
        public enum SubPanelEnum
        {
            Begin = -1,
            FirstCharge,
            DiaryGift,
            PlayerLv,
            End
        }
        public const int ClosePanelEvent = 10001;
        public const int QQNewHandDrawEvent = 30000;
        public const int QQDiaryRewardEvent = 30001;
        public const int QQPlayerLevelRewardEvent = 30002;

        public QQWelfarePanel() : base("QQWelfarePanel", true)
        { }

        /// <summary>
        /// Setting the value hides every other sub-panel and calls Open on the matching one; a tab
        /// whose child object was missing has no entry, so nothing is shown for it.
        /// </summary>
        private SubPanelEnum TabIndex {
            get { return _tabIndex; }
            set {
                _tabIndex = value;
                foreach (var data in mSubUIDic)
                {
                    data.Value.gameObject.SetActive(data.Key == value);
                    if (data.Key == value)
                    {
                        data.Value.Open(null);
                    }
                }
            }
        }
        private SubPanelEnum _tabIndex;

        private QQFirstChargeSubPanel mFirstChargeSubPanel;
        private QQPlayerLvSubPanel mPlayerLvSubPanel;
        private QQWelfareGiftSubPanel mDiaryGiftSubPanel;
        private Dictionary<SubPanelEnum, ISubUI> mSubUIDic;
        private CButton mCloseBtn;
        private LoopVerticalScrollRect mMenuScroll;
        private CToggleGroup mMenuToggleGroup;
        private CRawImage mBgImg;

        /// <summary>
        /// Sub-panels are registered only for child objects that exist, so mSubUIDic may hold fewer
        /// than three entries, and the event wiring loop covers just those.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();

            mSubUIDic = new Dictionary<SubPanelEnum, ISubUI>();
            var firstChargeObj = GetChild("FirstCharge");
            if (firstChargeObj != null)
            {
                mFirstChargeSubPanel = new QQFirstChargeSubPanel(firstChargeObj);
                mSubUIDic.Add(SubPanelEnum.FirstCharge, mFirstChargeSubPanel);
            }
            var diaryGiftObj = GetChild("DiaryGift");
            if (diaryGiftObj != null)
            {
                mDiaryGiftSubPanel = new QQWelfareGiftSubPanel(diaryGiftObj);
                mSubUIDic.Add(SubPanelEnum.DiaryGift, mDiaryGiftSubPanel);
            }
            var lvGiftObj = GetChild("PlayerLvGift");
            if (lvGiftObj != null)
            {
                mPlayerLvSubPanel = new QQPlayerLvSubPanel(lvGiftObj);
                mSubUIDic.Add(SubPanelEnum.PlayerLv, mPlayerLvSubPanel);
            }
            foreach (var data in mSubUIDic)
            {
                SubPanelAddEvent(data.Value);
            }
            mMenuScroll = GetChild<LoopVerticalScrollRect>("UIFrame/LoopVerticalScrollRect");
            mMenuScroll.AddEventListener(QQWelfareMenuScroll.AVTIVITYMENUCLICK, OnActivityMenu);
            mCloseBtn = GetChild<CButton>("UIFrame/Close");
            mCloseBtn.onClick.AddListener(OnCloseBtnClick);
            mMenuToggleGroup = GetChild<CToggleGroup>("UIFrame/LoopVerticalScrollRect/Content");
            mMenuToggleGroup.OnNotifyToggleOnEvent.AddListener(OnMenuToggleGroupChanged);
            mBgImg = GetChild<CRawImage>("Bg");
            API.UITools.SetRawImage(mBgImg, ResourceDefine.BackgroundPath, "CommonBackground", "default");
            API.RedPoint.Update();
        }

        /// <summary>
        /// All three reward events are listened for on each sub-panel, whichever one actually
        /// raises them; a null sub-panel is skipped.
        /// </summary>
        private void SubPanelAddEvent(ISubUI subUI)
        {
            if (subUI == null)
            {
                return;
            }
            subUI.AddEventListener(QQNewHandDrawEvent, QQNewHandDrawEventHandler);
            subUI.AddEventListener(QQDiaryRewardEvent, QQDiaryRewardEventHandler);
            subUI.AddEventListener(QQPlayerLevelRewardEvent, QQPlayerLevelRewardEventHandler);
        }

        private void QQNewHandDrawEventHandler(BubbleEventBase b)
        {
            if (b == null)
            {
                return;
            }
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_BJ_NEW_HAND_DRAW_FORQQ, null);
        }

        private void QQDiaryRewardEventHandler(BubbleEventBase b)
        {
            if (b == null)
            {
                return;
            }
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_BJ_NEW_EVERYDAY_FORQQ, null);
        }

        /// <summary>
        /// Unlike the other two handlers, the level reward passes the event's VarStore on as the
        /// message payload, and it sends only when that data is present.
        /// </summary>
        private void QQPlayerLevelRewardEventHandler(BubbleEventBase b)
        {
            if (b == null)
            {
                return;
            }
            var b2 = b as BubbleEvent;
            if (b2 != null && b2.data != null)
            {
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_BJ_LEVEL_DRAW_FORQQ, b2.data);
            }
        }

        /// <summary>
        /// Ignores the passed VarStore and rebuilds the menu and starting tab on each show.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            OnShowMenu();
        }

        private void OnShowMenu()
        {
            var isShowFirstChargeRedPoint = false;
            API.RedPoint.GetRedResult(RedPointType.QQDT_Noob, ref isShowFirstChargeRedPoint);
            var isShowDiaryGiftRedPoint = false;
            API.RedPoint.GetRedResult(RedPointType.QQDT_DiaryGift, ref isShowDiaryGiftRedPoint);
            var isShowPlayerLvUpGiftRedPoint = false;
            API.RedPoint.GetRedResult(RedPointType.QQDT_UpgradeGift, ref isShowPlayerLvUpGiftRedPoint);

            // The starting tab follows a fixed priority of first charge, then daily gift, then
            // level gift, taking the first one whose red point is set; with none set it stays on
            // first charge. With only the daily and level red points set, daily gift is chosen.
            var tabIndex = SubPanelEnum.FirstCharge;
            if (isShowFirstChargeRedPoint)
            {
                tabIndex = SubPanelEnum.FirstCharge;
            }else if (isShowDiaryGiftRedPoint)
            {
                tabIndex = SubPanelEnum.DiaryGift;
            }else if (isShowPlayerLvUpGiftRedPoint)
            {
                tabIndex = SubPanelEnum.PlayerLv;
            }
            TabIndex = tabIndex;
            // Each menu entry carries its index, localized title, red-point type and whether it is
            // the starting tab, so the menu marks the same tab that TabIndex just opened.
            List<QMenuScrollData> menuData = new List<QMenuScrollData>();
            menuData.Add(new QMenuScrollData(0, API.Text.GetUIString(API.StringHelper.StringBuilder("UI_WMenu_0")), RedPointType.QQDT_Noob, tabIndex == SubPanelEnum.FirstCharge));
            menuData.Add(new QMenuScrollData(1, API.Text.GetUIString(API.StringHelper.StringBuilder("UI_WMenu_1")), RedPointType.QQDT_DiaryGift, tabIndex == SubPanelEnum.DiaryGift));
            menuData.Add(new QMenuScrollData(2, API.Text.GetUIString(API.StringHelper.StringBuilder("UI_WMenu_2")), RedPointType.QQDT_UpgradeGift, tabIndex == SubPanelEnum.PlayerLv));
            mMenuScroll.SetCellClass<QQWelfareMenuScroll>();
            // Existing cells are cleared before each refill, since every show builds the same
            // three entries again.
            mMenuScroll.ClearCells(false);
            mMenuScroll.SetObjectsToFill(new ArrayList(menuData));
            mMenuScroll.RefreshCells();
        }

        /// <summary>
        /// ToggleIndex is cast straight to SubPanelEnum, so toggle order must match the enum's
        /// values 0 to 2.
        /// </summary>
        private void OnMenuToggleGroupChanged(CToggle toggle)
        {
            TabIndex = (SubPanelEnum)toggle.ToggleIndex;
        }

        private void OnActivityMenu(BubbleEventBase bEvent)
        {
            BubbleEvent bEvent2 = bEvent as BubbleEvent;
            if (bEvent2 != null && bEvent2.data != null)
            {
                var scrollData = bEvent2.data.GetObject(0) as QMenuScrollData;
                OnSelectMenu(scrollData);
            }
        }

        /// <summary>
        /// Shows the sub-panel whose enum value equals the entry's Index and hides the rest,
        /// calling Open on every registered sub-panel in the loop; a null entry does nothing.
        /// </summary>
        private void OnSelectMenu(QMenuScrollData scrollData)
        {
            if (scrollData == null)
            {
                return;
            }
            foreach (var data in mSubUIDic)
            {
                data.Value.gameObject.SetActive((int)data.Key == scrollData.Index);
                data.Value.Open(null);
            }
        }

        /// <summary>
        /// Empties and drops the dictionary, removes the toggle listener, and clears the menu
        /// scroll's cells and listeners before base cleanup.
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
            if (mMenuScroll != null)
            {
                mMenuScroll.ClearCells(false);
                mMenuScroll.RemoveEventListeners();
                mMenuScroll = null;
            }
            base.OnDestroy();
        }

        private void OnCloseBtnClick()
        {
            DispatchEvent(new UIEvent(ClosePanelEvent, null));
        }
    }
}
