/*
 * Drives the combat-power boost panel. It shows the player's total fight value against a maximum
 * as a number, a slider, a percentage and up to five stars, and lists one boost entry per
 * category. Data comes from ForceIncreaseDataService.GetFight through UpdateShow, which runs when
 * the panel is shown and again when the boost-way sub-panel is closed. Each list cell bubbles a
 * click event carrying its own data object. The panel catches ON_CLICK_INCREASEITEM to fill and
 * open the boost-way sub-panel, and ON_CLICK_PROMO_WAY_ITEM to jump to the panel or scene that way
 * points to. The cells and the panel share these two event IDs, so they must stay in step.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using UnityEngine.UI.Extends;
using Civilization.Core.Var;
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.GameLogic.Service;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Manager;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Every widget field stays null until OnStart has bound it, so UpdateShow must not be reached
    /// before OnStart. OnDestroy unhooks what OnStart hooked.
    /// </summary>
    public class ForceIncreasePanel : IPanel
    {
        /// <summary>
        /// Must equal the ID that ForceIncreaseCell.OnClick dispatches, because the listener on
        /// mLVScroll is registered under this ID.
        /// </summary>
        public const int ON_CLICK_INCREASEITEM = 1001;              // 快速提升点击事件ID
        /// <summary>
        /// Must equal the ID that PromoWayCell.OnClick dispatches, because the listener on
        /// mPromoWayScroll is registered under this ID.
        /// </summary>
        public const int ON_CLICK_PROMO_WAY_ITEM = 1002;            // 快速提升提升道路点击事件ID
        private CImage mHeadIcon;                                   // 玩家头像
        private CImage mHeadFrame;                                  // 玩家头像框
        private CText mIncreaseTitle;
        private NumText numText;                                    // 战力text
        private Button mClose;                                      // 关闭按钮
        private Slider mSlider;                                     // 战力总比进度条
        private CText mSliderText;                                  // 战力总比进度条的文本显示
        private LoopVerticalScrollRect mLVScroll;                   // 滚动列表
        private Button mIncreaseWayClose;                           // 关闭提升道路面板
        private GameObject mIncreaseWayGo;                          // 提升道路面板的根节点
        private LoopVerticalScrollRect mPromoWayScroll;             // 提升道路滚动列表
        /// <summary>
        /// Holds five star objects, star0 to star4, filled in OnStart. UpdateShow indexes all five,
        /// so every one of these children must exist.
        /// </summary>
        private List<GameObject> stars = new List<GameObject>();

        // 快速提升面板-构造方法
        public ForceIncreasePanel() : base("ForceIncreasePanel", true)
        {
        }

        public override void OnStart()
        {
            //加载星级
            for (int i = 0; i < 5; i++)
            {
                stars.Add(GetChild("RightTopArea/stars/star" + i));
            }
            mLVScroll = GetChild<LoopVerticalScrollRect>("Scroll");
            // The list builds a ForceIncreaseCell for each object given to SetObjectsToFill. Click
            // events bubbled from those cells reach the listener added on the next line.
            mLVScroll.SetCellClass<ForceIncreaseCell>();
            mLVScroll.AddEventListener(ON_CLICK_INCREASEITEM, OnClickIncreaseItem);

            mSlider = GetChild<Slider>("RightTopArea/Slider");
            mSliderText = GetChild<CText>("RightTopArea/Slider/txtNum");
            numText = GetChild<NumText>("RightTopArea/txtBattleAbility/txtNum");

            mClose = GetChild<Button>("btnClose");
            mClose.onClick.AddListener(OnClosePanel);

            // This is the boost-way sub-panel root. OnClickIncreaseItem activates it and
            // OnCloseIncreaseWay hides it again.
            mIncreaseWayGo = GetChild("IncreaseWay");
            mPromoWayScroll = GetChild<LoopVerticalScrollRect>("IncreaseWay/Scroll");
            mPromoWayScroll.SetCellClass<PromoWayCell>();
            mPromoWayScroll.AddEventListener(ON_CLICK_PROMO_WAY_ITEM, OnClickPromoWayItem);
            mIncreaseWayClose = GetChild<Button>("IncreaseWay/btnClose");
            mIncreaseWayClose.onClick.AddListener(OnCloseIncreaseWay);

            mHeadIcon = GetChild<CImage>("RightTopArea/PlayerHead/imgHeadBg/HeadIcon");
            mHeadFrame = GetChild<CImage>("RightTopArea/PlayerHead/imgHeadKuang");
            mIncreaseTitle = GetChild<CText>("IncreaseWay/Frame/Title");
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();
            // The query is skipped when the data service is not running. In that case UpdateShow
            // below also leaves the stats and list unchanged.
            if(API.DataService.StateRunning<ForceIncreaseDataService>())
            {
                API.DataService.Get<ForceIncreaseDataService>().QueryFreeTalentState();
            }
            API.UITools.SetPortrait(mHeadIcon, API.Role.RoleIconID);
            API.UITools.SetHeadFrame(mHeadFrame, API.Role.HeadFrame, 170f);
            UpdateShow();
        }

        void OnClosePanel()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        void OnCloseIncreaseWay()
        {
            // The main view is refreshed from GetFight before the sub-panel hides, so the player
            // returns to current values.
            UpdateShow();
            mIncreaseWayGo.SetActive(false);
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Unhooks the listeners added in OnStart before base teardown. Each null check covers a
        /// widget that was never bound.
        /// </summary>
        public override void OnDestroy()
        {
            if (mClose != null)
            {
                mClose.onClick.RemoveListener(OnClosePanel);
            }

            if(stars != null)
            {
                stars.Clear();
                stars = null;
            }
            //快速提升滚动列表脚本
            if (mLVScroll != null)
            {
                mLVScroll.RemoveEventListener(ON_CLICK_INCREASEITEM, OnClickIncreaseItem);
                mLVScroll = null;
            }
            //提升道路滚动列表脚本
            if (mPromoWayScroll != null)
            {
                mPromoWayScroll.RemoveEventListener(ON_CLICK_PROMO_WAY_ITEM, OnClickPromoWayItem);
                mPromoWayScroll = null;
            }
            if(mIncreaseWayClose != null)
            {
                mIncreaseWayClose.onClick.RemoveListener(OnCloseIncreaseWay);
                mIncreaseWayClose = null;
            }
            base.OnDestroy();
        }

        // 点击提升项，打开相应提升项的提升指引道路
        private void OnClickIncreaseItem(BubbleEventBase bEvent)
        {
            // Only a BubbleEvent carries the VarStore payload, so other event types are ignored.
            var eventBase = bEvent as BubbleEvent;
            if(eventBase != null)
            {
                // Slot 0 holds the object that ForceIncreaseCell.OnClick stored. Any other type
                // leaves the sub-panel closed.
                var foIncData = eventBase.data.GetObject(0) as FoIncData;
                if(foIncData != null)
                {
                    mIncreaseWayGo.SetActive(true);
                    // The title is the localized entry description followed by the localized
                    // UI_ForceInc_06 text.
                    mIncreaseTitle.text = API.Text.GetUIString(foIncData.desc) + API.Text.GetUIString("UI_ForceInc_06");
                    // Cells are cleared before refilling so that ways from a previously opened
                    // category do not remain. promoWay is copied into a new ArrayList for
                    // SetObjectsToFill.
                    mPromoWayScroll.ClearCells(false);
                    mPromoWayScroll.SetObjectsToFill(new ArrayList(foIncData.promoWay));
                }
            }
        }

        // 点击
        private void OnClickPromoWayItem(BubbleEventBase bEvent)
        {
            var eventBase = bEvent as BubbleEvent;
            if(eventBase == null)
            {
                return;
            }
            var data = eventBase.data.GetObject(0) as PromoWayData;
            if(data != null)
            {
                // Each boost way maps to one destination. A way value with no case here does
                // nothing when clicked.
                switch(data.promoWay)
                {
                    // 竞技场
                    case ForceIncreasePanelService.PromoWayEnum.Arena:
                        {
                            VarStore varStore = VarStore.CreateVarStore();
                            varStore.AddObject(new CDialogDataFromOuter(20001, "UI_ShopAthletics_Title", null));
                            API.UIService.Open<CDialogPanelService>(varStore);
                        }
                        break;
                    // 兑换商店
                    case ForceIncreasePanelService.PromoWayEnum.ExchangeShop:
                        {
                            VarStore varStore = VarStore.CreateVarStore();
                            varStore.AddInt(7);
                            API.UIService.Open<WelfarePanelService>(varStore);
                        }
                        break;
                    // 国家商店
                    case ForceIncreasePanelService.PromoWayEnum.CountryShop:
                        {
                            // The country shop opens only when GuildState is at least 2. Below
                            // that, a localized message box is shown and the player stays on this
                            // panel.
                            if(API.Role.GuildState >= 2)
                            {
                                API.UIService.Open<CountryShopPanelService>();
                            }
                            else
                            {
                                string msg = API.Text.GetUIString("CountryShopPanel011");
                                API.CommonUI.ShowMsgBox(msg, MessageBoxType.OK, null, null, null, null, string.Empty, string.Empty, string.Empty);
                            }
                        }
                        break;
                    // 武将卡片-装备获取
                    case ForceIncreasePanelService.PromoWayEnum.HeroCardsPanel_Item:
                        {
                            VarStore varStore = VarStore.CreateVarStore();
                            varStore.AddInt(0);
                            varStore.AddInt(4);
                            API.UIService.Open<HeroCardsPanelService>(varStore);
                        }
                        break;
                    // 武将卡片
                    case ForceIncreasePanelService.PromoWayEnum.HeroCardsPanel:
                        API.UIService.Open<HeroCardsPanelService>();
                        break;

                        // 我的主城--前往区域-特产资源
                    case ForceIncreasePanelService.PromoWayEnum.SpecialRes:                        
                        {
                            // CloseUI runs first, so the hero and army panels and this panel
                            // itself are shut before the research panel opens.
                            CloseUI();
                            VarStore varStore = VarStore.CreateVarStore();
                            varStore.AddInt(3);
                            API.UIService.Open<ResearchPanelService>(varStore);
                        }
                        break;
                    // 兵营--征兵
                    case ForceIncreasePanelService.PromoWayEnum.PubRecruit:
                        // MainCityDataService is started on demand before the recruit panel opens,
                        // so that panel always finds it running.
                        if(!API.DataService.StateRunning<MainCityDataService>())
                        {
                            API.DataService.Open<MainCityDataService>();
                        }
                        API.UIService.Open<PubRecruitPanelService>();
                        break;
                    // 我的主城--前往区域-训练区
                    case ForceIncreasePanelService.PromoWayEnum.Train:
                        // The training panel opens before CloseUI runs. CloseUI never closes
                        // TrainGeneralPanelService, so the training panel stays open.
                        API.UIService.Open<TrainGeneralPanelService>();
                        CloseUI();
                        break;
                    // 地图--地图宝箱
                    case ForceIncreasePanelService.PromoWayEnum.MapTreasure:
                        // Outside the main scene, this jumps to the world scene at the player's
                        // main city position. The panels are closed afterwards in either case.
                        if(API.Scene.CurSceneType != SceneManager.SceneType.MainScene)
                        {
                            API.CommonUI.GotoWorldScene(API.Role.MainCityPos.x, API.Role.MainCityPos.y);
                        }
                        CloseUI();
                        break;
                    // 成长奖励
                    case ForceIncreasePanelService.PromoWayEnum.GrowthReward:
                        API.UIService.Open<GrowthRewardPanelService>();
                        break;
                    // 运营活动
                    case ForceIncreasePanelService.PromoWayEnum.OperaActivity:
                        API.UIService.Open<OperationActivityService>();
                        break;
                    // 地图
                    case ForceIncreasePanelService.PromoWayEnum.Map:
                        {
                            // This does the same as MapTreasure, except that the panels are closed
                            // before the scene jump instead of after it.
                            CloseUI();
                            if(API.Scene.CurSceneType != SceneManager.SceneType.MainScene)
                            {
                                API.CommonUI.GotoWorldScene(API.Role.MainCityPos.x, API.Role.MainCityPos.y);
                            }
                        }
                        break;

                    // 地图--安排士兵
                    case ForceIncreasePanelService.PromoWayEnum.MapSoldier:
                        CloseUI();
                        VarStore researchStore = VarStore.CreateVarStore();
                        researchStore.AddInt(4);
                        API.UIService.Open<ResearchPanelService>(researchStore);
                        break;
                }
            }
        }

        /// <summary>
        /// Closes each listed panel that is running, ForceIncreasePanelService included, so a way
        /// that leads elsewhere leaves none of them open. Panels that are not running are skipped.
        /// </summary>
        private void CloseUI()
        {
            if(API.UIService.StateRunning<HeroSoldierInfoPanelService>())
            {
                API.UIService.Close<HeroSoldierInfoPanelService>();
            }
            if(API.UIService.StateRunning<HeroCardAdvancePanelService>())
            {
                API.UIService.Close<HeroCardAdvancePanelService>();
            }
            if(API.UIService.StateRunning<HeroCardsPanelService>())
            {
                API.UIService.Close<HeroCardsPanelService>();
            }
            if(API.UIService.StateRunning<HeroCardsPanelService>())
            {
                API.UIService.Close<HeroCardsPanelService>();
            }
            if(API.UIService.StateRunning<HeroCardInfoPanelService>())
            {
                API.UIService.Close<HeroCardInfoPanelService>();
            }
            if(API.UIService.StateRunning<AcquiringWayPanelService>())
            {
                API.UIService.Close<AcquiringWayPanelService>();
            }
            if(API.UIService.StateRunning<ArmyPanelService>())
            {
                API.UIService.Close<ArmyPanelService>();
            }
            if(API.UIService.StateRunning<FormationService>())
            {
                API.UIService.Close<FormationService>();
            }
            if (API.UIService.StateRunning<ForceIncreasePanelService>())
            {
                API.UIService.Close<ForceIncreasePanelService>();
            }
        }

        /// <summary>
        /// This is the public refresh entry. GetFight returns the total and fills maxFight and
        /// foIncDataList through ref. Nothing changes when ForceIncreaseDataService is not running.
        /// </summary>
        public void UpdateShow()
        {
            if(API.DataService.StateRunning<ForceIncreaseDataService>())
            {
                float maxFight = 0;
                List<FoIncData> foIncDataList = null;
                var totalFight = API.DataService.Get<ForceIncreaseDataService>().GetFight(ref maxFight, ref foIncDataList);
                UpdateShow(totalFight, maxFight, foIncDataList);
            }
        }

        // 更新界面
        private void UpdateShow(float totalFight, float maxFight, List<FoIncData> foIncDataList)
        {
            // The shown number is floored, so 12345.8 displays as 12345, while the slider gets the
            // unrounded total.
            numText.Num = Mathf.FloorToInt(totalFight);
            mSlider.minValue = 0;
            mSlider.maxValue = maxFight;
            mSlider.value = totalFight;
            // The ratio is capped at 1. For example, a total of 6500 against a max of 10000 gives
            // 0.65, and a total above the max still counts as 1.
            var value = totalFight / maxFight;
            value = value > 1 ? 1 : value;

            for (int i = 0; i < 5; i++)
            {
                // Star 0 is always lit, and star i lights when floor(value*5) reaches i+1. For
                // value 0.65, floor(3.25) = 3 lights stars 0, 1 and 2. Only a value of 1 lights
                // all five.
                stars[i].SetActive(i == 0 || Mathf.FloorToInt(value * 5) >= i + 1);
            }
            // The percentage keeps two decimals, so 0.65 becomes 65.00 before being inserted into
            // the UI_ForceInc_03 string.
            mSliderText.text = API.Text.GetUIString("UI_ForceInc_03", (value * 100).ToString("f2"));
            mLVScroll.ClearCells(false);
            // Old cells are cleared before the list is refilled with the entries just returned by
            // GetFight.
            mLVScroll.SetObjectsToFill(new ArrayList(foIncDataList));
        }
    }


    /// <summary>
    /// 快速提升UItem
    /// </summary>
    public class ForceIncreaseCell : ScrollCellBase
    {
        private Button mPromBtn;
        private CText mSliderText;
        private Slider mSlider;
        private CText mTxtTitle;
        private List<GameObject> stars = new List<GameObject>();

        /// <summary>
        /// Binds the widgets and hooks BtnGo. The children stars/star0 to stars/star4 must exist
        /// because SetData sets all five.
        /// </summary>
        public override void Init()
        {
            mSliderText = GetChild<CText>("Slider/txtNum");
            mSlider = GetChild<Slider>("Slider");
            mTxtTitle = GetChild<CText>("txtTitle");
            mPromBtn = GetChild<Button>("BtnGo");
            mPromBtn.onClick.AddListener(OnClick);

            for (int i = 0; i < 5; i++)
            {
                stars.Add(GetChild("stars/star" + i));
            }
        }

        /// <summary>
        /// Bubbles the cell's data object up through the scroll list.
        /// ForceIncreasePanel.OnClickIncreaseItem reads it back from slot 0.
        /// </summary>
        void OnClick()
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddObject(m_data);
            DispatchEvent(new BubbleEvent(ForceIncreasePanel.ON_CLICK_INCREASEITEM, varStore));
        }

        public override void Destroy()
        {
            if(stars != null)
            {
                stars.Clear();
                stars = null;
            }
            if(mPromBtn != null)
            {
                mPromBtn.onClick.RemoveListener(OnClick);
            }
        }

        // 设置数据
        public override void SetData(object value)
        {
            base.SetData(value);
            var foIncData = value as FoIncData;

            // The current value is cast to int but the max is printed unchanged, so 1234.7 of 5000
            // reads 1234/5000.
            mSliderText.text =  (int)foIncData.currentValue + "/" + foIncData.maxValue;
            mSlider.minValue = 0;
            mSlider.maxValue = foIncData.maxValue;
            mSlider.value = foIncData.currentValue;
            mTxtTitle.text = API.Text.GetUIString(foIncData.desc);
            // This uses the panel's star rule. The ratio is not capped, but any ratio of 1 or more
            // already lights all five. For example, 0.4 gives floor(2) = 2 and lights stars 0 and
            // 1.
            var ratio = foIncData.currentValue / foIncData.maxValue;
            for (int i = 0; i < 5; i++)
            {
                stars[i].SetActive(i == 0 || Mathf.FloorToInt(ratio * 5) >= i + 1);
            }
        }
    }

    // 提升道路
    public class PromoWayCell : ScrollCellBase
    {
        private Button mPromBtn;
        private CText mTxtTitle;

        public override void Init()
        {
            mTxtTitle = GetChild<CText>("Title");
            mPromBtn = GetChild<Button>("BtnGo");
            mPromBtn.onClick.AddListener(OnClick);
        }

        /// <summary>
        /// Bubbles this cell's PromoWayData so that OnClickPromoWayItem can switch on its promoWay.
        /// </summary>
        void OnClick()
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddObject(m_data);
            DispatchEvent(new BubbleEvent(ForceIncreasePanel.ON_CLICK_PROMO_WAY_ITEM, varStore));
        }

        public override void Destroy()
        {
            if(mPromBtn != null)
            {
                mPromBtn.onClick.RemoveListener(OnClick);
            }
        }

        // 设置数据
        public override void SetData(object value)
        {
            base.SetData(value);
            var promoWayData = value as PromoWayData;
            // Only the localized description is shown. The destination is chosen by the panel when
            // the cell is clicked.
            mTxtTitle.text = API.Text.GetUIString(promoWayData.desc);
        }
    }
}
