/*
 * Drives the tavern hero-recruit panel: Start shows PubRecruitPanel, wires its UI events to
 * handlers that open related panels or send requests, and subscribes to capital changes and the
 * C2S_MSG_TAVERN_INFO network callback, while Stop removes each of these subscriptions and clears
 * mPanel. Server replies arrive in OnPubMsgHandler, which reads a sub-message code from slot 2 and
 * hands the reply to a parser that reads fixed slots from 3 onward and forwards the values it
 * needs to the panel. Interaction and task replies also update an open PubInterActPanelService,
 * and they force a pool refresh when the reply reports a card outcome. Clicks on the panel become
 * UI events that either open other services with the event data or send a
 * C2S_MSG_REFRESH_TAVERNPOOL request.
 */
using System.Collections.Generic;
using System.Text;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.ServerData;
using Civilization.Lanuch.Serializer;
namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// The panel reference and every subscription exist only between Start and Stop, and handlers
    /// check mPanel before using it.
    /// </summary>
    public class PubRecruitPanelService : BaseService
    {
        // 酒馆武将招募的请求子协议
        public enum C2S_SUB_MSG
        {
            C2S_SUB_MSG_INTERACT = 0,       // 招募/酒馆互动
            C2S_SUB_MSG_REFRESH = 1,        // 刷新酒馆
            C2S_SUB_MSG_CLEAR_TIP = 2,      // 清除互动结果的提示

            C2S_SUB_MSG_HANDLE_TASK = 3,    // 主动发起任务处理
            C2S_SUB_MSG_HANDLE_RANDOM = 4,  // 主动接受任务，随机奖励卡牌
            C2S_SUB_MSG_QUERY_SP_HEROLIST = 5,  // 查询精英腰牌理武将列表
            C2S_SUB_MSG_RECURITE_SP_HERO = 6,    // 精英腰牌武将己方武将的好感度
        };

        // 酒馆武将招募的返回信息子协议
        public enum S2C_SUB_MSG
        {
            /// <summary>
            /// These values are compared with the int in reply slot 2, so they must match the
            /// numbering the server sends; FREE and NEW_CARDPACK replies are received here but
            /// trigger nothing.
            /// </summary>
            S2C_SUB_MSG_INTERACT = 0,       // 武将好感度互动/出招募令
            S2C_SUB_MSG_REFRESH = 1,        // 刷新酒馆武将列表;
            S2C_SUB_MSG_FREE = 2,           // 刷新免费次数
            S2C_SUB_MSG_NEW_CARDPACK = 3,   // 刷新卡包数量

            S2C_SUB_MSG_INTERACT_TIPS = 4,  // 互动影响提示：1 好感度刷新，2 赠送社团礼品 
            S2C_SUB_MSG_RESET_COOL_DOWN = 5,// 重置武将列表开启倒计时，广播

            S2C_SUB_MSG_HANDLE_TASK = 6,    // 处理任务请求返回
            S2C_SUB_MSG_HANDLE_RANDOM = 7,  // 接受任务返回
            S2C_SUB_MSG_SPECIAL_HERO_LIST = 8,   // 获取到最新的互动特殊武将列表
        }

        public enum UPDATE_INTERACT_TYPE
        {
            INTERACT_STATUS_INTERACT_TYPE = 0,          // 可互动列表
            INTERACT_STATUS_INTERACT_STATUS = 1,        // 互动状态与成功率
            INTERACT_STATUS_INTERACT_FAVOR = 2,         // 互动任务对极活度的影响
            INTERACT_STATUS_INTERACT_REWARD_CARD = 3,   // 互动任务获得的邀请卡
        }       

        public enum INTERACT_OPTYPE
        {
            INTERACT_MONEY_FOR_FAVOR = 0,           // 花费金币增加表现值
            INTERACT_MONEY_FOR_CARD = 1,            // 花费金币获得武将卡
            INTERACT_FREE_FOR_CARD = 2,             // 免费获得武将卡
            INTERACT_TASK_FOR_FAVOR = 3,            // 完成任务提升好感度

            INTERACT_MONEY_FOR_MONEY = 4,           // 花费钱获得钱
            INTERACT_SUB_MONEY_FOR_MONEY = 5,           // 花费钱获得钱
        }

        public enum INTERACT_STATE
        {
            PUB_INTERACT_STATUS_NONE = 0,
            PUB_INTERACT_STATUS_START = 1,          // 提出请求
            PUB_INTERACT_STATUS_ACCEPT = 2,         // 提出建议，接受
            PUB_INTERACT_STATUS_REFUSE = 3,         // 提出建议，拒绝    		
        }

        public enum TIP_SUB_TYPE
        {
            INTERACT_TIP_FAVOR = 1,             // 好感度改变
            INTERACT_TIP_PRESENT = 2,           // 赠送礼品
            INTERACT_TIP_GET = 3,               // 获得武将卡
        }

        public enum CARD_STATUS
        {
            CARD_STATUS_NORMAL = 1,             // 正常
            CARD_STATUS_DELETE = 2,             // 被删除
        }

        public class CardRecruitInfo
        {
            public int nIndex;
            public HeroInfo heroInfo;
            public int favor;
            public string strInterAct;
        }

        /// <summary>
        /// 探索反馈
        /// </summary>
        public enum CARD_MISS_TYPE
        {
            /// <summary>
            /// Any value other than NONE in an interact or task reply makes OnPubMsgHandler force a
            /// pool refresh.
            /// </summary>
            NONE = 0,
            ESCAPE = 1,         // 跑路
            OBTAIN = 2          // 获得
        }

        public enum CARD_PACK_SOURCE
        {
            /// <summary>
            /// Passed by the forced refresh and the cool-down refresh, because those replies carry
            /// no card source.
            /// </summary>
            None = -1,                  // 无
            CARD_PACK_NEW_HAND = 0,     // 新手
            CARD_PACK_CITY_TYPE = 1,    // 郡城
            CARD_PACK_AREA_TYPE = 2,    // 国家
            CARD_PACK_WORLD_TYPE = 3,    // 世界
            CARD_PACK_GUILD_REGION = 4, //社团区域
        }


        public enum FAVOR_SECTION
        {
            LOW = 4,                    // 低
            MIDDLE = 9,                 // 中
            HIGH = 14,                  // 高
            VERYHIGH = 19,              // 非常的高
        }


        /// <summary>
        /// 武将任务类型
        /// </summary>
        public enum TASK_TYPE
        {
            PUB_TASK_TYPE_NONE = 0,
            PUB_TASK_TYPE_NORMAL = 1,     // 普通任务
            PUB_TASK_TYPE_SP = 2,      // 特殊任务
        }

        #region mPanel

        /// <summary>
        /// 酒馆武将面板
        /// </summary>
        private PubRecruitPanel mPanel;

        #endregion

        public PubRecruitPanelService() {
            
        }


        public override bool Create()
        {
            if (base.Create())
            {               
                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // The panel receives the same VarStore that was given to Start, and mPanel must be
                // set before the listeners below are attached through it.
                mPanel = Helper.GUI.ShowPanel<PubRecruitPanel>(varStore);
                mPanel.AddEventListener((int)UIEventID.CLOSE, OnCloseHandler);
                mPanel.AddEventListener((int)UIEventID.OPEN_PUBINTERACT, OnSendCustomMsgPub);

                // The capital-change event and the tavern reply callback are subscribed only while
                // the panel is shown, and Stop removes both.
                API.Event.Add(EventDefine.CapitalRecord_Change, OnCapitalChange);
                API.Recived.RegistCustomCallback(NetConst.C2S_MSG_TAVERN_INFO, OnPubMsgHandler);

                mPanel.AddEventListener((int)UIEventID.OPEN_HEROCARDINFO, OnOpenHeroCardInfo);
                mPanel.AddEventListener((int)UIEventID.OPEN_DROPCARDSLIST, OnOpenHeroCardsPreview);
                mPanel.AddEventListener((int)UIEventID.CLICK_HEROBG, OnClickHeroBg);
                mPanel.AddEventListener((int)UIEventID.CLICK_HEROGETCARD, OnGetHeroCard);
                mPanel.AddEventListener((int)UIEventID.OPEN_SHOP, OpenShopHandler);

                mPanel.AddEventListener((int)UIEventID.AFTER_SHOW, OnAfterShowHandler);
                // The history snapshot is taken only when GeneralInfoService is running, so
                // opening the tavern without that service skips it.
                if (API.DataService.StateRunning<GeneralInfoService>())
                {
                    // 记录当前已查询的武将列表
                    API.DataService.Get<GeneralInfoService>().RecordOldHistory();
                }

                // 请求好感度记录数据
                HeroSoldierDataService heroSoldierService = API.DataService.Get<HeroSoldierDataService>();
                // The record query is sent, with true, only when the data service exists; if it is
                // null, the records are left as they were.
                if (null != heroSoldierService)
                {
                    heroSoldierService.QueryAllHeroSoldiersRecordData(true);
                }
                

                return true;
            }
            return false;
        }

        void OpenShopHandler(BubbleEventBase bEvent)
        {
            string openpay = API.Text.GetGameConfigString("OpenPayPanel");
            // Opens the shop only when the game config string OpenPayPanel is exactly "1"; any
            // other value leaves the click with no effect.
            if (openpay == "1")
            {
                API.UIService.Open<ShopPanelService>();
            }
        }

        void OnGetHeroCard(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if (null != uiEvent)
            {
                // The event data is forwarded unchanged as the start parameters of
                // GetHeroCradPanelService.
                API.UIService.Open<GetHeroCradPanelService>(uiEvent.data);
            }
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // Each listener is removed with the same delegate that Start added, so none of the
                // handlers fire after the panel is hidden.
                mPanel.RemoveEventListener((int)UIEventID.AFTER_SHOW, OnAfterShowHandler);

                mPanel.RemoveEventListener((int)UIEventID.CLOSE, OnCloseHandler);
                mPanel.RemoveEventListener((int)UIEventID.OPEN_PUBINTERACT, OnSendCustomMsgPub);

                API.Event.Remove(EventDefine.CapitalRecord_Change, OnCapitalChange);
                API.Recived.UnRegistCustomCallback(NetConst.C2S_MSG_TAVERN_INFO, OnPubMsgHandler);

                mPanel.RemoveEventListener((int)UIEventID.OPEN_HEROCARDINFO, OnOpenHeroCardInfo);
                mPanel.RemoveEventListener((int)UIEventID.OPEN_DROPCARDSLIST, OnOpenHeroCardsPreview);
                mPanel.RemoveEventListener((int)UIEventID.CLICK_HEROBG, OnClickHeroBg);
                mPanel.RemoveEventListener((int)UIEventID.CLICK_HEROGETCARD, OnGetHeroCard);
                mPanel.RemoveEventListener((int)UIEventID.OPEN_SHOP, OpenShopHandler);

                // Clearing mPanel after hiding the panel is what makes OnPubMsgHandler and
                // OnCapitalChange return early for anything still delivered.
                Helper.GUI.HidePanel<PubRecruitPanel>();
                mPanel = null;

                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                // This releases only the panel; the listeners and the network callback are removed
                // in Stop, not here.
                Helper.GUI.DestroyPanel<PubRecruitPanel>();
                return true;
            }
            return false;
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                return true;
            }
            return false;
        }

        void OnAfterShowHandler(BubbleEventBase bEvent)
        {
        }

        void OnPubMsgHandler(VarStore args)
        {
            // Drops the reply when no panel is shown, since every branch below updates mPanel.
            if (null == mPanel)
                return;
            // Slots 0 and 1 are skipped and slot 2 holds the sub-message code; after that read,
            // nValue is 3, the first payload slot, which is the value RestCardTimeCount receives.
            int nValue = 2;
            S2C_SUB_MSG result = (S2C_SUB_MSG)args.GetInt(nValue++);
            switch (result)
            {
                case S2C_SUB_MSG.S2C_SUB_MSG_INTERACT:  // 开始互动使用的协议
                    {
                        // For an interact reply, slot 5 goes to UpdateChat as its first argument
                        // and slot 6 is read as a CARD_MISS_TYPE; for example, slot 6 = 2 (OBTAIN)
                        // updates the chat and then refreshes the pool with source None, while 0
                        // (NONE) skips the refresh.
                        OnInterActResult(args);

                        // The interaction panel is updated only when that UI service exists,
                        // whereas the recruit panel has already been updated by OnInterActResult
                        // above.
                        PubInterActPanelService interactService = API.UIService.Get<PubInterActPanelService>();
                        if (null != interactService)
                        {
                            interactService.UpdateInteract();
                            interactService.UpdateChat(
                                args.GetInt(5), (CARD_MISS_TYPE)args.GetInt(6));
                        }

                        if ((CARD_MISS_TYPE)args.GetInt(6) != CARD_MISS_TYPE.NONE)
                        {
                            OnForcedRefreshPub();
                        }
                    }
                    break;
                case S2C_SUB_MSG.S2C_SUB_MSG_REFRESH:
                    {
                        OnRefreshCallBack(args);
                    }
                    break;
                // Free-count and card-pack replies are accepted and ignored.
                case S2C_SUB_MSG.S2C_SUB_MSG_FREE:
                    {
                    }
                    break;
                case S2C_SUB_MSG.S2C_SUB_MSG_NEW_CARDPACK:
                    {
                    }
                    break;
                case S2C_SUB_MSG.S2C_SUB_MSG_INTERACT_TIPS:
                    {
                        OnTipCallBack(args);
                    }
                    break;
                case S2C_SUB_MSG.S2C_SUB_MSG_RESET_COOL_DOWN:
                    {
                        // nValue is 3 here, so the cool-down payload is read from slots 3 to 5.
                        RestCardTimeCount(args, nValue);
                    }
                    break;
                case S2C_SUB_MSG.S2C_SUB_MSG_HANDLE_TASK:   // 处理任务返回
                    {
                        // A task reply carries its miss type one slot earlier than an interact
                        // reply, at slot 5, and passes -1 instead of a reply value as UpdateChat's
                        // first argument.
                        OnTaskHandle(args);

                        PubInterActPanelService interactService = API.UIService.Get<PubInterActPanelService>();
                        if (null != interactService)
                        {
                            interactService.UpdateInteract();
                            interactService.UpdateChat(
                                -1, (CARD_MISS_TYPE)args.GetInt(5));
                        }

                        if ((CARD_MISS_TYPE)args.GetInt(5) != CARD_MISS_TYPE.NONE)
                        {
                            OnForcedRefreshPub();
                        }
                    }
                    break;
                
                // A random-task reply does not touch the recruit panel itself; only the
                // interaction panel and the forced refresh react, using the same slots 5 and 6 as
                // an interact reply.
                case S2C_SUB_MSG.S2C_SUB_MSG_HANDLE_RANDOM: // 随机接受任务返回
                    {
                        PubInterActPanelService interactService = API.UIService.Get<PubInterActPanelService>();
                        if (null != interactService)
                        {
                            interactService.UpdateInteract();
                            interactService.UpdateChat(
                                args.GetInt(5), (CARD_MISS_TYPE)args.GetInt(6));
                        }

                        if ((CARD_MISS_TYPE)args.GetInt(6) != CARD_MISS_TYPE.NONE)
                        {
                            OnForcedRefreshPub();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Reads result, favor and reward from slots 3 to 5 and passes favor and reward to the
        /// panel whatever the result value is.
        /// </summary>
        void OnTaskHandle(VarStore args)
        {
            int nStart = 3;
            int nResult = args.GetInt(nStart++);

            int nFavor = args.GetInt(nStart++);
            int nReward = args.GetInt(nStart++);

            mPanel.OnTaskHandle(nFavor, nReward);
        }

        /// <summary>
        /// p must point at the first payload slot. The free count, price and time are read from p,
        /// p+1 and p+2, and the arrival of the reset then refreshes the pool with source None. A
        /// null or empty store does nothing.
        /// </summary>
        void RestCardTimeCount(VarStore varStore, int p)
        {
            if (null != varStore && varStore.GetCount() > 0)
            {
                int free = varStore.GetInt(p++);
                int num = varStore.GetInt(p++);
                long time = varStore.GetInt64(p++);

                if (null != mPanel)
                {
                    mPanel.RefreshCardsPool(CARD_PACK_SOURCE.None);
                }
            }
        }

        /// <summary>
        /// The panel is updated only when nResult is 1; in that case slots 4, 5 and 6 give the new
        /// hero id (0 when there is none), the reward and the index.
        /// </summary>
        void OnInterActResult(VarStore args)
        {
            int nStart = 3;
            int nResult = args.GetInt(nStart++);
            if (nResult == 1)
            {
                int nNewHeroId = args.GetInt(nStart++);  // 招纳的新武将ID，为0则无
                int nReward = args.GetInt(nStart++);
                int nIndex = args.GetInt(nStart++);
                mPanel.OnInterActResult(nNewHeroId, nReward, nIndex);
            }
        }

        /// <summary>
        /// Uses the same slot layout as OnTaskHandle, but forwards favor and reward only when slot
        /// 3 is 1.
        /// </summary>
        void OnHnadleTaskResult(VarStore args)
        {
            int nStart = 3;
            int nResult = args.GetInt(nStart++);
            if (nResult == 1)
            {
                int favor = args.GetInt(nStart++);  // 任务带来的好感度
                int nReward = args.GetInt(nStart++);  // 奖励的武将卡的数量
                mPanel.OnTaskHandle(favor, nReward);
            }
        }

        /// <summary>
        /// Each read moves nStart by exactly one slot, Int64 and string reads included, so with a
        /// result of 1 the card source lands in slot 8; removing or reordering an earlier read
        /// would shift it. Only that source reaches the panel.
        /// </summary>
        void OnRefreshCallBack(VarStore args)
        {
            int nStart = 3;
            int nResult = args.GetInt(nStart++);
            if (nResult == 1)
            {
                int nFavor = args.GetInt(nStart++);       // 好感度探索增加的好感度
                int free = args.GetInt(nStart++);       // 免费剩余次数
                int num = args.GetInt(nStart++);       // 猎探费用
                long time = args.GetInt64(nStart++);  // 可以再次刷新的时间
                CARD_PACK_SOURCE eType = (CARD_PACK_SOURCE)args.GetInt(nStart++);     // 刷新后武将卡来源
                int index = args.GetInt(nStart++);
                long uuid = args.GetInt64(nStart++);
                string strName = args.GetString(nStart++);
                mPanel.RefreshCardsPool(eType);
            }
        }

        /// <summary>
        /// Refreshes with CARD_PACK_SOURCE.None because the reply carried no source; it is called
        /// only from OnPubMsgHandler, after that method has checked mPanel.
        /// </summary>
        void OnForcedRefreshPub()
        {
            mPanel.RefreshCardsPool(CARD_PACK_SOURCE.None);
        }

        /// <summary>
        /// The whole reply store is passed to the panel, which decides which tip slots to read.
        /// </summary>
        void OnTipCallBack(VarStore args)
        {
            mPanel.OnTipCallBack(args);
        }

        #region Handler 窗体回调

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            // The panel's close event asks UIService to close this service instead of hiding
            // mPanel here.
            API.UIService.Close<PubRecruitPanelService>();
        }

        private void OnOpenHeroCardsPreview(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if (null != uiEvent && (null != uiEvent.data))
            {
                // The preview panel's parameters start with -1 as the exploration result and the
                // PREVIEW tab index, followed by the appended event data.
                VarStore param = VarStore.CreateVarStore();
                param.AddInt(-1); // 探索结果
                param.AddInt((int)HeroDropCardsPanel.TabType.PREVIEW);
                param.Append(uiEvent.data);
                API.UIService.Open<HeroDropCardsPanelService>(param);
            }
        }

        private void OnClickHeroBg(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if (null != uiEvent)
            {
                API.UIService.Open<PubInterActPanelService>(uiEvent.data);
            }
        }

        private void OnOpenHeroCardInfo(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if (null != uiEvent)
            {
                // Slot 0 of the event data must hold a General, or the click has no effect. Cards
                // whose type equals HeroManager.Card_Type.HeroCard open the hero card info panel,
                // and every other card type opens the material panel; both receive the full event
                // data.
                General general = uiEvent.data.GetObject(0) as General;
                if (null != general)
                {
                    if ((int)general.nCardType == (int)HeroManager.Card_Type.HeroCard) // 普通些
                    {
                        API.UIService.Open<NewHeroCardInfoPanelSvr>(uiEvent.data);
                    }
                    else
                    {
                        API.UIService.Open<HeroCardMaterialPanelService>(uiEvent.data);
                    }
                }
            }
        }

        void OnSendCustomMsgPub(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if (null != uiEvent)
            {
                // The event data is sent unchanged as the C2S_MSG_REFRESH_TAVERNPOOL request, so
                // the panel supplies the whole request body.
                Helper.Net.SendCustom(NetConst.C2S_MSG_REFRESH_TAVERNPOOL, uiEvent.data);
            }
        }      

        #endregion

        void OnCapitalChange(ObjectEvent oEvent)
        {
            if (mPanel != null)
            {
                // Slot 0 is cast with as, so an object that is not CapitalData reaches SetCapital
                // as null.
                CapitalData capitalData = oEvent.data.GetObject(0) as CapitalData;
                mPanel.SetCapital(capitalData);
            }
        }
    }
}
