/*
 * Shows the login reward panel after the server sends the reward list. Start registers the
 * SC_CLIENT handler and requests CS_LOGIN_REWARD_LIST. A list reply rebuilds the id-to-state
 * dictionary and shows the panel with the activity id; once the panel has shown, each dictionary
 * entry becomes a panel item. A click sends CS_LOGIN_REWARD_GET with the item's activity id, and
 * the get reply updates matching items in place and may open the award panel. Reset runs Stop and
 * then Start, which sends a fresh list request.
 */
using Civilization.Core.Var;
using Civilization.Core;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Net;
using Civilization.Core.Timer;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Lanuch.SystemText;
using System.Collections;
using System.Collections.Generic;

namespace Civilization.GameLogic.Service
{
    public class LoginActivityPanelService : BaseService
    {
        private LoginActivityPanel mPanel = null;
        //当前月千年兽兽累计宝箱领取状态
        private Dictionary<int, ClientActivityReward> dic = new Dictionary<int, ClientActivityReward>();
        /// <summary>
        /// 请求类型.-=Server.
        /// </summary>
        public enum CS_LOGIN_REWARD : int
        {
            CS_LOGIN_REWARD_LIST = 0,    //每日签到奖励列表
            CS_LOGIN_REWARD_GET = 1,    //领取签到奖励
            CS_LOGIN_WEEK_REWARD_LIST = 2,      //每周签到奖励列表
            CS_LOGIN_WEEK_REWARD_GET = 3,       //领取每周签到奖励
            CS_LOGIN_PAY_REWARD_LIST = 4,       //每日充值活动列表
            CS_LOGIN_PAY_REWARD_GET = 5,        //领取每日充值奖励
            CS_LOGIN_FB_REWARD_GET = 6,   //facebook新关注奖励
            CS_LOGIN_FB_REWARD_ACTIVE = 7,   //facebook待领取数量
            CS_ONE_WEEK_REWARD_LIST = 8,      //一周签到奖励列表
            CS_ONE_WEEK_REWARD_GET = 9,       //领取一周签到奖励
            CS_ONE_MONTY_REWARD_LIST = 10,       //当前月千年兽兽累计宝箱请求类型
            CS_ONE_MONTY_REWARD_GET = 11,        //领取请求类型
            CS_LEVELUP_REWARD_LIST = 12,        //第?段位签到奖励列表
            CS_LEVELUP_REWARD_GET = 13,         //领取第?段位签到奖励
        }
        /// <summary>
        /// 应答类型..<-Service.
        /// </summary>
        public enum SC_LOGIN_REWARD : int
        {
            SC_LOGIN_REWARD_LIST = 0,    //每日签到奖励列表
            SC_LOGIN_REWARD_GET = 1,    //领取签到奖励
            SC_LOGIN_WEEK_REWARD_LIST = 2,      //每周签到奖励列表
            SC_LOGIN_WEEK_REWARD_GET = 3,       //领取每周签到奖励
            SC_LOGIN_PAY_REWARD_LIST = 4,       //每日充值活动列表
            SC_LOGIN_PAY_REWARD_GET = 5,        //领取每日充值奖励 
            /// <summary>
            /// The two enums diverge at values 6 and 7; from 8 onward the request and reply values
            /// line up again.
            /// </summary>
            SC_LOGIN_PAY_REWARD_NOTIFY = 6,     //每日充值奖励通知
            SC_LOGIN_FB_REWARD_GET = 7,   //facebook新关注奖励
			SC_ONE_WEEK_REWARD_LIST = 8,      //一周签到奖励列表
            SC_ONE_WEEK_REWARD_GET = 9,       //领取一周签到奖励
            SC_ONE_MONTY_REWARD_LIST = 10,       //当前月千年兽兽累计宝箱响应类型
            SC_ONE_MONTY_REWARD_GET = 11,        //领取响应类型
            SC_LEVELUP_REWARD_LIST = 12,          //段位签到奖励列表
            SC_LEVELUP_REWARD_GET = 13,           //领取段位签到奖励
        }

        public LoginActivityPanelService() : base() { }

        public override bool Create()
        {
            return base.Create();
        }

        public override bool Start(VarStore varStore = null)
        {
            // Registered before the request below is sent, so its reply has a handler.
            API.Recived.RegistCustomCallback((ushort)ENetWorkCmd.SC_CLIENT, OnServerCustomLoginReward);
            VarStore msgData = VarStore.CreateVarStore();
            msgData.AddInt((int)CS_LOGIN_REWARD.CS_LOGIN_REWARD_LIST);
            Helper.Net.SendCustom((ushort)ENetWorkCmd.C2S_CLIENT_ACT, msgData);
            return base.Start(varStore);
        }

        public override bool Stop()
        {
            // mPanel is null until the first list reply, so a Stop before then only unregisters
            // the handler.
            if (mPanel != null)
            {
                mPanel.RemoveEventListener(UIEventType.UI_CLOSE, OnClosePanelEvent);
                mPanel.RemoveEventListener(UIEventType.CE_ShowEnd, OnPanelShow);
                mPanel.RemoveEventListener(EventType.CE_CLICK, OnGetLoginActivityAward);
                Helper.GUI.HidePanel<LoginActivityPanel>();
            }
            API.Recived.UnRegistCustomCallback((ushort)ENetWorkCmd.SC_CLIENT, OnServerCustomLoginReward);
            return base.Stop();
        }

        public override bool Reset()
        {
            // Stop detaches and hides, then Start re-registers and requests a new list, which
            // shows the panel again once it is answered.
            Stop();
            Start();
            return base.Reset();
        }

        public override bool Destroy()
        {
            if (mPanel != null)
            {
                Helper.GUI.DestroyPanel<LoginActivityPanel>();
                mPanel = null;
            }
            return base.Destroy();
        }

        #region 响应函数
        private void OnPanelShow(BubbleEventBase bEvent)
        {
            if (mPanel != null)
            {
                List<ClientActivityItem> list = new List<ClientActivityItem>();
                // Each item's Index is taken from its key's position i in this copied key list;
                // the get reply later uses Index to refresh the row.
                List<int> keys = new List<int>(dic.Keys);
                for (int i = 0; i < keys.Count; i++)
                {
                    int id = keys[i];
                    ClientActivityReward data = dic[id];
                    // Ids with no matching item from ActivityItemDataModel are left out of the
                    // panel.
                    ClientActivityItem item = ActivityItemDataModel.GetLoginActivityItem(id);
                    if (item != null)
                    {
                        item.Index = i;
                        // A null reward keeps the item's own state.
                        if (data != null)
                            item.State = data.State;
                        list.Add(item);
                    }
                }
                mPanel.InitLoginActivityData(new ArrayList(list));
            }
        }
        //关闭.
        private void OnClosePanelEvent(BubbleEventBase bEvent)
        {
            API.UIService.Close<LoginActivityPanelService>();
        }
        //领取登陆奖励. = 月宝箱奖励.
        private void OnGetLoginActivityAward(BubbleEventBase bEvent)
        {
            BubbleEvent uI = bEvent as BubbleEvent;
            if (uI != null && uI.data != null)
            {
                ClientActivityItem item = uI.data.GetObject(0) as ClientActivityItem;
                if (item != null)
                {
                    VarStore msgData = VarStore.CreateVarStore();
                    msgData.AddInt((int)CS_LOGIN_REWARD.CS_LOGIN_REWARD_GET);
                    // The reply's first int is matched against this ClientActivityID.
                    msgData.AddInt(item.ClientActivityID);
                    Helper.Net.SendCustom((ushort)Civilization.GameLogic.Net.ENetWorkCmd.C2S_CLIENT_ACT, msgData);
                }
            }
        }
        /// <summary>
        /// /响应.
        /// </summary>
        /// <param name="args"></param>
        private void OnServerCustomLoginReward(VarStore args)
        {
            // Reading starts at index 2, and each GetInt or GetString advances nPos.
            int nPos = 2;
            int nType = args.GetInt(nPos++);
            switch (nType)
            {
                case (int)SC_LOGIN_REWARD.SC_LOGIN_REWARD_LIST:
                    {
                        // Rebuilt on each list reply; when ids repeat, the first entry is kept.
                        dic.Clear();
                        int activityid = args.GetInt(nPos++);
                        // Each entry spans three slots (id, state, then a string), so count = 2
                        // reads slots 5 through 10.
                        int count = args.GetInt(nPos++);
                        for (int i = 0; i < count; ++i)
                        {
                            int id = args.GetInt(nPos++);
                            GetAwardState state = (GetAwardState)args.GetInt(nPos++);
                            string souUID = args.GetString(nPos++);
                            ClientActivityReward reward = new ClientActivityReward();
                            reward.ID = id;
                            reward.State = state;
                            if (!dic.ContainsKey(id))
                            {
                                dic.Add(id, reward);
                            }
                        }
                        VarStore ints = VarStore.CreateVarStore();
                        ints.AddInt(activityid);
                        // The reply's activity id is passed to the panel in a one-int store;
                        // OnPanelShow fills the items once showing ends.
                        mPanel = Helper.GUI.ShowPanel<LoginActivityPanel>(ints);
                        if (mPanel != null)
                        {
                            mPanel.AddEventListener(UIEventType.UI_CLOSE, OnClosePanelEvent);
                            mPanel.AddEventListener(UIEventType.CE_ShowEnd, OnPanelShow);
                            mPanel.AddEventListener(EventType.CE_CLICK, OnGetLoginActivityAward);
                        }
                        break;
                    }
                case (int)SC_LOGIN_REWARD.SC_LOGIN_REWARD_GET:
                    {
                        //领取签到奖励返回.
                        int activityID = args.GetInt(nPos++);
                        int id = args.GetInt(nPos++);
                        GetAwardState state = (GetAwardState)args.GetInt(nPos++);
                        if (mPanel != null)
                        {
                            ArrayList arrayList = mPanel.GetLoginActivityData();
                            if (arrayList != null)
                            {
                                for (int i = 0; i < arrayList.Count; i++)
                                {
                                    ClientActivityItem item = arrayList[i] as ClientActivityItem;
                                    // Items are matched by ClientActivityID against the reply's
                                    // activity id, not by the reward id, and every match is
                                    // updated.
                                    if (item != null && item.ClientActivityID.Equals(activityID))
                                    {
                                        item.State = state;
                                        //修改当前状态.
                                        mPanel.RefreshLoginActivityStatus(item, item.Index);
                                        // The award panel opens only when the id read from the
                                        // reply equals 1.
                                        if (id == 1)
                                        {
                                            //显示奖励物体.
                                            List<string> list = new List<string>();
                                            list.Add(item.AwardID);
                                            API.CommonUI.ShowAwardPanel(list);
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    }
            }

        }
        #endregion

    }
}
