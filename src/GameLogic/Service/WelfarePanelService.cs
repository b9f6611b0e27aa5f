/*
 * Drives the welfare panel: it shows the panel, routes its UI events to handlers, and exchanges
 * messages with the server over the login-reward custom message channel. When the panel reports it
 * has shown, four data requests go out. Each reply is parsed in OnServerCustomLoginReward into the
 * shared WelfarePanelParams and triggers DelaySetChooseToggleIndex, which rebuilds the side menu
 * and selects a page. Purchase buttons pass payment config entries to the SDK pay call, and claim
 * buttons send award requests whose replies update entry states and redraw the visible page. Start
 * attaches listeners only if Create has already produced the panel, and Stop detaches the same set
 * Start attached.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Launch.Utils;
using System.Collections.Generic;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Lives between Create and Destroy; the panel reference, the params object and the chosen page
    /// are the state that every handler below shares.
    /// </summary>
    public class WelfarePanelService : BaseService
    {
        /// <summary>
        /// Pages the welfare panel can be opened on, numbered as WelfarePanel.SubPanel.
        /// </summary>
        public enum PanelType
        {
            PanelType_HeroActivation = WelfarePanel.SubPanel.HeroWelfare,
        }

        /// <summary>
        /// Shown in Create and destroyed in Destroy; every listener call and redraw checks it for
        /// null first.
        /// </summary>
        WelfarePanel mWelfarePanel;
        /// <summary>
        /// Server data for all pages, created lazily by whichever data reply arrives first (never
        /// by Start) and cleared in Destroy.
        /// </summary>
        WelfarePanelParams mWelfarePanelParams;
        /// <summary>
        /// Page asked for by Start or by the user; None means no choice yet, and
        /// DelaySetChooseToggleIndex then fills it from GetFirstSubPanel. FreshToggleUI compares
        /// replies against it to decide whether the visible page needs a redraw.
        /// </summary>
        WelfarePanel.SubPanel mChooseToggleIndex = WelfarePanel.SubPanel.None;
        /// <summary>
        /// Keys looked up in the payment config by OnFoundationBuy and OnInvestBuy; a key missing
        /// from the config means the buy click does nothing.
        /// </summary>
        public const string FoundationOrderIndex = "GrowingCard";
        public const string InvestOneOrderIndex = "Invest68Card";
        public const string InvestTwoOrderIndex = "Invest158Card";
        private int requestnum;
        /// <summary>
        /// Optional item ID taken from slot 1 of Start's VarStore and forwarded with the params
        /// whenever a page is chosen; Stop does not reset it, so Reset keeps the previous value.
        /// </summary>
        string mItemID = string.Empty;

        public WelfarePanelService()
        {

        }

        /// <summary>
        /// Showing the panel here, before Start runs, is what allows Start to attach its event
        /// listeners.
        /// </summary>
        public override bool Create()
        {
            if (base.Create())
            {
                mWelfarePanel = Helper.GUI.ShowPanel<WelfarePanel>(null);
                return true;
            }
            return base.Create();
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // Slot 0 is the initial page as an int cast to SubPanel; slot 1, when present, is
                // the item ID. Without a VarStore, the page stays as it was (None after Stop) and
                // mItemID keeps its old value.
                if (varStore != null) {
                    mChooseToggleIndex = (WelfarePanel.SubPanel)varStore.GetInt(0);
                    if(varStore.GetCount() > 1) {
                        mItemID = varStore.GetString(1);
                    }
                }
                // Every data reply, claim reply and refresh notice comes through this one
                // callback, so Stop must unregister the same delegate.
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_LOGIN_REWARD, OnServerCustomLoginReward);// 登录奖励
                // Listeners are attached only when Create already produced the panel; if Start
                // runs first, no UI event reaches this service.
                if (mWelfarePanel != null)
                {
                    mWelfarePanel.AddEventListener(WelfarePanel.ChooseWelfareSubPanelEvent, ChooseSubPanel);
                    mWelfarePanel.AddEventListener(WelfarePanel.ClosePanelEvent, OnClosePanel);
                    mWelfarePanel.AddEventListener(WelfarePanel.OnWelfarePanelNextFrameShow, OnPanelShow);

                    mWelfarePanel.AddEventListener(WelfarePanel.FirstChargeGetReward, OnFirstChargeGetReward);
                    mWelfarePanel.AddEventListener(WelfarePanel.FirstChargeGoTo, OnFirstChargeGoTo);

                    mWelfarePanel.AddEventListener(WelfarePanel.OnFoundationBuyEvent, OnFoundationBuy);
                    mWelfarePanel.AddEventListener(20001, GetRewardBtnClick);//领取活动奖励
                    mWelfarePanel.AddEventListener(WelfarePanel.OnInvestBuyEvent, OnInvestBuy);
                    mWelfarePanel.AddEventListener(WelfarePanel.OnClickHeroBtn, OnClickHero);
                    mWelfarePanel.AddEventListener(20002, ActivityAwardLoopScrollItemClick);
                }
                return true;
            }
            return base.Start(varStore);
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // Clearing the choice makes the next menu build pick its start page from
                // GetFirstSubPanel again.
                mChooseToggleIndex = WelfarePanel.SubPanel.None;
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_LOGIN_REWARD, OnServerCustomLoginReward);// 登录奖励
                // Keep this list in step with Start so that every listener attached there is
                // detached here.
                if (mWelfarePanel != null)
                {
                    mWelfarePanel.RemoveEventListener(WelfarePanel.ChooseWelfareSubPanelEvent, ChooseSubPanel);
                    mWelfarePanel.RemoveEventListener(WelfarePanel.ClosePanelEvent, OnClosePanel);
                    mWelfarePanel.RemoveEventListener(WelfarePanel.OnWelfarePanelNextFrameShow, OnPanelShow);

                    mWelfarePanel.RemoveEventListener(WelfarePanel.FirstChargeGetReward, OnFirstChargeGetReward);
                    mWelfarePanel.RemoveEventListener(WelfarePanel.FirstChargeGoTo, OnFirstChargeGoTo);

                    mWelfarePanel.RemoveEventListener(WelfarePanel.OnFoundationBuyEvent, OnFoundationBuy);
                    mWelfarePanel.RemoveEventListener(20001, GetRewardBtnClick);//领取活动奖励
                    mWelfarePanel.RemoveEventListener(WelfarePanel.OnInvestBuyEvent, OnInvestBuy);
                    mWelfarePanel.RemoveEventListener(WelfarePanel.OnClickHeroBtn, OnClickHero);
                    mWelfarePanel.RemoveEventListener(20002, ActivityAwardLoopScrollItemClick);
                }
                return true;
            }
            return base.Stop();
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                // Restarts without a VarStore, so the page choice returns to None while mItemID
                // and any cached params are kept.
                Stop();
                Start();
                return true;
            }
            return base.Reset();
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                // After this, a later Create starts without cached server data; the lists are
                // rebuilt only when new replies arrive.
                if (mWelfarePanel != null)
                {
                    Helper.GUI.DestroyPanel<WelfarePanel>();
                    mWelfarePanel = null;
                }
                if (mWelfarePanelParams != null)
                {
                    mWelfarePanelParams.Clear();
                    mWelfarePanelParams = null;
                }
                return true;
            }
            return base.Destroy();
        }

        #region 开本侍英雄
        /// <summary>
        /// Event slot 0 carries an AwardItemData. Only hero items whose hero config entry is also a
        /// hero ware item open the hero card panel, and the VarStore sent holds the built General
        /// followed by the int 3, the same layout OnClickHero uses.
        /// </summary>
        private void ActivityAwardLoopScrollItemClick(BubbleEventBase bEvent) {
            BubbleEvent bubbleEvent = bEvent as BubbleEvent;
            if(bubbleEvent != null && bubbleEvent.data != null) {
                AwardItemData data = bubbleEvent.data.GetObject(0) as AwardItemData;
                if(data != null) {
                    if (data.itemType == ItemType.Hero) {
                        HeroSerializer heroSerializer = API.Serial.GetSerializer<HeroSerializer>();
                        if (heroSerializer != null) {
                            HeroInfo heroInfo = heroSerializer.GetHeroInfoByHeroId(data.ItemID);
                            if (heroInfo != null && heroInfo.ItemType == WareItemType.Hero) {
                                var general = new ServerData.General(heroInfo, true,1,0);
                                VarStore varStore = VarStore.CreateVarStore();
                                varStore.AddObject(general);
                                varStore.AddInt(3);
                                API.UIService.Open<NewHeroCardInfoPanelSvr>(varStore);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Opens the same hero card panel, but the hero ID comes as a string in event slot 0 and
        /// there is no ware type check.
        /// </summary>
        private void OnClickHero(BubbleEventBase bEvent) {
            BubbleEvent bubbleEvent = bEvent as BubbleEvent;
            HeroSerializer heroSerializer = API.Serial.GetSerializer<HeroSerializer>();
            if (heroSerializer != null && bubbleEvent != null && bubbleEvent.data != null) {
                string heroId = bubbleEvent.data.GetString(0);
                HeroInfo heroInfo = heroSerializer.GetHeroInfoByHeroId(heroId);
                if(heroInfo != null) {
                    var general = new ServerData.General(heroInfo, true, 1, 0);
                    VarStore varStore = VarStore.CreateVarStore();
                    varStore.AddObject(general);
                    varStore.AddInt(3);
                    API.UIService.Open<NewHeroCardInfoPanelSvr>(varStore);
                }
            }
        }
        #endregion

        #region 投资计划
        /// <summary>
        /// Event slot 0 holds the WelfareType. Only Invest1 and Invest2 map to an order key, and
        /// payment starts only if the payment config returns an entry for that key; the entry's ID
        /// and name are logged as a warning before paying.
        /// </summary>
        private void OnInvestBuy(BubbleEventBase bEvent) {
            BubbleEvent bubbleEvent = bEvent as BubbleEvent;
            if(bubbleEvent != null && bubbleEvent.data != null) {
                WelfareType welfareType = (WelfareType)bubbleEvent.data.GetInt(0);
                string ID = string.Empty;
                // 1:68， 2:158
                if(welfareType == WelfareType.Invest1) {
                    ID = InvestOneOrderIndex;
                } else if(welfareType == WelfareType.Invest2) {
                    ID = InvestTwoOrderIndex;
                }
                PaymentConfigData data = Helper.shopHelper.GetPaymentConfigData(ID);
                if (data != null) {
                    LogHelper.LogWarning(data.ID + "   " + data.Name);
                    Helper.Sdk.Gamepay.Pay(data);
                }
            }
        }
        #endregion

        #region 成长礼包--领取

        /// <summary>
        /// 成长礼包--领取
        /// </summary>
        /// <param name="bEvent"></param>
        private void GetRewardBtnClick(BubbleEventBase bEvent) {
            // Sends the sub-code and the ID from event slot 0, the same two-int layout
            // OnFirstChargeGetReward uses; the reply comes back to OnServerCustomLoginReward under
            // the GET_AWARD sub-code.
            BubbleEvent bubbleEvent = bEvent as BubbleEvent;
            if (bubbleEvent != null && bubbleEvent.data != null) {
                int ID = bubbleEvent.data.GetInt(0);
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt((int)CS_CUSTOM_FUN.CS_CUSTOM_FIRSTCHARGE_GET_AWARD); // 首充领取
                varStore.AddInt(ID);
                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_LOGIN_REWARD, varStore);
            }
        }
        #endregion

        #region 超值基金
        private void OnFoundationBuy(BubbleEventBase bEvent) {
            // Buys through the payment config entry stored under FoundationOrderIndex; if the
            // config has no such entry, the click is ignored.
            PaymentConfigData data = Helper.shopHelper.GetPaymentConfigData(FoundationOrderIndex);
            if(data != null) {
                LogHelper.LogWarning(data.ID + "   " + data.Name);
                Helper.Sdk.Gamepay.Pay(data);
            }
        }
        #endregion

        #region 首充有礼
        /// <summary>
        /// 首充--领取
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnFirstChargeGetReward(BubbleEventBase bEvent) {
            // The request carries the sub-code and the reward ID. The reply's GET_AWARD case finds
            // that ID in the list for its type and updates the entry's state.
            BubbleEvent bubbleEvent = bEvent as BubbleEvent;
            if (bubbleEvent != null && bubbleEvent.data != null) {
                int ID = bubbleEvent.data.GetInt(0);
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt((int)CS_CUSTOM_FUN.CS_CUSTOM_FIRSTCHARGE_GET_AWARD); // 首充领取
                varStore.AddInt(ID);
                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_LOGIN_REWARD, varStore);
            }
        }
        /// <summary>
        /// 首充--前往充值
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnFirstChargeGoTo(BubbleEventBase bEvent) {
            // The shop opens only when the game config string OpenPayPanel is exactly "1", the
            // same check that gates the paid pages in the menu.
            if (API.Text.GetGameConfigString("OpenPayPanel") == "1") {
                API.UIService.Open<ShopPanelService>();
            }
        }
        #endregion
        private void OnClosePanel(BubbleEventBase bEvent) {
            // Closes through the UI service by this service's type instead of hiding the panel
            // directly.
            API.UIService.Close<WelfarePanelService>();
        }

        /// <summary>
        /// Event slot 0 is the chosen page. Storing it in mChooseToggleIndex makes later menu
        /// rebuilds and FreshToggleUI keep this page. The panel receives the params, which are
        /// still null if no data reply has arrived yet, plus mItemID.
        /// </summary>
        private void ChooseSubPanel(BubbleEventBase bEvent) {
            BubbleEvent bubbleEvent = bEvent as BubbleEvent;
            
            if (bubbleEvent != null) {
                if(bubbleEvent.data != null) {
                    mChooseToggleIndex = (WelfarePanel.SubPanel)bubbleEvent.data.GetInt(0);
                    if(mWelfarePanel != null) {
                        VarStore varStore = VarStore.CreateVarStore();
                        varStore.AddObject(mWelfarePanelParams);
                        varStore.AddString(mItemID);
                        mWelfarePanel.ChooseSubPanel(mChooseToggleIndex, varStore);
                    }
                }
            }
        }
        /// <summary>
        /// 打开活动界面的时候，获取首冲礼包数据
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnPanelShow(BubbleEventBase bEvent) {
            // Each request carries only its sub-code. Every reply rebuilds the menu separately, so
            // the menu can be built up to four times; the first-charge and growth-pack entries
            // stay out of it until their data has arrived.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)CS_CUSTOM_FUN.CS_CUSTOM_FIRSTCHARGE_REWARD_DATA);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_LOGIN_REWARD, varStore);

            varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)CS_CUSTOM_FUN.CS_CUSTOM_WEEK_AWARD_);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_LOGIN_REWARD, varStore);

            varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)CS_CUSTOM_FUN.CS_CUSTOM_MONTH_AWARD_);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_LOGIN_REWARD, varStore);

            varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)CS_CUSTOM_FUN.CS_CUSTOM_SUPER_WELFARE_DATA);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_LOGIN_REWARD, varStore);
        }

        /// <summary>
        /// Rebuilds the whole side menu in a fixed order from the current params and config, then
        /// selects a page. It runs after every data reply.
        /// </summary>
        private void DelaySetChooseToggleIndex(VarStore var) {
            List<WelfareIndex> structList = new List<WelfareIndex>();
            WelfareIndex menuStruct = new WelfareIndex();
            if (mWelfarePanelParams != null) {
                // The first-charge entry is listed when paid pages are enabled and any
                // first-charge reward is not yet in the GOT state; with no first-charge data
                // cached, it is left out.
                if(mWelfarePanelParams.FirstChargeData != null && mWelfarePanelParams.FirstChargeData.Count > 0) {
                    bool first = false;
                    for (int i = 0; i < mWelfarePanelParams.FirstChargeData.Count; i++) {
                        if(mWelfarePanelParams.FirstChargeData[i].State != GetAwardState.ACT_AWARD_STATE_GOT) {
                            first = true;
                        }
                    }
                    if(first && API.Text.GetGameConfigString("OpenPayPanel") == "1") {
                        menuStruct.WelfareType = WelfarePanel.SubPanel.FirstCharge;
                        menuStruct.WelfareName = API.Text.GetUIString("UI_Welfare_02");
                        menuStruct.RedNoteType = RedPointDataService.RedNoteType.RNT_FIRST_PAY;
                        structList.Add(menuStruct);
                    }
                }

                // The growth-pack entry needs at least one reward with statusOK, plus paid pages
                // enabled.
                if(mWelfarePanelParams.GrouthReward != null && mWelfarePanelParams.GrouthReward.Count > 0) {
                    bool first = false;
                    for (int i = 0; i < mWelfarePanelParams.GrouthReward.Count; i++) {
                        if (mWelfarePanelParams.GrouthReward[i].statusOK) {
                            first = true;
                        }
                    }
                    if (first && API.Text.GetGameConfigString("OpenPayPanel") == "1") {
                        menuStruct = new WelfareIndex();
                        menuStruct.WelfareType = WelfarePanel.SubPanel.GrouthReward;
                        menuStruct.WelfareName = API.Text.GetUIString("UI_Welfare_GrouthPack");
                        menuStruct.RedNoteType = RedPointDataService.RedNoteType.RNT_SUPER_WELFARE;
                        structList.Add(menuStruct);
                    }
                }
            }
            // Fund and invest pages depend only on the OpenPayPanel config, not on cached data.
            if (API.Text.GetGameConfigString("OpenPayPanel") == "1") {
                menuStruct = new WelfareIndex();
                menuStruct.WelfareType = WelfarePanel.SubPanel.GrouthFoundation;
                menuStruct.WelfareName = API.Text.GetUIString("UI_Welfare_03");
                menuStruct.RedNoteType = RedPointDataService.RedNoteType.RNT_GROWING_FUND;
                structList.Add(menuStruct);

                menuStruct = new WelfareIndex();
                menuStruct.WelfareType = WelfarePanel.SubPanel.Invest;
                menuStruct.WelfareName = API.Text.GetUIString("UI_Welfare_04");
                menuStruct.RedNoteType = RedPointDataService.RedNoteType.RNT_INVEST_WELFARE;
                structList.Add(menuStruct);
            }

            // HeroWelfare and ExchangeItem are added unconditionally, so the list is never empty
            // and the index-0 fallback below always has an element.
            menuStruct = new WelfareIndex();
            menuStruct.WelfareType = WelfarePanel.SubPanel.HeroWelfare;
            menuStruct.WelfareName = API.Text.GetUIString("HeroWelfare001");
            structList.Add(menuStruct);

            if (API.Text.GetGameConfigString("OpenPayPanel") == "1") {
                menuStruct = new WelfareIndex();
                menuStruct.WelfareType = WelfarePanel.SubPanel.WeekReward;
                menuStruct.WelfareName = API.Text.GetUIString("UI_Welfare_WeekPack");
                menuStruct.RedNoteType = RedPointDataService.RedNoteType.RNT_WEEK_WELFARE;
                structList.Add(menuStruct);

                menuStruct = new WelfareIndex();
                menuStruct.WelfareType = WelfarePanel.SubPanel.MonthReward;
                menuStruct.WelfareName = API.Text.GetUIString("UI_Welfare_MonthPack");
                menuStruct.RedNoteType = RedPointDataService.RedNoteType.RNT_MONTH_WELFARE;
                structList.Add(menuStruct);
            }

            menuStruct = new WelfareIndex();
            menuStruct.WelfareType = WelfarePanel.SubPanel.ExchangeItem;
            menuStruct.WelfareName = API.Text.GetUIString("UI_Welfare_44");
            menuStruct.RedNoteType = RedPointDataService.RedNoteType.RNT_EXCHANEG_SHOP;
            structList.Add(menuStruct);

            // The CDK exchange entry needs its function switch on and is hidden while
            // Config.isVerifyVersion is set.
            if (API.GameFunc.GetGameFuncSate(GameFuncSwitch.SWITCH_FUNCTION.SWITCH_FUNCTION_EXCHANGE_ITEM_CARD) && !Config.isVerifyVersion)
            {
                menuStruct = new WelfareIndex();
                menuStruct.WelfareType = WelfarePanel.SubPanel.CDKExchange;
                menuStruct.WelfareName = API.Text.GetUIString("UI_Welfare_30");
                structList.Add(menuStruct);
            }
            if (API.Text.GetGameConfigString("OpenPayPanel") == "1") {
                menuStruct = new WelfareIndex();
                menuStruct.WelfareType = WelfarePanel.SubPanel.FastUpgrade;
                menuStruct.WelfareName = API.Text.GetUIString("UI_Welfare_49");
                structList.Add(menuStruct);

                menuStruct = new WelfareIndex();
                menuStruct.WelfareType = WelfarePanel.SubPanel.AutoAssist;
                menuStruct.WelfareName = API.Text.GetUIString("UI_Welfare_40");
                structList.Add(menuStruct);
            }
            if (mWelfarePanel != null) {
                mWelfarePanel.InitMenu(structList);
                // A page already chosen through Start or ChooseSubPanel takes priority. Otherwise
                // GetFirstSubPanel's result is used and remembered, so later rebuilds keep it
                // instead of recalculating.
                var firstShow = GetFirstSubPanel();
                if (mChooseToggleIndex != WelfarePanel.SubPanel.None) {
                    firstShow = mChooseToggleIndex;
                } else {
                    mChooseToggleIndex = firstShow;
                }
                int index = structList.FindIndex((WelfareIndex a) => a.WelfareType == firstShow);
                // If the chosen page is not in this menu, the first entry is shown instead. For
                // example, with OpenPayPanel "0" and FirstCharge requested, the list starts with
                // HeroWelfare, so index 0 and HeroWelfare are used while mChooseToggleIndex still
                // holds FirstCharge.
                if (index == -1) {
                    index = 0;
                    firstShow = structList[index].WelfareType;
                }
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddObject(mWelfarePanelParams);
                varStore.AddString(mItemID);
                mWelfarePanel.SetSelectToggle(index, firstShow, varStore);
            }
        }

        /// <summary>
        /// Picks the start page from red-point state first and from cached data second; with
        /// OpenPayPanel "0" the result is always HeroWelfare.
        /// </summary>
        private WelfarePanel.SubPanel GetFirstSubPanel() {
            if(API.Text.GetGameConfigString("OpenPayPanel") == "0") {
                return WelfarePanel.SubPanel.HeroWelfare;
            }
            bool redpoint = false;
            RedPointDataService rpds = API.DataService.Get<RedPointDataService>();
            // Record flags are tested in the order 1, 0, 3, 2, then the welfare-activity red
            // point, then flags 4, 5 and 7, and the first one set decides the page. If none is
            // set, or the service or its record is missing, the cached data below decides.
            if (rpds != null && rpds.mRedPointRecord != null) {
                if(rpds.mRedPointRecord.GetRedFlag(1)) {
                    return WelfarePanel.SubPanel.FirstCharge;
                } else if(rpds.mRedPointRecord.GetRedFlag(0)) {
                    return WelfarePanel.SubPanel.GrouthReward;
                } else if (rpds.mRedPointRecord.GetRedFlag(3)) {
                    return WelfarePanel.SubPanel.GrouthFoundation;
                } else if (rpds.mRedPointRecord.GetRedFlag(2)) {
                    return WelfarePanel.SubPanel.Invest;
                }
                else
                {
                    API.RedPoint.GetRedResult(RedPoint.RedPointType.RED_TYPE_WELFARE_ACTIVITY, ref redpoint);
                    if (redpoint)
                    {
                        return WelfarePanel.SubPanel.HeroWelfare;
                    }
                    else if (rpds.mRedPointRecord.GetRedFlag(4))
                    {
                        return WelfarePanel.SubPanel.WeekReward;
                    }
                    else if (rpds.mRedPointRecord.GetRedFlag(5))
                    {
                        return WelfarePanel.SubPanel.MonthReward;
                    }
                    else if (rpds.mRedPointRecord.GetRedFlag(7))
                    {
                        return WelfarePanel.SubPanel.ExchangeItem;
                    }
                }
            }
            // This fallback follows the menu rules: unclaimed first-charge rewards come before
            // claimable growth-pack rewards, and HeroWelfare is the default. For example, one
            // first-charge entry in the GOT state plus one growth reward with statusOK gives
            // GrouthReward.
            if (mWelfarePanelParams != null) {
                if (mWelfarePanelParams.FirstChargeData != null && mWelfarePanelParams.FirstChargeData.Count > 0) {
                    bool first = false;
                    for (int i = 0; i < mWelfarePanelParams.FirstChargeData.Count; i++) {
                        if (mWelfarePanelParams.FirstChargeData[i].State != GetAwardState.ACT_AWARD_STATE_GOT) {
                            first = true;
                        }
                    }
                    if (first) {
                        return WelfarePanel.SubPanel.FirstCharge;
                    }
                }

                if (mWelfarePanelParams.GrouthReward != null && mWelfarePanelParams.GrouthReward.Count > 0) {
                    bool first = false;
                    for (int i = 0; i < mWelfarePanelParams.GrouthReward.Count; i++) {
                        if (mWelfarePanelParams.GrouthReward[i].statusOK) {
                            first = true;
                        }
                    }
                    if (first) {
                        return WelfarePanel.SubPanel.GrouthReward;
                    }
                }
            }

            return WelfarePanel.SubPanel.HeroWelfare;
        }

        private WelfarePanel.SubPanel GetFirstSubPanel_() {
            // 如果首冲没有则显示首冲
            var index = WelfarePanel.SubPanel.FirstCharge;
            if (mWelfarePanel != null && mWelfarePanelParams != null) {
                if(!mWelfarePanelParams.FirstCharge) {
                    return WelfarePanel.SubPanel.FirstCharge;
                }
                if(mWelfarePanelParams.GrouthReward != null && mWelfarePanelParams.GrouthReward.Count > 0) {
                    for (int i = 0; i < mWelfarePanelParams.GrouthReward.Count; i++) {
                        if(mWelfarePanelParams.GrouthReward[i].statusOK) {
                            index = WelfarePanel.SubPanel.GrouthReward;
                        }
                    }
                    if(index == WelfarePanel.SubPanel.GrouthReward) {
                        return index;
                    }
                }
                if (!mWelfarePanelParams.Foundation) {
                    return WelfarePanel.SubPanel.GrouthFoundation;
                }
                if (!mWelfarePanelParams.Invest1 && !mWelfarePanelParams.Invest2) {
                    return WelfarePanel.SubPanel.Invest;
                }
                if (mWelfarePanelParams.MonthReward != null && mWelfarePanelParams.MonthReward.Count > 0) {
                    for (int i = 0; i < mWelfarePanelParams.MonthReward.Count; i++) {
                        if(mWelfarePanelParams.MonthReward[i].statusOK) {
                            index = WelfarePanel.SubPanel.MonthReward;
                            return index;
                        }
                    }
                }
                if(mWelfarePanelParams.WeekReward != null && mWelfarePanelParams.WeekReward.Count > 0) {
                    for (int i = 0; i < mWelfarePanelParams.WeekReward.Count; i++) {
                        if(mWelfarePanelParams.WeekReward[i].statusOK) {
                            index = WelfarePanel.SubPanel.WeekReward;
                            return index;
                        }
                    }
                }
            }
            return index;
        }

        /// <summary>
        /// Slots 0 and 1 are skipped and slot 2 holds the CS_CUSTOM_FUN sub-code. After that,
        /// startIndex walks the payload strictly in order, so each read must match the server's
        /// layout or every later field shifts.
        /// </summary>
        private void OnServerCustomLoginReward(VarStore args) {

            int startIndex = 2;
            int temp = args.GetInt(startIndex++);
            switch (temp)//CS_CUSTOM_FUN
            {
                case (int)CS_CUSTOM_FUN.CS_CUSTOM_SUPER_WELFARE_DATA://成长礼包信息
                    if (mWelfarePanelParams == null) {
                        mWelfarePanelParams = new WelfarePanelParams();
                    }
                    List<WeekMonthReward> grouthRewardDataList = new List<WeekMonthReward>();
                    // Payload is a count N followed by N records of int, string, int, int, each
                    // tagged with its position i. For example, N = 2 reads the count at slot 3 and
                    // the records at slots 4–7 and 8–11. The new list replaces the old one before
                    // the menu is rebuilt.
                    int grouthRewardDataCount = args.GetInt(startIndex++);
                    for (int i = 0; i < grouthRewardDataCount; i++) {
                        grouthRewardDataList.Add(new WeekMonthReward(args.GetInt(startIndex++), args.GetString(startIndex++), args.GetInt(startIndex++), args.GetInt(startIndex++), i));
                    }
                    mWelfarePanelParams.GrouthReward = grouthRewardDataList;

                    DelaySetChooseToggleIndex(null);

                    break;
                case (int)CS_CUSTOM_FUN.CS_CUSTOM_WEEK_AWARD_://本周礼包信息
                    if (mWelfarePanelParams == null) {
                        mWelfarePanelParams = new WelfarePanelParams();
                    }
                    List<WeekMonthReward> weekRewardDataList = new List<WeekMonthReward>();
                    // Same record layout as the growth pack; the result replaces WeekReward
                    // wholesale.
                    int weekRewardDataCount = args.GetInt(startIndex++);
                    for (int i = 0; i < weekRewardDataCount; i++) {
                        weekRewardDataList.Add(new WeekMonthReward(args.GetInt(startIndex++), args.GetString(startIndex++), args.GetInt(startIndex++), args.GetInt(startIndex++), i));
                    }
                    mWelfarePanelParams.WeekReward = weekRewardDataList;

                    DelaySetChooseToggleIndex(null);

                    break;
                case (int)CS_CUSTOM_FUN.CS_CUSTOM_MONTH_AWARD_:  // 月礼包月卡
                    if (mWelfarePanelParams == null) {
                        mWelfarePanelParams = new WelfarePanelParams();
                    }
                    List<WeekMonthReward> monthRewardDataList = new List<WeekMonthReward>();
                    // Same record layout again, stored as MonthReward.
                    int weekRewardDataCounnt = args.GetInt(startIndex++);
                    for (int i = 0; i < weekRewardDataCounnt; i++) {
                        monthRewardDataList.Add(new WeekMonthReward(args.GetInt(startIndex++), args.GetString(startIndex++), args.GetInt(startIndex++), args.GetInt(startIndex++), i));
                    }
                    mWelfarePanelParams.MonthReward = monthRewardDataList;

                    DelaySetChooseToggleIndex(null);

                    break;
                case (int)CS_CUSTOM_FUN.CS_CUSTOM_FIRSTCHARGE_REWARD_DATA://第一次进入首冲界面，拉取所有数据
                    if (mWelfarePanelParams == null) {
                        mWelfarePanelParams = new WelfarePanelParams();
                    }
                    List<WelfareActivity> firstChargeDatas = new List<WelfareActivity>();
                    List<WelfareActivity> foundationDatas = new List<WelfareActivity>();
                    List<WelfareActivity> investDatas = new List<WelfareActivity>();
                    // The empty lists are stored first and filled afterwards through the same
                    // references, so the params see every entry added below.
                    mWelfarePanelParams.FirstChargeData = firstChargeDatas;
                    mWelfarePanelParams.FoundationData = foundationDatas;
                    mWelfarePanelParams.InvestData = investDatas;

                    // Client-side invest tables come from reward config entries whose Type is "3"
                    // and "4", not from the payload, and each entry starts in the CANNOT state.
                    mWelfarePanelParams.ClientInvestData68 = GetWelfareActivityByType("3");
                    mWelfarePanelParams.ClientInvestData168 = GetWelfareActivityByType("4");
                    // Four purchase flags follow the sub-code, and only the value 1 counts as
                    // true.
                    int firstChargeRewardState = args.GetInt(startIndex++);
                    int foundationRewardState = args.GetInt(startIndex++);
                    int investOneRewardState = args.GetInt(startIndex++);
                    int investTwoRewardState = args.GetInt(startIndex++);

                    mWelfarePanelParams.FirstCharge = firstChargeRewardState == 1 ? true : false;
                    mWelfarePanelParams.Foundation = foundationRewardState == 1 ? true : false;
                    mWelfarePanelParams.Invest1 = investOneRewardState == 1 ? true : false;
                    mWelfarePanelParams.Invest2 = investTwoRewardState == 1 ? true : false;
                    // Exactly one first-charge (ID, state) pair follows; an ID missing from the
                    // reward config adds nothing.
                    int firstChargeRewardID = args.GetInt(startIndex++);
                    int firstChargeRewardtate = args.GetInt(startIndex++);
                    WelfareActivity welfare = GetWelfareActivity(firstChargeRewardID, firstChargeRewardtate);
                    if (welfare != null)
                    {
                        firstChargeDatas.Add(welfare);
                    }

                    // The fund and invest blocks are each a length followed by (ID, state) pairs.
                    // Pairs with unknown IDs are skipped but still consumed, so alignment holds;
                    // for example, a length of 2 always reads four ints.
                    int foundationDataLength = args.GetInt(startIndex++);
                    for (int i = 0; i < foundationDataLength; i++)
                    {
                        int foundationRewardID = args.GetInt(startIndex++);
                        int foundationRewardItemState = args.GetInt(startIndex++);
                        WelfareActivity welfareActivity = GetWelfareActivity(foundationRewardID, foundationRewardItemState);
                        if (welfareActivity != null)
                        {
                            foundationDatas.Add(welfareActivity);
                        }
                    }

                    int investDataLength = args.GetInt(startIndex++);
                    for (int i = 0; i < investDataLength; i++)
                    {
                        int investRewardID = args.GetInt(startIndex++);
                        int investRewardState = args.GetInt(startIndex++);
                        WelfareActivity welfareActivity = GetWelfareActivity(investRewardID, investRewardState);
                        if (welfareActivity != null)
                        {
                            investDatas.Add(welfareActivity);
                        }
                    }

                    // The menu rebuild also reruns page selection, which now sees the first-charge
                    // data.
                    DelaySetChooseToggleIndex(null);
                    break;
                case (int)CS_CUSTOM_FUN.CS_CUSTOM_FIRSTCHARGE_GET_AWARD://领取奖励
                    // Claim reply fields are type, reward ID, show-award flag and new state. The
                    // entry with that ID in the list for the type takes the new state, and when
                    // the flag is 1 its AwardStr is shown in the award panel.
                    int type = args.GetInt(startIndex++);
                    int rewardID = args.GetInt(startIndex++);
                    int showAward = args.GetInt(startIndex++);
                    int state = args.GetInt(startIndex++);//领取状态
                    if (mWelfarePanelParams != null)
                    {
                        WelfareType showType = (WelfareType)type;
                        switch (showType)
                        {
                            case WelfareType.FirstCharge:
                                if (mWelfarePanelParams.FirstChargeData != null)
                                {
                                    for (int i = 0; i < mWelfarePanelParams.FirstChargeData.Count; i++)
                                    {
                                        WelfareActivity welfareActivity = mWelfarePanelParams.FirstChargeData[i];
                                        if (welfareActivity != null && welfareActivity.ID == rewardID)
                                        {
                                            welfareActivity.State = (GetAwardState)state;
                                            if (showAward == 1)
                                            {
                                                List<string> tipsArgArr = new List<string>();
                                                tipsArgArr.Add(welfareActivity.AwardStr);
                                                API.CommonUI.ShowAwardPanel(tipsArgArr);
                                            }
                                        }
                                    }
                                }
                                break;
                            case WelfareType.Foundation:
                                if (mWelfarePanelParams.FoundationData != null)
                                {
                                    for (int i = 0; i < mWelfarePanelParams.FoundationData.Count; i++)
                                    {
                                        WelfareActivity welfareActivity = mWelfarePanelParams.FoundationData[i];
                                        if (welfareActivity != null && welfareActivity.ID == rewardID)
                                        {
                                            welfareActivity.State = (GetAwardState)state;
                                            if (showAward == 1)
                                            {
                                                List<string> tipsArgArr = new List<string>();
                                                tipsArgArr.Add(welfareActivity.AwardStr);
                                                API.CommonUI.ShowAwardPanel(tipsArgArr);
                                            }
                                        }
                                    }
                                }
                                break;
                            // Both invest types share one InvestData list, so the ID is searched
                            // across both plans.
                            case WelfareType.Invest1:
                            case WelfareType.Invest2:
                                if (mWelfarePanelParams.InvestData != null)
                                {
                                    for (int i = 0; i < mWelfarePanelParams.InvestData.Count; i++)
                                    {
                                        WelfareActivity welfareActivity = mWelfarePanelParams.InvestData[i];
                                        if (welfareActivity != null && welfareActivity.ID == rewardID)
                                        {
                                            welfareActivity.State = (GetAwardState)state;
                                            if (showAward == 1)
                                            {
                                                List<string> tipsArgArr = new List<string>();
                                                tipsArgArr.Add(welfareActivity.AwardStr);
                                                API.CommonUI.ShowAwardPanel(tipsArgArr);
                                            }
                                        }
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                        // Redraws the visible page only if it belongs to the reply's type; see
                        // FreshToggleUI.
                        FreshToggleUI(showType);
                    }
                    break;
                case (int)CS_CUSTOM_FUN.CS_CUSTOM_FIRSTCHARGE_REFRESH:
                    //刷新 首充 领取按钮显示状态
                    int refreshType = args.GetInt(startIndex++);
                    // Sets the purchase flag for the type, redraws the page if it is visible, then
                    // requests the full first-charge data again; that reply replaces the lists and
                    // rebuilds the menu with the server's current states.
                    WelfareType welfareType = (WelfareType)refreshType;
                    if (mWelfarePanelParams != null)
                    {
                        switch (welfareType)
                        {
                            case WelfareType.FirstCharge:
                                mWelfarePanelParams.FirstCharge = true;
                                break;
                            case WelfareType.Foundation:
                                mWelfarePanelParams.Foundation = true;
                                break;
                            case WelfareType.Invest1:
                                mWelfarePanelParams.Invest1 = true;
                                break;
                            case WelfareType.Invest2:
                                mWelfarePanelParams.Invest2 = true;
                                break;
                            default:
                                break;
                        }
                        FreshToggleUI(welfareType);

                        VarStore vs = VarStore.CreateVarStore();
                        vs.AddInt((int)CS_CUSTOM_FUN.CS_CUSTOM_FIRSTCHARGE_REWARD_DATA);
                        Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_LOGIN_REWARD, vs);  
                    }
                    break;
            }
        }

        /// <summary>
        /// Redraws the current page only when the WelfareType belongs to it: FirstCharge for
        /// FirstCharge, Foundation for GrouthFoundation, and either invest type for Invest; every
        /// other page is left untouched. The VarStore here holds only the params, without mItemID.
        /// </summary>
        private void FreshToggleUI(WelfareType wType)
        {
            switch (mChooseToggleIndex)
            {
                case WelfarePanel.SubPanel.FirstCharge:
                    if (wType == WelfareType.FirstCharge)
                    {
                        if (mWelfarePanel != null)
                        {
                            VarStore varStore = VarStore.CreateVarStore();
                            varStore.AddObject(mWelfarePanelParams);
                            mWelfarePanel.ChooseSubPanel(mChooseToggleIndex, varStore);
                        }
                    }
                    break;
                case WelfarePanel.SubPanel.GrouthFoundation:
                    if (wType == WelfareType.Foundation)
                    {
                        if (mWelfarePanel != null)
                        {
                            VarStore varStore = VarStore.CreateVarStore();
                            varStore.AddObject(mWelfarePanelParams);
                            mWelfarePanel.ChooseSubPanel(mChooseToggleIndex, varStore);
                        }
                    }
                    break;
                case WelfarePanel.SubPanel.Invest:
                    if (wType == WelfareType.Invest1 || wType == WelfareType.Invest2)
                    {
                        if (mWelfarePanel != null)
                        {
                            VarStore varStore = VarStore.CreateVarStore();
                            varStore.AddObject(mWelfarePanelParams);
                            mWelfarePanel.ChooseSubPanel(mChooseToggleIndex, varStore);
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Builds one entry from the reward config by ID: Extend takes the config day, State takes
        /// the server value cast to GetAwardState, and the config RewardID string is both kept as
        /// AwardStr and parsed into award items. Returns null for an unknown ID, which callers use
        /// to skip the entry.
        /// </summary>
        private WelfareActivity GetWelfareActivity(int firstChargeRewardID, int firstChargeRewardState)
        {
            WelfareActivity welfare = null;
            DLoginRewardInfo firstChargeReward = WorldConveSer.Ins.GetLoginRewardByID(firstChargeRewardID);
            if (firstChargeReward != null)
            {
                welfare = new WelfareActivity();
                welfare.ID = firstChargeReward.ID;
                welfare.Extend = firstChargeReward.Day;//第几天
                welfare.State = (GetAwardState)firstChargeRewardState;
                List<AwardItemData> awardStr = new List<AwardItemData>();
                AwardItemCellDataModel.GetAwardItemCellData(new List<string>() { firstChargeReward.RewardID }, ref awardStr, false);
                welfare.AwardStr = firstChargeReward.RewardID;
                welfare.AwardContent = awardStr;
            }
            return welfare;
        }
        /// <summary>
        /// Collects every config reward whose Type equals the given string, in config order, and
        /// builds entries the same way GetWelfareActivity does, except that the state is fixed at
        /// ACT_AWARD_STATE_CANNOT because no server state is involved.
        /// </summary>
        private List<WelfareActivity> GetWelfareActivityByType(string type) {
            List<WelfareActivity> welfareList = new List<WelfareActivity>();
            List<DLoginRewardInfo> loginRewardList = new List<DLoginRewardInfo>();
            List<DLoginRewardInfo> fundRewardList = new List<DLoginRewardInfo>();
            WorldConveSer.Ins.GetLoginRewards(ref loginRewardList);
            for (int i = 0; i < loginRewardList.Count; i++)
            {
                DLoginRewardInfo loginReward = loginRewardList[i];
                if (loginReward != null && loginReward.Type == type) {
                    fundRewardList.Add(loginReward);
                }
            }

            for (int i = 0; i < fundRewardList.Count; i++)
            {
                DLoginRewardInfo FundInfo = fundRewardList[i];
                if (FundInfo != null) {
                    WelfareActivity welfareActivity = new WelfareActivity();
                    welfareActivity.ID = FundInfo.ID;
                    welfareActivity.Extend = FundInfo.Day;//第几天
                    welfareActivity.State = GetAwardState.ACT_AWARD_STATE_CANNOT;
                    List<AwardItemData> awardStr = new List<AwardItemData>();
                    AwardItemCellDataModel.GetAwardItemCellData(new List<string>() { FundInfo.RewardID }, ref awardStr,  false);
                    welfareActivity.AwardStr = FundInfo.RewardID;
                    welfareActivity.AwardContent = awardStr;
                    welfareList.Add(welfareActivity);
                }
            }
            return welfareList;
        }

    }
}
