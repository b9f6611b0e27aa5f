/*
 * Runs the army activity reward panel over one custom server message. Start registers the reply
 * handler and sends a list request. The panel is shown only when the list reply arrives, after
 * that reply's per-activity states are stored in a dictionary. The panel's SetArmyReward event
 * merges those states into the activity items. A claim click sends a get request, and its reply
 * updates the matching row and can show the award. Requests and replies are told apart by a tag
 * int, so every read in OnServerCustomArmyReward must follow the field order of the incoming
 * message.
 */
using System.Collections.Generic;
using System.Collections;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.GameLogic;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Model;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.Event;
namespace Civilization.GameLogic.Service
{
    public class ArmyCntActivityService : BaseService
    {
        /// <summary>
        /// Tag values read from a reply at index 2; the list reply shows the panel, and the get
        /// reply updates one row.
        /// </summary>
        private enum SC_ARMY_REWARD
        {
            SC_ARMY_REWARD_LIST = 0,
            SC_ARMY_REWARD_GET = 1,
        }
        /// <summary>
        /// Tag values written as the first int of each request sent with
        /// CS_CUSTOM_MESSAGE_ACTIVITY_REWARD.
        /// </summary>
        private enum CS_ARMY_REWARD
        {
            CS_ARMY_REWARD_LIST = 0,
            CS_ARMY_REWARD_GET = 1,
        }

        /// <summary>
        /// Assigned only by the list reply, so it stays null between Start and that reply; every
        /// use checks it first.
        /// </summary>
        private ArmyCntActivityPanel mPanel;
        /// <summary>
        /// Activity state by client activity id from the latest list reply; cleared on each list
        /// reply and read only by OnPanelShow.
        /// </summary>
        private Dictionary<int, ClientActivityReward> dic = new Dictionary<int, ClientActivityReward>();

        public ArmyCntActivityService() { }

        public override bool Create()
        {
            return base.Create();
        }

        public override bool Start(VarStore varStore = null)
        {
            // The handler is registered before the list request goes out, so the reply has a
            // receiver.
            API.Recived.RegistCustomCallback(CustomMessageId.SC_CUSTOM_MESSAGE_ACTIVITY_REWARD, OnServerCustomArmyReward);

            // 发送请求.
            VarStore requestData = VarStore.CreateVarStore();
            requestData.AddInt((int)CS_ARMY_REWARD.CS_ARMY_REWARD_LIST);
            Helper.Net.SendCustom(CustomMessageId.CS_CUSTOM_MESSAGE_ACTIVITY_REWARD, requestData);
            return base.Start(varStore);
        }
        public override bool Stop()
        {

            // Stop removes the listeners and hides the panel but keeps mPanel, so a later Destroy
            // still destroys it.
            if (mPanel != null)
            {
                mPanel.RemoveEventListener((int)EventDefine.CloseArmyActivity, this.OnCloseEvent);
                mPanel.RemoveEventListener((int)EventDefine.SetArmyReward, this.OnPanelShow);
                mPanel.RemoveEventListener((int)EventDefine.GetArmyActivityAward, this.OnGetArmyActivityAward);

                Helper.GUI.HidePanel<ArmyCntActivityPanel>();
            }

            // Once unregistered, a list reply arriving after Stop no longer shows the panel.
            API.Recived.UnRegistCustomCallback(CustomMessageId.SC_CUSTOM_MESSAGE_ACTIVITY_REWARD, OnServerCustomArmyReward);
            return base.Stop();
        }

        public override bool Reset()
        {
            return base.Reset();
        }


        public override bool Destroy()
        {
            if (mPanel != null)
            {
                Helper.GUI.DestroyPanel<ArmyCntActivityPanel>();
                mPanel = null;
            }
            return base.Destroy();

        }

        /// <summary>
        /// 关闭界面;
        /// </summary>
        private void OnCloseEvent(BubbleEventBase bEvent)
        {
            API.UIService.Close<ArmyCntActivityService>();
        }

        /// <summary>
        /// 初始化数据;
        /// </summary>
        private void OnPanelShow(BubbleEventBase bEvent)
        {
            if (mPanel != null)
            {
                List<ClientActivityItem> list = new List<ClientActivityItem>();
                // The items come fresh from ActivityItemDataModel on each call; only those whose
                // id is in dic get their State overwritten, and the rest keep the state the model
                // gave them.
                ActivityItemDataModel.GetArmyActivityItems(ref list);
                for (int i = 0; i < list.Count; i++)
                {
                    ClientActivityItem currItem = list[i];
					if (currItem != null && dic.ContainsKey (currItem.ClientActivityID)) {
						ClientActivityReward itemModel = dic [currItem.ClientActivityID];
						if (itemModel != null) {
							currItem.State = itemModel.State;
						}
					}
                }
                mPanel.InitArmyActivityData(new ArrayList(list));
            }
        }

        /// <summary>
        /// 领取奖励
        /// </summary>
        private void OnGetArmyActivityAward(BubbleEventBase bEvent)
        {
            BubbleEvent btEvent = bEvent as BubbleEvent;
            if (btEvent != null && btEvent.data != null)
            {
                ClientActivityItem item = btEvent.data.GetObject(0) as ClientActivityItem;
                if (item != null)
                {
                    VarStore data = VarStore.CreateVarStore();
                    // Request layout is the get tag followed by the activity id.
                    data.AddInt((int)CS_ARMY_REWARD.CS_ARMY_REWARD_GET);
                    data.AddInt(item.ClientActivityID);
                    Helper.Net.SendCustom(CustomMessageId.CS_CUSTOM_MESSAGE_ACTIVITY_REWARD, data);
                }
            }
        }

        /// <summary>
        /// 响应返回
        /// </summary>
        private void OnServerCustomArmyReward(VarStore args)
        {
            // Reading starts at index 2, so the first two values of args are not read here. For
            // example, in a list reply the tag sits at 2, panelTab at 3 and count at 4, then three
            // values per entry follow, so with count 2 the entries fill indexes 5 to 10.
            int idx = 2;
            SC_ARMY_REWARD tag = (SC_ARMY_REWARD)args.GetInt(idx++);

            switch (tag)
            {
                case SC_ARMY_REWARD.SC_ARMY_REWARD_LIST:
                    {
                        dic.Clear();
                        int panelTab = args.GetInt(idx++);
                        int count = args.GetInt(idx++);
                        for (int i = 0; i < count; i++)
                        {
                            int clientId = args.GetInt(idx++);
                            GetAwardState state = (GetAwardState)args.GetInt(idx++);
							// The award id must be read even though it is not stored, because
							// skipping it would shift every later index by one.
							string awardId = args.GetString (idx++);
							ClientActivityReward item = new ClientActivityReward ();
							item.ID = clientId;
							item.State = state;
							// If the same id appears twice, the first entry is kept.
							if (!dic.ContainsKey (clientId)) {
								dic.Add (clientId, item);
							}
                        }

                        VarStore vStore = VarStore.CreateVarStore();
                        vStore.AddInt(panelTab);
                        // The panel opens with the reply's tab value as its only argument, and the
                        // three listeners are added each time a list reply arrives.
                        mPanel = Helper.GUI.ShowPanel<ArmyCntActivityPanel>(vStore);
                        if (mPanel != null)
                        {
                            mPanel.AddEventListener((int)EventDefine.CloseArmyActivity, this.OnCloseEvent);
                            mPanel.AddEventListener((int)EventDefine.SetArmyReward, this.OnPanelShow);
                            mPanel.AddEventListener((int)EventDefine.GetArmyActivityAward, this.OnGetArmyActivityAward);
                        }
                    }
                    break;
                case SC_ARMY_REWARD.SC_ARMY_REWARD_GET:
                    {
                        // Get reply layout after the tag: activity id, show flag, new state.
                        int clientId = args.GetInt(idx++);
                        int showAward = args.GetInt(idx++);
                        GetAwardState state = (GetAwardState)args.GetInt(idx++);
                        if (mPanel != null)
                        {
                            ArrayList itemList = mPanel.GetArmyActivityData();
                            if (itemList != null)
                            {
                                for (int i = 0; i < itemList.Count; i++)
                                {
                                    ClientActivityItem item = itemList[i] as ClientActivityItem;
                                    // Only the panel's item list changes here; dic is left as it
                                    // was, holding the state from the last list reply.
                                    if (item != null && item.ClientActivityID.Equals(clientId))
                                    {
                                        item.State = state;
                                        mPanel.RefreshArmyActivityStatus(item, item.Index);
                                        // A flag of 1 shows the item's single award id in the
                                        // common award panel; any other value only updates the
                                        // row.
                                        if (showAward == 1)
                                        {
                                            List<string> awards = new List<string>();
                                            awards.Add(item.AwardID);
                                            API.CommonUI.ShowAwardPanel(awards);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    break;
            }
        }
    }
}
