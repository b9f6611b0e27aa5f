/*
 * Shows a daily login reward list and the total number of login days, and lets the player claim a
 * reward through custom network messages. Opening the panel sends a status query. The server's
 * list reply rebuilds the scroll rows from the local activity definitions. A claim click sends the
 * row's activity id. The operation-result reply updates the matching rows in place, and may show
 * an award panel. The reply handler is registered in OnStart and unregistered in OnDestroy, so
 * replies reach this panel only between those two calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

using Civilization.Core.Net;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.Core.Asset;
using Civilization.GameLogic.Model;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.View;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Panel that owns a login reward scroll list; rows are ClientActivityItem objects kept in the
    /// scroll rect's ObjectData.
    /// </summary>
    public class LoginActivityPart : ISubUI
    {
        private LoopVerticalScrollRect mScrollRect;
        private CText mCountDesc;

        public LoginActivityPart(GameObject go) : base(go, 0, false, false)
        {

        }

        public override void OnStart()
        {
            // A child lookup may come back null; every later use of mScrollRect and mCountDesc is
            // guarded, so a missing child disables only that part of the panel.
            mScrollRect = this.GetChild<LoopVerticalScrollRect>("LoopVerticalScrollRect");
            if (mScrollRect != null)
            {
                mScrollRect.SetCellClass<ClientActivityLoopScrollItem>();
                mScrollRect.AddEventListener(
                    ClientActivityLoopScrollItem.ClientActivityLoopScrollItemGetBtnClick,
                    GetBtnClick);
            }
                
            mCountDesc = this.GetChild<CText>("imgShadow/CountDesc");
            // OnDestroy must unregister the same code and method, or the destroyed panel would
            // keep receiving login reward replies.
            API.Recived.RegistCustomCallback(
                (int)CUSTOM_NET_RECEIVE.RECEIVE_SERVER_CODE_LOGIN_REWARD,
                OnServerCustomLoginReward);
        }

        /// <summary>
        /// 查询活动领取状态列表
        /// </summary>
        private void QueryRewardList()
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt((int)ReqLoginReward.QUERY_LOGIN_STATUS);
            Helper.Net.SendCustom((int)CUSTOM_NET.REQ_LOGIN_REWARD, args);
        }

        /// <summary>
        /// 每日登录奖励回复
        /// </summary>
        /// <param name="args"></param>
        private void OnServerCustomLoginReward(VarStore args)
        {
            // Reading starts after the header slots, and each read advances index by one, so
            // fields must be read in the exact order the server writes them.
            int index = (int)CSProto.SERVER_REV_HEARD_LEN;
            int subOp = args.GetInt(index++);
            switch (subOp)
            {
                case RevLoginReward.LOGIN_REWARD_LIST:// 每日登录奖励列表
                    Dictionary<int, ClientActivityReward> rewardDic = new Dictionary<int, ClientActivityReward>();
                    int totalDay = 0;
                    totalDay = args.GetInt(index++);
                    // Slot layout for a list reply, with header length H: subOp at H, totalDay at
                    // H+1, count at H+2, then three slots per entry; count 2 fills H+3 through
                    // H+8.
                    int count = args.GetInt(index++);
                    for (int i = 0; i < count; i++)
                    {
                        int id = args.GetInt(index++);
                        GetAwardState state = (GetAwardState)args.GetInt(index++);
                        // All three slots of an entry are read, including this string, so index
                        // lands on the next entry's id.
                        string itemIds = args.GetString(index++);

                        ClientActivityReward rewardItem = new ClientActivityReward();
                        rewardItem.ID = id;
                        rewardItem.State = state;
                        // If an id repeats, the first entry is kept and later duplicates are
                        // dropped.
                        if (!rewardDic.ContainsKey(id))
                        {
                            rewardDic.Add(id, rewardItem);
                        }
                    }

                    ShowCountDesc(totalDay);
                    ShowRewardItems(rewardDic);
                    break;
                case RevLoginReward.LOGIN_REWARD_OP_RESULT:// 领取操作结果返回
                    // A result reply carries the activity id, a taken flag and the new state, in
                    // that order.
                    int clientActivityID = args.GetInt(index++);
                    int taken = args.GetInt(index++);
                    GetAwardState opResult = (GetAwardState)args.GetInt(index++);
                    if (mScrollRect != null)
                    {
                        ArrayList dataList = mScrollRect.ObjectData;
                        if (dataList != null)
                        {
                            // The loop does not stop at the first match, so every row with this
                            // activity id is updated.
                            for (int i = 0; i < dataList.Count; i++)
                            {
                                ClientActivityItem item = dataList[i] as ClientActivityItem;
                                if (item != null && item.ClientActivityID.Equals(clientActivityID))
                                {
                                    //刷新内存数据
                                    item.State = opResult;
                                    //刷新界面显示
                                    RefreshLoginActivityStatus(item, item.Index);
                                    // Only taken == 1 shows the award panel, using the single
                                    // AwardID from the local row; other values just refresh the
                                    // state.
                                    if (taken == 1)//领取奖励后飘字
                                    {
                                        List<string> resultAwardItem = new List<string>();
                                        resultAwardItem.Add(item.AwardID);
                                        API.CommonUI.ShowAwardPanel(resultAwardItem);
                                    }
                                }
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 显示累积登陆总天数
        /// </summary>
        /// <param name="totalDay"></param>
        private void ShowCountDesc(int totalDay)
        {
            if (mCountDesc != null)
            {
                mCountDesc.text = API.Text.GetUIString("UI_LoginActivity_04", totalDay);
            }
        }

        /// <summary>
        /// 显示奖励列表
        /// </summary>
        /// <param name="rewardDic"></param>
        private void ShowRewardItems(Dictionary<int, ClientActivityReward> rewardDic)
        {
            ArrayList list = new ArrayList();

            List<int> keysList = new List<int>(rewardDic.Keys);
            for (int i = 0; i < keysList.Count; i++)
            {
                int id = keysList[i];
                ClientActivityReward reward = rewardDic[id];
                // Ids with no local activity definition are skipped, which leaves no gap in Index
                // because Index counts added rows, not keys.
                ClientActivityItem item = ActivityItemDataModel.GetLoginActivityItem(id);
                if (item != null)
                {
                    item.Index = list.Count;
                    if (reward != null)
                    {
                        // The server state overwrites the state on the local definition; a null
                        // reward leaves the definition's own state.
                        item.State = reward.State;
                    }
                    list.Add(item);
                }
            }

            if (mScrollRect != null)
            {
                // Clearing before filling replaces the previous rows, so a repeated list reply
                // does not append duplicates.
                mScrollRect.ClearCells(false);
                mScrollRect.SetObjectsToFill(list);
                mScrollRect.RefreshCells();
            }
        }

        /// <summary>
        /// 刷新每日登录的领取状态
        /// </summary>
        /// <param name="obj">item的Info</param>
        /// <param name="index">刷新的item的下标</param>
        public void RefreshLoginActivityStatus(object obj, int index)
        {
            if (mScrollRect != null)
            {
                mScrollRect.FreshSingleItem(obj, index);
            }
        }

        public override void Open(VarStore store)
        {
            base.Open(store);
            // Every open re-queries the server; the rows fill in later, when
            // OnServerCustomLoginReward handles the list reply.
            QueryRewardList();
        }

        private void GetBtnClick(BubbleEventBase bEvent)
        {
            BubbleEvent _event = bEvent as BubbleEvent;
            if (_event != null)
            {
                if (_event.data != null)
                {
                    // The row's cell puts its ClientActivityItem in slot 0; only its id is sent,
                    // and the row changes only when the result reply arrives.
                    ClientActivityItem _item = _event.data.GetObject(0) as ClientActivityItem;
                    if (_item != null)
                    {
                        VarStore mArgs = VarStore.CreateVarStore();
                        mArgs.AddInt((int)ReqLoginReward.GET_LOGIN_REWARD);
                        mArgs.AddInt(_item.ClientActivityID);
                        Helper.Net.SendCustom((int)CUSTOM_NET.REQ_LOGIN_REWARD, mArgs);
                    }
                }
            }
        }

        public override void Close()
        {
            base.Close();
        }

        public override void OnDestroy()
        {
            // The callback is removed before the scroll rect is torn down, so a late reply cannot
            // reach a half-destroyed panel.
            API.Recived.UnRegistCustomCallback(
                (int)CUSTOM_NET_RECEIVE.RECEIVE_SERVER_CODE_LOGIN_REWARD,
                OnServerCustomLoginReward);

            if (mScrollRect != null)
            {
                mScrollRect.ClearCells(false);
                mScrollRect.RemoveEventListener(
                    ClientActivityLoopScrollItem.ClientActivityLoopScrollItemGetBtnClick,
                    GetBtnClick);
                // With the field null, any later guarded call such as RefreshLoginActivityStatus
                // does nothing.
                mScrollRect = null;
            }
            base.OnDestroy();
        }
    }
}
