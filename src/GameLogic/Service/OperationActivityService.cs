/*
 * Runs the operation-activity panel and keeps its menu, award and limited-shop data in step with
 * server replies. Start shows the panel, hooks its UI events, registers the dynamic-activity
 * server callback and adds a per-frame update. When the panel reports it is shown, it requests the
 * activity list and shop data and registers the pay callback, which Stop later removes. Server
 * replies arrive as VarStore packets whose sub-command sits at slot 2. They rebuild the menu list,
 * fill per-activity award lists keyed by ActivityID, set red-dot flags and push the results to the
 * panel, which sorts award lists with ActivityAwardCompare before redrawing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Civilization.Core.Event;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using Civilization.Launch.Delegate;
using System.IO;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Core.UI;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.RedPoint;
namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Lifetime follows the BaseService overrides: Create, then Start and Stop (possibly repeated
    /// through Reset), then Destroy; Hide and Show only toggle the panel prefab while everything
    /// stays registered.
    /// </summary>
    public class OperationActivityService : BaseService
    {
        /// <summary>
        /// Sub-command codes written as the first int of every request on the dynamic-activity
        /// channel; they are sent as raw ints, so the numbering must match the server. Value 6 has
        /// no member and LIST_RED is pinned to 7.
        /// </summary>
        public enum CS_DYNAMIC_ACT
        {
            CS_DYNAMIC_ACT_LIST = 0,            // 动态活动列表
            CS_DYNAMIC_ACT_INFO,                // 动态活动详情
            CS_DYNAMIC_ACT_SUB_INFO,            // 子活动详情（比如排行的前几名）
            CS_DYNAMIC_ACT_GET_AWARD,           // 获取奖励
            CS_DYNAMIC_ACT_GET_RANK_LIST,       // 获取排行榜详情
            CS_DYNAMIC_ACT_GET_MYSELF_RANK,     // 获取自己的排名
            CS_DYNAMIC_ACT_LIST_RED = 7,        // 动态活动列表正常初始化
        };

		// 活动奖励字符串前缀
		private const string ACTIVITYAWARDPREFIX = "ACTIVITYAWARDPREFIX";

        // 服务端发消息
        public enum SC_DYNAMIC_ACT
        {
            /// <summary>
            /// Sub-command codes read from slot 2 of each dynamic-activity reply; the values run 0
            /// to 7 by position, and OnActivityEventHandler handles only LIST, INFO, SUB_INFO and
            /// GET_AWARD, ignoring the rest.
            /// </summary>
            SC_DYNAMIC_ACT_LIST = 0,            // 动态活动列表
            SC_DYNAMIC_ACT_INFO,                // 动态活动详情
            SC_DYNAMIC_ACT_SUB_INFO,            // 子活动详情（比如排行的前几名）
            SC_DYNAMIC_ACT_GET_AWARD,           // 获取奖励
            SC_DYNAMIC_ACT_GET_RANK_LIST,       // 获取排行榜详情
            SC_DYNAMIC_ACT_GET_MYSELF_RANK,     // 获取自己的排名
            SC_DYNAMIC_ACT_CHARGE_AWARD_AMOUNT, // 充值数额
            SC_DYNAMIC_ACT_LIST_RED,            // 动态活动列表正常初始化
        };

        /// <summary>
        /// Null when ShowPanel returned nothing or after Destroy; the handlers below check it
        /// before touching the panel.
        /// </summary>
        OperationActivityPanel mPanel = null;
        private int[] tempMenuData = new[] { 0, 1, 2 };
        private int[][] tempActivityData = new[]{
            new[] { 1, 2, 3 },
            new[] { 4, 5, 6 },
            new[] { 7, 8, 9 }
        };
        /// <summary>
        /// Menu entries in display order; each entry's Index is set to the list's Count when it is
        /// appended and renumbered after a removal, so Index stays equal to the entry's position.
        /// Destroy sets the field to null.
        /// </summary>
        private List<ActivityIndex> mActivityMenuData = new List<ActivityIndex>();
        // key: ActivityID
        private Dictionary<int, ActivityDetialInfo> mActivityDetialInfo = new Dictionary<int, ActivityDetialInfo>();
        // key: ActivityID, value: ActivityAward in this Activity
        // 如果actid下的所有任务都完成了，相应的actid的value也要改
        private Dictionary<int, List<ActivityAward>> mActivityAwardData = new Dictionary<int, List<ActivityAward>>();
        /// <summary>
        /// Limited-shop items parsed from pay replies; each REFRESH_ADD_ITEM_MALL reply appends to
        /// it, and the whole list is handed to the panel.
        /// </summary>
        private List<LimitShopData> mLimitShopData = new List<LimitShopData>();

        public OperationActivityService()
        {
            
        }

        /// <summary>
        /// Menu entry most recently chosen in the panel; the SUB_INFO reply compares against its
        /// ActivityID to decide whether the incoming award list belongs on screen.
        /// </summary>
        private ActivityIndex actIndex;

        /// <summary>
        /// Seconds accumulated from Time.deltaTime by OnUpdateHandler; reset to 0 once it passes
        /// 60.
        /// </summary>
        private float mTime = 0;

        public override bool Create()
        {            
            return base.Create();
        }

        /// <summary>
        /// Panel listeners are attached only when ShowPanel returns a panel, but the server
        /// callback and the frame update are registered either way, so Stop must remove them
        /// regardless of the panel.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            // 显示板子
            mPanel = Helper.GUI.ShowPanel<OperationActivityPanel>(varStore);

            if (mPanel != null)
            {
                // The show event is what triggers the first data requests, so nothing is fetched
                // until the panel reports it is displayed.
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.AddEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnShowHandler); // 界面显示后，判断是否有选中活动列表   
                mPanel.AddEventListener(OperationActivityPanel.SHOWACTIVITYDETAILINFO, OnShowActivityDetailInfo);
                mPanel.AddEventListener(OperationActivityPanel.GETACTIVITYAWARD, OnGetActivityAward); // 领取奖励

                // Raw event ids for the buy and icon buttons; they must match the ids the panel
                // dispatches, and Stop removes the same two.
                mPanel.AddEventListener(20001, BuyBtnClick); // 购买
                mPanel.AddEventListener(20002, IconBtnClick); // 关联图标                

            }
			// 注册协议
			API.Recived.RegistCustomCallback (
				Define.ServerMsgDefine.SERVER_CUSTOMMSG_DYNAMIC_ACTIVITY,
				OnActivityEventHandler
				);
            // Keyed by this service, so Stop can remove it with the owner alone.
            API.UpdateFrame.Add(this, OnUpdateHandler);

            return base.Start(varStore);
        }

        /// <summary>
        /// Undoes Start in mirror order: panel listeners, panel hide, activity callback and frame
        /// update, plus the pay callback that OnShowHandler registers.
        /// </summary>
        public override bool Stop()
        {
            // 关闭板子
            if (mPanel != null)
            {
                mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.RemoveEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnShowHandler);
                mPanel.RemoveEventListener(OperationActivityPanel.SHOWACTIVITYDETAILINFO, OnShowActivityDetailInfo);
                mPanel.RemoveEventListener(OperationActivityPanel.GETACTIVITYAWARD, OnGetActivityAward);

                mPanel.RemoveEventListener(20001, BuyBtnClick);
                mPanel.RemoveEventListener(20002, IconBtnClick);  

                // Hides rather than destroys the panel; only Destroy releases it and clears
                // mPanel.
                Helper.GUI.HidePanel<OperationActivityPanel>();
            }
            // 取消注册协议
            API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_DYNAMIC_ACTIVITY, OnActivityEventHandler);
            API.UpdateFrame.Remove(this);
            // The pay callback is registered in OnShowHandler, not in Start, so this is its only
            // matching removal.
            API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_PAY, OnGamePayCallBack);
            return base.Stop();
        }

        /// <summary>
        /// Destroys the panel and drops the menu list; the award dictionary and shop list are left
        /// as they are. Code that reads mActivityMenuData later checks it for null except the LIST
        /// case.
        /// </summary>
        public override bool Destroy()
        {
            if (mPanel != null)
            {
                Helper.GUI.DestroyPanel<OperationActivityPanel>();
                mPanel = null;
            }
            if (mActivityMenuData != null)
            {
                mActivityMenuData.Clear();
                mActivityMenuData = null;
            }

            return base.Destroy();
        }

        /// <summary>
        /// Stop then Start with no VarStore, so the panel is shown again with the default null
        /// store rather than the one first passed in.
        /// </summary>
        public override bool Reset()
        {
            Stop();
            Start();
            return base.Reset();
        }

        /// <summary>
        /// Slot 0 of the event data must hold a LimitShopData; anything else is ignored. The pay
        /// request carries, in this order, the literal int 13, the string "1", the item's ID and
        /// the literal int 1, and the server reads them by position.
        /// </summary>
        private void BuyBtnClick(BubbleEventBase bEvent)
        {
            BubbleEvent be = bEvent as BubbleEvent;
            if (be != null)
            {
                LimitShopData data = be.data.GetObject(0) as LimitShopData;
                if (data != null)
                {
                    VarStore vs = VarStore.CreateVarStore();
                    vs.AddInt(13);
                    vs.AddString("1");
                    vs.AddInt(data.ID);
                    vs.AddInt(1);
                    Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_PAY, vs);
                }
            }
        }

        private void IconBtnClick(BubbleEventBase bEvent)
        {
        }

        /// <summary>
        /// Like the activity handler, reading starts at slot 2, which holds the pay callback type;
        /// only REFRESH_ADD_ITEM_MALL is handled and other types fall through the switch untouched.
        /// </summary>
        private void OnGamePayCallBack(VarStore args)
        {
            int var_index = 2;
            PayShopCallBack eType = (PayShopCallBack)args.GetInt(var_index++);            

            switch(eType)
            {                
                case PayShopCallBack.REFRESH_ADD_ITEM_MALL:
                {
                    // A non-zero result code leaves the shop data and menu unchanged.
                    int ret = args.GetInt(var_index++);
                    if (ret == 0)
                    {                       
                        string itemMall = args.GetWideStr(var_index++);
                        // Records are separated by '|', with empty records dropped, and each
                        // record holds 16 ';'-separated fields.
                        string[] itemMallArray = API.StringHelper.Split(itemMall, '|', StringSplitOptions.RemoveEmptyEntries);
                        if (null != itemMallArray)
                        {
                            for (int i = 0; i < itemMallArray.Length; ++i)
                            {   
                                LimitShopData data = new LimitShopData();
                                string strItemMall = itemMallArray[i];
                                // StringSplitOptions.None keeps empty fields, so each field stays
                                // at its fixed position; a record with 15 or 17 fields fails the
                                // length check below.
                                string[] strInfo = API.StringHelper.Split(strItemMall, ';', StringSplitOptions.None);
                                if (null != strInfo && (strInfo.Length == 16))
                                {
                                    // Numeric fields go through IntParse with a fallback of 0, and
                                    // field 10 through BoolParse with false, so a malformed number
                                    // becomes 0 rather than stopping the loop.
                                    data.ID = API.StringHelper.IntParse(strInfo[0], 0);
                                    data.Name = strInfo[1];
                                    data.Color = API.StringHelper.IntParse(strInfo[2], 0);
                                    data.Price = API.StringHelper.IntParse(strInfo[3], 0);
                                    data.ItemID = strInfo[4];
                                    data.ItemDesc = strInfo[5];
                                    data.Type = API.StringHelper.IntParse(strInfo[6], 0);
                                    data.BeginTime = strInfo[7];
                                    data.EndTime = strInfo[8];
                                    data.Count = API.StringHelper.IntParse(strInfo[9], 0);
                                    data.Recommend = API.StringHelper.BoolParse(strInfo[10], false);
                                    data.Pop = API.StringHelper.IntParse(strInfo[11], 0);
                                    data.DisCount = API.StringHelper.IntParse(strInfo[12], 0);
                                    data.Priority = API.StringHelper.IntParse(strInfo[13], 0);
                                    data.ReFresh = API.StringHelper.IntParse(strInfo[14], 0);
                                    data.BgImage = strInfo[15];
                                }
                                // Added whether or not the 16-field check passed, so a short
                                // record still produces an item holding default values.
                                mLimitShopData.Add(data);
                            }
                            // One menu entry per non-empty reply, appended at the end with Index
                            // equal to the current count and ActivityID 2; DoubleActivity and
                            // FanliPart entries also use ActivityID 2, so lookups by that ID match
                            // all of them. A later LIST reply clears the menu and drops this
                            // entry.
                            if (itemMallArray.Length > 0)
                            {
                                ActivityIndex indexObj = new ActivityIndex();
                                int indexCount = mActivityMenuData.Count;
                                indexObj.Index = indexCount;
                                indexObj.ActivityID = 2;                          
                                indexObj.ActivityName = API.Text.GetUIString("LimitShopPart001");
                                indexObj.ActivityType = ACT_DYNAMIC_TYPE.OperationActivity;
                                mActivityMenuData.Add(indexObj);

                                if (null != mPanel)
                                {
                                    // The menu is re-sent before the shop data so the new shop
                                    // entry exists in the panel's menu when the items arrive.
                                    mPanel.InitMenuData(mActivityMenuData);
                                    mPanel.FreshLimitShopData(mLimitShopData);                                    
                                }                                
                            }
                        }
                    }
                }
                break;
            }
        }

        /// <summary>
        /// Closing goes through the UI service by type rather than calling Stop here.
        /// </summary>
        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<OperationActivityService>();
        }

        /// <summary>
        /// Runs each time the panel reports it is shown: requests the activity list, then registers
        /// the pay callback and requests the shop data.
        /// </summary>
        private void OnShowHandler(BubbleEventBase bEvent)
        {
            // 从服务端拿数据
            VarStore vs = VarStore.CreateVarStore();
            // The first int is CS_DYNAMIC_ACT_LIST (0); the reply is handled by the LIST case of
            // OnActivityEventHandler.
            vs.AddInt(0);
            vs.AddInt(0);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_DYNAMIC_ACTIVITY, vs);

            // Registered before the request at the end of this method so the shop reply finds a
            // handler; Stop removes it.
            API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_PAY, OnGamePayCallBack);           

            VarStore varStore = VarStore.CreateVarStore();
            // The literal 14 and string "1" are sent by position; the matching reply arrives in
            // OnGamePayCallBack.
            varStore.AddInt(14);
            varStore.AddString("1");
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_PAY, varStore);

        }

        /// <summary>
        /// Remembers the chosen entry in actIndex even when no request follows. ActiveTask,
        /// TreasureWelfare and login entries send nothing here; every other type requests both the
        /// activity detail and its award stages.
        /// </summary>
        private void OnShowActivityDetailInfo(BubbleEventBase bEvent)
        {
            BubbleEvent be = bEvent as BubbleEvent;
            if ((be != null) && (null != be.data))
            {
                // Stored before the type check, so choosing an ActiveTask entry still replaces the
                // previous selection, and award replies for the old entry stop being pushed to the
                // panel.
                actIndex = be.data.GetObject(0) as ActivityIndex;
                if ( (actIndex != null) &&
                    (actIndex.ActivityType != ACT_DYNAMIC_TYPE.ActiveTask) &&
                    (actIndex.ActivityType != ACT_DYNAMIC_TYPE.TreasureWelfare) &&
                    (actIndex.ActivityType != ACT_DYNAMIC_TYPE.DYNAMIC_ACT_TYPE_LOGIN)
                    )
                {
                    VarStore varStore = VarStore.CreateVarStore();
                    varStore.AddInt((int)CS_DYNAMIC_ACT.CS_DYNAMIC_ACT_INFO);
                    varStore.AddInt(actIndex.ActivityID);
                    // INFO and SUB_INFO replies are handled independently, so their arrival order
                    // does not matter.
                    Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_DYNAMIC_ACTIVITY, varStore);


                    // 请求奖励阶段详情消息包
                    VarStore subInfoRequest = VarStore.CreateVarStore();
                    subInfoRequest.AddInt((int)CS_DYNAMIC_ACT.CS_DYNAMIC_ACT_SUB_INFO);
                    subInfoRequest.AddInt(actIndex.ActivityID);
                    Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_DYNAMIC_ACTIVITY, subInfoRequest);
                }
            }
        }

        /// <summary>
        /// Only sends the claim; the local award state and red dot change when the server answers
        /// with SC_DYNAMIC_ACT_GET_AWARD.
        /// </summary>
        private void OnGetActivityAward(BubbleEventBase bEvent)
        {
            BubbleEvent be = bEvent as BubbleEvent;
            if ((be != null) && (null != be.data))
            {
                ActivityAward selectAward = be.data.GetObject(0) as ActivityAward;
                if (null != selectAward)
                {
                    VarStore vs = VarStore.CreateVarStore();
                    vs.AddInt((int)CS_DYNAMIC_ACT.CS_DYNAMIC_ACT_GET_AWARD);
                    vs.AddInt(selectAward.ActivityID);
                    // Both IDs come from the ActivityAward the panel passed in slot 0 of the event
                    // data.
                    vs.AddInt(selectAward.AwardID);
                    Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_DYNAMIC_ACTIVITY, vs);
                }
            }
        }

        // 判断新的动态活动表现形式是否开放
        public static bool OpenDynamicFun( ACT_DYNAMIC_TYPE type )
        {
			// Decides whether a locally built menu entry is offered. Types with no case here,
			// including the login, BattleArena, RuinsBattle and DoubleActivity types, fall to
			// default and are always open; CollectPart is open unconditionally.
			switch(type)
			{
				case ACT_DYNAMIC_TYPE.ActiveTask:
					return API.GameFunc.GetGameFuncSate( GameFuncSwitch.SWITCH_FUNCTION.SWITCH_FUNCTION_ACTIVETASK );
				case ACT_DYNAMIC_TYPE.TreasureWelfare:
					return API.GameFunc.GetGameFuncSate( GameFuncSwitch.SWITCH_FUNCTION.SWITCH_FUNCTION_TREASUREWELFARE );
                case ACT_DYNAMIC_TYPE.BigTreasureWelfare:
                    return API.GameFunc.GetGameFuncSate(GameFuncSwitch.SWITCH_FUNCTION.SWITCH_FUNCTION_BIG_TREASUREWELFARE);
				case ACT_DYNAMIC_TYPE.CollectPart:                    
                    return true;
                case ACT_DYNAMIC_TYPE.WorldSingularity:
                {
                    // Open only when the WorldTrendDataService exists and its CurAgeId is at least
                    // 4; for example CurAgeId 3 gives false, and a missing service also gives
                    // false.
                    WorldTrendDataService service = API.DataService.Get<WorldTrendDataService>();
                    if (service != null && (int)service.CurAgeId >= 4)
                    {
                        return true;
                    }
                    return false;
                }
                case ACT_DYNAMIC_TYPE.FanliPart:
                    return API.GameFunc.GetGameFuncSate(GameFuncSwitch.SWITCH_FUNCTION.SWITCH_FUNCTION_GLOBAL_EAIGIFT);

                default:
					return true;
			}
        }

        /// <summary>
        /// 收到动态活动信息
        /// <summary>
        private void OnActivityEventHandler(VarStore args)
        {
            // The first two slots are not read here; slot 2 holds the sub-command and each case
            // reads its payload from slot 3 on, advancing var_index once per value in the server's
            // order.
            int var_index = 2;
            SC_DYNAMIC_ACT type = (SC_DYNAMIC_ACT)args.GetInt(var_index++);
            switch (type)
            {
                //SC_DYNAMIC_ACT_LIST
                //动态活动列表
                case OperationActivityService.SC_DYNAMIC_ACT.SC_DYNAMIC_ACT_LIST:
                    {
                        {
                            // 伪数据
                            {
                                // The LIST case rebuilds the menu from scratch: local entries in a
                                // fixed order, each allowed by OpenDynamicFun, then the server's
                                // entries, then FanliPart last.
                                ActivityIndex index = null;
                                // Clearing also removes any shop entry OnGamePayCallBack appended,
                                // so the menu keeps it only when the shop reply arrives after this
                                // one.
                                mActivityMenuData.Clear();

                                if (OpenDynamicFun(ACT_DYNAMIC_TYPE.ActiveTask))
                                {
                                    index = new ActivityIndex();
                                    // Index follows the running count, so skipped entries leave no
                                    // gaps; for example, with ActiveTask and login open and
                                    // TreasureWelfare closed, the entries get 0 and 1 and
                                    // BattleArena gets 2.
                                    index.Index = mActivityMenuData.Count;
                                    // ActiveTask, login, BattleArena, RuinsBattle and
                                    // WorldSingularity all use ActivityID 0, and the red-dot
                                    // updates in SUB_INFO and GET_AWARD set BeRed on every entry
                                    // whose ID matches.
                                    index.ActivityID = 0;
                                    index.ActivityName = API.Text.GetUIString("UI_DailyActivity_05");// 活跃任务
                                    index.ActivityType = ACT_DYNAMIC_TYPE.ActiveTask;  
                                    // The panel reads this red-point type to decide which
                                    // red-point source drives the entry's dot.
                                    index.redpointType = RedPointType.RED_TYPE_VITALITYTASK;
                                    mActivityMenuData.Add(index);
                                }

                                if ( OpenDynamicFun( ACT_DYNAMIC_TYPE.DYNAMIC_ACT_TYPE_LOGIN) )
                                {
                                    index = new ActivityIndex();
                                    index.Index = mActivityMenuData.Count;
                                    index.ActivityID = 0;
                                    index.ActivityName = API.Text.GetUIString("UI_LoginActivity_01");
                                    index.ActivityType = ACT_DYNAMIC_TYPE.DYNAMIC_ACT_TYPE_LOGIN;
                                    index.redpointType = RedPointType.RED_TYPE_LOGIN_ACTIVITY;
                                    mActivityMenuData.Add( index );
                                }

                                if (OpenDynamicFun(ACT_DYNAMIC_TYPE.TreasureWelfare))
                                {
                                    index = new ActivityIndex();
                                    index.Index = mActivityMenuData.Count;
                                    index.ActivityID = 1;
                                    index.ActivityName = API.Text.GetUIString("UI_DailyActivity_03");
                                    index.ActivityType = ACT_DYNAMIC_TYPE.TreasureWelfare;
                                    index.redpointType = RedPointType.RED_TYPE_TREASURE;
                                    mActivityMenuData.Add(index);
                                }

                                if (OpenDynamicFun(ACT_DYNAMIC_TYPE.BattleArena))
                                {
                                    index = new ActivityIndex();
                                    index.Index = mActivityMenuData.Count;
                                    index.ActivityID = 0;
                                    index.ActivityName = API.Text.GetUIString("UI_BattleArena_01");
                                    index.ActivityType = ACT_DYNAMIC_TYPE.BattleArena;
                                    index.redpointType = RedPointType.RED_TYPE_BATTLEARENA;
                                    mActivityMenuData.Add(index);
                                }

                                // 采矿
                                if (OpenDynamicFun(ACT_DYNAMIC_TYPE.CollectPart))
                                {
                                    index = new ActivityIndex();
                                    index.Index = mActivityMenuData.Count;
                                    // The ID is a fixed value set here and not read from the
                                    // reply.
                                    index.ActivityID = 1234;
                                    index.ActivityName = API.Text.GetUIString("UI_WildExplore");
                                    index.ActivityType = ACT_DYNAMIC_TYPE.CollectPart;
                                    index.redpointType = RedPointType.RED_TYPE_WORLD_LAND_COLLECT;
                                    mActivityMenuData.Add(index);
                                }

                                if (OpenDynamicFun(ACT_DYNAMIC_TYPE.RuinsBattle))
                                {
                                    index = new ActivityIndex();
                                    index.Index = mActivityMenuData.Count;
                                    index.ActivityID = 0;
                                    index.ActivityName = API.Text.GetUIString("UI_Ruins_01");
                                    index.ActivityType = ACT_DYNAMIC_TYPE.RuinsBattle;
                                    index.redpointType = RedPointType.RED_TYPE_RUINSBATTLE;
                                    mActivityMenuData.Add(index);
                                }

                                // 新开大福利活动
                                if(OpenDynamicFun(ACT_DYNAMIC_TYPE.BigTreasureWelfare))
                                {
                                    index = new ActivityIndex();
                                    index.Index = mActivityMenuData.Count;
                                    // No redpointType is set for this entry, unlike its
                                    // neighbours, so it keeps the ActivityIndex default.
                                    index.ActivityID = 110;
                                    index.ActivityName = API.Text.GetUIString("UI_DailyActivity_16");
                                    index.ActivityType = ACT_DYNAMIC_TYPE.BigTreasureWelfare;
                                    mActivityMenuData.Add(index);
                                }
                                if (OpenDynamicFun(ACT_DYNAMIC_TYPE.WorldSingularity))
                                {
                                    index = new ActivityIndex();
                                    index.Index = mActivityMenuData.Count;
                                    index.ActivityID = 0;
                                    index.ActivityName = API.Text.GetUIString("UI_ExploringSingularityInWorld");
                                    index.ActivityType = ACT_DYNAMIC_TYPE.WorldSingularity;
                                    index.redpointType = RedPointType.RED_TYPE_WORLD_SIN_SEED;
                                    mActivityMenuData.Add(index);
                                }

                                if (OpenDynamicFun(ACT_DYNAMIC_TYPE.DoubleActivity))
                                {
                                    index = new ActivityIndex();
                                    index.Index = mActivityMenuData.Count;
                                    index.ActivityID = 2;
                                    index.ActivityName = API.Text.GetUIString("DoubleActivityPart001");
                                    index.ActivityType = ACT_DYNAMIC_TYPE.DoubleActivity;
                                    mActivityMenuData.Add(index);
                                }
                                                     
                            }
                        }

                        // 选中周期信息
                        int cycle = args.GetInt(var_index++);

                        // The cycle value at slot 3 is read only to step past it; the entry count
                        // sits at slot 4, and entries start at slot 5 with four values each (ID,
                        // name, type, open-red flag). With percount 2 the first entry uses slots 5
                        // to 8 and the second 9 to 12. The loop counter starts at 3 but only fixes
                        // the number of passes.
                        int percount = args.GetInt(var_index++);
                        for (int iIndex = 3; iIndex < percount + 3; ++iIndex)
                        {
                            ActivityIndex index = new ActivityIndex();
                            index.Index = mActivityMenuData.Count;
                            index.ActivityID = args.GetInt(var_index++);
                            index.ActivityName = args.GetWideStr(var_index++);
                            // Rewrites the name in place for the current language version before
                            // it is stored.
                            API.StringHelper.ResolveMoreLanguage(Launch.Language.Language.LanguageVersion, ref index.ActivityName);
                            index.ActivityType = (ACT_DYNAMIC_TYPE)args.GetInt(var_index++);
                            index.BeOpenRed = args.GetInt(var_index++);

                            // Mirrors LaunchInfo.bInternet; it feeds both the skip rule for ID 999
                            // and the filter for IDs 501 to 899.
                            bool bNeedCheckInternet = false;
                            if (Launch.LaunchInfo.bInternet)
                            {
                                bNeedCheckInternet = true;
                            }
                            // 测试编号
                            if ((API.Role.ClientType != 0 || bNeedCheckInternet) && index.ActivityID == 999)
                            {
                                // Skipped entries are neither added nor queried, and the following
                                // entries keep contiguous indices because Index is only used once
                                // an entry is added.
                                continue;
                            }

                            // 微信2.0跟小72.1功能: (针对发正式版
                            if (index.ActivityID < 900 && index.ActivityID > 500)
                            {                              
                                // IDs 501 to 899 are kept only when ClientType is 0 or 2,
                                // bInternet is set, or bSteam is set; the ID check inside is
                                // always true in this range. For example, ID 600 with ClientType 1
                                // and both flags off is dropped silently.
                                if ((API.Role.ClientType == 0 ||
                                    API.Role.ClientType == 2 ||
                                    bNeedCheckInternet) ||
                                    (Launch.LaunchInfo.bSteam && index.ActivityID != 999))
                                {
                                    // Kept entries request both the detail and the award stages,
                                    // like the selection handler does.
                                    mActivityMenuData.Add(index);
                                    // 请求奖励目标信息
                                    VarStore varStore = VarStore.CreateVarStore();
                                    varStore.AddInt((int)CS_DYNAMIC_ACT.CS_DYNAMIC_ACT_INFO);
                                    varStore.AddInt(index.ActivityID);
                                    Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_DYNAMIC_ACTIVITY, varStore);

                                    // 请求奖励阶段详情
                                    VarStore subInfoRequest = VarStore.CreateVarStore();
                                    subInfoRequest.AddInt((int)CS_DYNAMIC_ACT.CS_DYNAMIC_ACT_SUB_INFO);
                                    subInfoRequest.AddInt(index.ActivityID);
                                    Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_DYNAMIC_ACTIVITY, subInfoRequest);
                                }
                            }
                            // 微信2.0跟小72.1功能: (针对发正式版
                            else if (index.ActivityID == 998)
                            {
                                // ID 998 requests only the detail, not the award stages, so no
                                // award list is built for it unless the server sends SUB_INFO for
                                // it some other way.
                                mActivityMenuData.Add(index);
                                // 请求奖励目标信息
                                VarStore varStore = VarStore.CreateVarStore();
                                varStore.AddInt((int)CS_DYNAMIC_ACT.CS_DYNAMIC_ACT_INFO);
                                varStore.AddInt(index.ActivityID);
                                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_DYNAMIC_ACTIVITY, varStore);
                            }
                            // 推荐给好友功能:    特殊ID显示
                            else
                            {
                                // Every other ID, including 999 when it was not skipped above, is
                                // added and requests both the detail and the award stages.
                                mActivityMenuData.Add(index);
                                // 请求奖励目标信息
                                VarStore varStore = VarStore.CreateVarStore();
                                varStore.AddInt((int)CS_DYNAMIC_ACT.CS_DYNAMIC_ACT_INFO);
                                varStore.AddInt(index.ActivityID);
                                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_DYNAMIC_ACTIVITY, varStore);

                                // 请求奖励阶段详情
                                VarStore subInfoRequest = VarStore.CreateVarStore();
                                subInfoRequest.AddInt((int)CS_DYNAMIC_ACT.CS_DYNAMIC_ACT_SUB_INFO);
                                subInfoRequest.AddInt(index.ActivityID);
                                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_DYNAMIC_ACTIVITY, subInfoRequest);
                            }
                        }

                        // Appended after the server's entries, so when open it is always the last
                        // menu item.
                        if (OpenDynamicFun(ACT_DYNAMIC_TYPE.FanliPart))
                        {
                            ActivityIndex index = new ActivityIndex();
                            index.Index = mActivityMenuData.Count;
                            index.ActivityID = 2;
                            index.ActivityName = API.Text.GetUIString("FanliPart001");
                            index.ActivityType = ACT_DYNAMIC_TYPE.FanliPart;
                            mActivityMenuData.Add(index);
                        }

                        if (null != mPanel)
                        {
                            // The panel receives the live list object, so later changes to entries
                            // (BeRed, Index) are seen once it refreshes.
                            mPanel.InitMenuData(mActivityMenuData);
                        }
                    }
                    break;

                //SC_DYNAMIC_ACT_INFO
                //动态活动详情
                case OperationActivityService.SC_DYNAMIC_ACT.SC_DYNAMIC_ACT_INFO:
                    {
                        // Reads eleven values in fixed order starting at slot 3, with the begin
                        // and end times as 64-bit values; a fresh object is built each time and
                        // handed straight to the panel.
                        ActivityDetialInfo detail = new ActivityDetialInfo();
                        detail.ActivityID = args.GetInt(var_index++);
                        detail.ActivityType = (ACT_DYNAMIC_TYPE)args.GetInt(var_index++);
                        detail.ActivityBelongType = (ACT_BELONG_TYPE)args.GetInt(var_index++);
                        detail.IsAuto = args.GetInt(var_index++);
                        detail.Status = args.GetInt(var_index++);
                        detail.CanJoin = args.GetInt(var_index++);
                        detail.Name = args.GetWideStr(var_index++);
                        // Name and description are rewritten in place for the current language
                        // version.
                        API.StringHelper.ResolveMoreLanguage( Launch.Language.Language.LanguageVersion, ref detail.Name );
                        detail.Desc = args.GetWideStr(var_index++);
                        API.StringHelper.ResolveMoreLanguage( Launch.Language.Language.LanguageVersion, ref detail.Desc );
                        detail.BeginTime = args.GetInt64(var_index++);
                        detail.EndTime = args.GetInt64(var_index++);
                        detail.OnLineTime = args.GetInt(var_index++);
                        if (mPanel != null)
                            mPanel.InitActivityDetail(detail);
                    }
                    break;

                //SC_DYNAMIC_ACT_SUB_INFO
                // 子活动详情：
                case OperationActivityService.SC_DYNAMIC_ACT.SC_DYNAMIC_ACT_SUB_INFO:
                    {
                        // 抓取关键参数，构造对象
                        int actId = args.GetInt(var_index++);
                        // Slot 3 holds the activity ID, slot 4 its type and slot 5 the award
                        // count; each award then takes seven slots.
                        ACT_DYNAMIC_TYPE actType = (ACT_DYNAMIC_TYPE)args.GetInt(var_index++);
                        // With a count of 2, the first award reads slots 6 to 12 and the second 13
                        // to 19; a count of 0 leaves the activity with an empty list and its menu
                        // entry un-red.
                        int photoPartCount = args.GetInt(var_index++);

                        // 容器实例化
                        if (!mActivityAwardData.ContainsKey(actId))
                        {
                            // The first reply for an ID creates its list; later replies clear and
                            // reuse the same list, so the dictionary keeps one list per ID.
                            List<ActivityAward> actAwardList = new List<ActivityAward>();
                            mActivityAwardData.Add(actId, actAwardList);
                        }
                        else
                        {

                            // Clearing replaces the old awards completely; GET_AWARD then finds
                            // only the awards from the latest reply.
                            mActivityAwardData[actId].Clear();
                        }
                        List<ActivityAward> actAwards = mActivityAwardData[actId];

                        // bExistCanGet drives the menu red dot; bExistHasGot is only used to
                        // remove the entry with ID 999.
                        bool bExistCanGet = false; // 这个子活动下面有没有可领的奖励
                        bool bExistHasGot = false;
                        // Per award, in order: ID, name, content, target conditions, current
                        // conditions, state and claimed count; Index is the award's position in
                        // the reply and serves as the tie-break when sorting.
                        for (int iIndex = 0; iIndex < photoPartCount; ++iIndex)
                        {
                            ActivityAward actAward = new ActivityAward();
                            actAward.Index = iIndex;
                            actAward.ActivityID = actId;
                            actAward.ActivityType = actType;
                            actAward.AwardID = args.GetInt(var_index++);
                            actAward.Name = args.GetWideStr(var_index++);
                            API.StringHelper.ResolveMoreLanguage( Launch.Language.Language.LanguageVersion, ref actAward.Name );
                            string awardContent = args.GetString(var_index++);
                            string awardContions = args.GetString(var_index++);
                            string awardCurConditions = args.GetString(var_index++);
                            actAward.GState = (GetAwardState)args.GetInt(var_index++);
                            actAward.GetCount = args.GetInt(var_index++);

                            // 构造客户端用AwardID
                            actAward.ClientAwardID = ACTIVITYAWARDPREFIX + actAward.AwardID;
                            // 解析目标要求条件
                            int awardCondition = 0;
                            // The target is the first '-' part of the second ':' field; for
                            // example "x:30-50" gives 30. A string with fewer than two fields or
                            // an empty second field leaves 0.
                            string[] condition = API.StringHelper.Split(awardContions, ':', StringSplitOptions.RemoveEmptyEntries);
                            if ((null != condition) && (condition.Length > 1))
                            {
                                string conditionStr = condition[1];
                                if (!string.IsNullOrEmpty(conditionStr))
                                {
                                    string[] subCondition = API.StringHelper.Split(conditionStr, '-', StringSplitOptions.RemoveEmptyEntries);
                                    if ((null != subCondition) && (subCondition.Length > 0))
                                    {
                                        awardCondition = API.StringHelper.IntParse(subCondition[0], 0);
                                    }
                                }
                            }
                            actAward.AwardCondition = awardCondition;


                            // 解析目标当前条件
                            int awardCurCondition = 0;
                            // The current value is the whole second ':' field with no '-' split,
                            // so "x:12" gives 12; a missing field leaves 0.
                            string[] curCondition = API.StringHelper.Split(awardCurConditions, ':', StringSplitOptions.RemoveEmptyEntries);
                            if ((null != curCondition) && (curCondition.Length > 1))
                            {
                                string conditionStr = curCondition[1];
                                if (!string.IsNullOrEmpty(conditionStr))
                                {
                                    awardCurCondition = API.StringHelper.IntParse(conditionStr, 0);
                                }
                            }
                            actAward.AwardCurCondition = awardCurCondition;

                            string icon = string.Empty;
                            string itemStr = string.Empty;
                            string composeStr = string.Empty;
                            // 解析奖励分项
                            string[] strRst = API.StringHelper.Split(awardContent, ';', StringSplitOptions.None);
                            if (strRst.Length > 0)
                            {
                                icon = strRst[0];
                            }
                            if (strRst.Length > 1)
                            {
                                itemStr = strRst[1];
                            }
                            if (strRst.Length > 2)
                            {
                                composeStr = strRst[2];
                            }
                            // 构造奖励信息
                            DRewardInfo rewardInfo = new DRewardInfo(
                                actAward.ClientAwardID, actAward.Name,
                                icon, itemStr, string.Empty,
                                string.Empty, string.Empty, composeStr,
                                string.Empty);
                            // GetAwardItemCellData fills this list from the reward info; GET_AWARD
                            // later turns it into cells for the award popup.
                            List<AwardItemData> awards = new List<AwardItemData>();
                            AwardItemCellDataModel.GetAwardItemCellData(rewardInfo, ref awards);
                            actAward.AwardContent = awards;

                            actAwards.Add(actAward);

                            // Only CAN sets the red flag; GOT is tracked separately and other
                            // states set neither.
                            if (actAward.GState == GetAwardState.ACT_AWARD_STATE_CAN)
	                        {
                                bExistCanGet = true;
	                        }
                            else if (actAward.GState == GetAwardState.ACT_AWARD_STATE_GOT)
                            {
                                bExistHasGot = true;
                            }
                        }

                        // 子活动下有可领的奖励，告知上层菜单子活动显示小红点
                        if ((null != mActivityMenuData))
                        {
                            // Holds the entry with ID 999 so it can be removed after the scan
                            // without changing the list while it is being looped over.
                            ActivityIndex loginIndex = null;
                            for (int iIndex = 0; iIndex < mActivityMenuData.Count; ++iIndex)
						    {
                                ActivityIndex menuIndex = mActivityMenuData[iIndex];
							    if (menuIndex != null)
	                            {
                                    // Every entry whose ID matches is updated, so entries sharing
                                    // an ID share the same dot.
                                    if (menuIndex.ActivityID == actId)
                                    {
                                        if (bExistCanGet)
	                                    {
                                            menuIndex.BeRed = true;
	                                    }
                                        else
                                        {
                                            menuIndex.BeRed = false;
                                        }
                                    }

                                    if (menuIndex.ActivityID == 999)
                                    {
                                        loginIndex = menuIndex;
                                    }
	                            }
						    }

                            //要是登陆有礼奖励已领取了，则登陆有礼图标消失。
                            if ((actId == 999) && (null != loginIndex) && bExistHasGot)
                            {
                                // The ID-999 entry leaves the menu once its reply contains an
                                // award already in GOT state; the entries after it are renumbered,
                                // so removing position 3 of 6 turns 4 and 5 into 3 and 4.
                                mActivityMenuData.Remove(loginIndex);

                                // 重新整理索引。
                                for (int iIndex = 0; iIndex < mActivityMenuData.Count; ++iIndex)
				                {
                                    ActivityIndex menuIndex = mActivityMenuData[iIndex];
					                if (menuIndex != null)
	                                {
                                        menuIndex.Index = iIndex;
	                                }
				                }
                                // 刷新界面。
                                mPanel.InitMenuData( mActivityMenuData );
                            }
						}

                        // 如果选中活动是该子活动，则刷新对应数据
                        if (null != mPanel)
                        {
                            // The award list is pushed only when it belongs to the selected entry;
                            // the panel gets an ArrayList copy, which FreshAwardUI then sorts and
                            // redraws.
                            if (null != actIndex && actIndex.ActivityID == actId)
                            {
                                mPanel.InitActivityAward(new System.Collections.ArrayList(actAwards));
                                FreshAwardUI();
                            }

                            // 刷新菜单数据
                            mPanel.RefreshMenuData();
                        }
                    }
                    break;

                //SC_DYNAMIC_ACT_GET_AWARD
                // 奖励领取成功通知
                case OperationActivityService.SC_DYNAMIC_ACT.SC_DYNAMIC_ACT_GET_AWARD:
                    {
                        // Slots 3 to 7 hold activity ID, award ID, claim count, new state and new
                        // claimed count; the claim count only controls whether the popup is shown.
                        int actID = args.GetInt(var_index++);   // 大活动ID
                        int awardID = args.GetInt(var_index++); // 礼包ID
                        int receCount = args.GetInt(var_index++);
                        int awardState = args.GetInt(var_index++);  // 改变后状态
                        int getCount = args.GetInt(var_index++);

                        // 数据修改
                        if (mActivityAwardData.ContainsKey(actID))
                        {
                            // A reply for an activity with no stored list changes nothing locally.
                            List<ActivityAward> actAwards = mActivityAwardData[actID];
                            if (null != actAwards)
                            {
                                ActivityAward selectAward = null;
                                bool bOtherGet = false;
                                // 修改领取的礼包状态
                                for (int iIndex = 0; iIndex < actAwards.Count; ++iIndex)
                                {
                                    // One pass both updates the claimed award and checks whether
                                    // any award is still CAN after the update. With two CAN awards
                                    // where the first comes back GOT, the second keeps bOtherGet
                                    // true and the menu dot stays on.
                                    ActivityAward award = actAwards[iIndex];
                                    if ((null != award) && award.AwardID.Equals(awardID))
                                    {
                                        selectAward = award;
                                        selectAward.GState = (GetAwardState)awardState;
                                        selectAward.GetCount = getCount;

                                    }
                                    // 检索这个子活动里面还有没有可领的奖励，
                                    // 有则改子活动的状态为可领，
                                    // 没有则改可领状态为不可领
                                    if (award.GState == GetAwardState.ACT_AWARD_STATE_CAN)
                                    {
                                        bOtherGet = true;
                                    }
                                }

                                if (null != mActivityMenuData)
                                {
                                    for (int iIndex = 0; iIndex < mActivityMenuData.Count; ++iIndex)
                                    {
                                        ActivityIndex menuIndex = mActivityMenuData[iIndex];
                                        if ((null != menuIndex) && (menuIndex.ActivityID == actID))
                                        {
                                            if (bOtherGet)
                                            {
                                                menuIndex.BeRed = true;
                                            }
                                            else
                                            {
                                                menuIndex.BeRed = false;
                                            }
                                        }
                                    }
                                }

                                // The panel refresh and the popup happen only when the award ID
                                // was found in the stored list.
                                if (null != selectAward)
                                {                                   
                                    // 刷新界面
                                    if (null != mPanel)
                                    {
                                        // Sorting again moves the claimed award behind the CAN
                                        // ones.
                                        FreshAwardUI();

                                        // 刷新菜单数据
                                        mPanel.RefreshMenuData();
                                    }

                                    // 弹出道具领取面板
                                    if (receCount == 1 && null != selectAward.AwardContent)
                                    {
                                        // The popup appears only when the claim count is exactly
                                        // 1; each non-null AwardItemData becomes a cell with an
                                        // empty final argument.
                                        List<AwardItemCellData> awardItems = new List<AwardItemCellData>();
                                        for (int iIndex = 0; iIndex < selectAward.AwardContent.Count; ++iIndex)
                                        {
                                            AwardItemData item = selectAward.AwardContent[iIndex];
                                            if (null != item)
                                            {
                                                AwardItemCellData cell = new AwardItemCellData(
                                                    item.ItemID, (AwardItemCellData.ItemType)item.itemType,
                                                    item.ItemResPath, item.ItemDesc, item.ItemCount, string.Empty);
                                                awardItems.Add(cell);
                                            }
                                        }
                                        API.CommonUI.ShowAwardPanel(awardItems);
                                    }
                                }
                            }
                        }
                        break;
                    }

                default:
                    break;
            }
        }

        /// <summary>
        /// Every frame adds deltaTime, and once more than 60 seconds have built up, each
        /// PUBLIC_OFFICE award on screen that is not yet GOT gains one unit of progress. The check
        /// runs before the add, so the first tick comes after just over 60 seconds.
        /// </summary>
        private void OnUpdateHandler(BubbleEventBase bEvent)
        {
            if(mTime > 60.0f)
            {
                mTime = 0;
                if(null != mPanel)
                {
                    System.Collections.ArrayList awardsArray = mPanel.GetActivityAward();
                    if( null != awardsArray )
                    {
                        var awardsArrayCount = awardsArray.Count;
                        bool bFresh = false;
                        for(int i = 0; i < awardsArrayCount; i++)
                        {
                            ActivityAward award = awardsArray[i] as ActivityAward;
                            if(award != null && award.ActivityType == ACT_DYNAMIC_TYPE.DYNAMIC_ACT_TYPE_PUBLIC_OFFICE && award.GState != GetAwardState.ACT_AWARD_STATE_GOT)
                            {
                                // One unit per tick; for example, a target of 5 with current 3
                                // reaches 5 after two ticks, about two minutes.
                                award.AwardCurCondition++;
                                if(award.AwardCurCondition >= award.AwardCondition)
                                {
                                    // Reaching the target clears the panel's selection instead of
                                    // refreshing the list; other awards below target set bFresh
                                    // and trigger a sorted redraw.
                                    mPanel.ChooseSelectedActivity(null);
                                }
                                else
                                {
                                    bFresh = true;
                                }
                            }
                        }

                        if(bFresh)
                        {
                            FreshAwardUI();
                        }
                    }
                }
            }

            mTime += UnityEngine.Time.deltaTime;
        }

        /// <summary>
        /// Sorts the panel's own ArrayList in place and then redraws, so the on-screen order is
        /// whatever ActivityAwardCompare produces.
        /// </summary>
        private void FreshAwardUI()
        {
            if (null != mPanel)
            {
                System.Collections.ArrayList objAward = mPanel.GetActivityAward();
                if( objAward != null )
                {
                    objAward.Sort(new ActivityAwardCompare());
                }
                mPanel.RefreshAwardData();
            }
        }

        public int ActivityAwardComparison(ActivityAward x, ActivityAward y)
        {
            return 0;
        }

        /// <summary>
        /// Orders awards as CAN first, then states that are neither CAN nor GOT, then GOT, with
        /// ties broken by Index. For example, indices 0 GOT, 1 CAN, 2 other and 3 CAN sort to 1, 3,
        /// 2, 0.
        /// </summary>
        public class ActivityAwardCompare : System.Collections.IComparer
        {

            public int Compare(object x, object y)
            {
                ActivityAward xa = x as ActivityAward;
                ActivityAward ya = y as ActivityAward;

                if (xa == null && ya == null)
                {
                    // Raised only when both arguments fail the ActivityAward cast.
                    throw new ArgumentException("OperationActivity::ObjectDataSort::ActivityAward is null");
                }

                // The first two branches put a CAN award ahead of any award that is not CAN.
                if (xa.GState == GetAwardState.ACT_AWARD_STATE_CAN && ya.GState != GetAwardState.ACT_AWARD_STATE_CAN)
                {
                    return -1;
                }
                else if (xa.GState != GetAwardState.ACT_AWARD_STATE_CAN && ya.GState == GetAwardState.ACT_AWARD_STATE_CAN)
                {
                    return 1;
                }
                else
                {
                    if (xa.GState == GetAwardState.ACT_AWARD_STATE_CAN && ya.GState == GetAwardState.ACT_AWARD_STATE_CAN)
                    {
                        return xa.Index.CompareTo(ya.Index);
                    }

                    // When neither is CAN, GOT sorts after everything else; two GOT awards or two
                    // awards in other states fall back to Index.
                    if (xa.GState == GetAwardState.ACT_AWARD_STATE_GOT && ya.GState != GetAwardState.ACT_AWARD_STATE_GOT)
                    {
                        return 1;
                    }
                    else if (xa.GState != GetAwardState.ACT_AWARD_STATE_GOT && ya.GState == GetAwardState.ACT_AWARD_STATE_GOT)
                    {
                        return -1;
                    }
                    else
                    {
                        if (xa.GState == GetAwardState.ACT_AWARD_STATE_GOT && ya.GState == GetAwardState.ACT_AWARD_STATE_GOT)
                        {
                            return xa.Index.CompareTo(ya.Index);
                        }

                        return xa.Index.CompareTo(ya.Index);
                    }
                }
            }
        }

        // 外部快捷调用，用于其他地方选择，让活动界面选中某项活动
        public void SelectIndex(ACT_DYNAMIC_TYPE type)
        {
            // Selects the first menu entry of the given type; nothing happens when no entry
            // matches or the panel is absent.
            if (null != mActivityMenuData)
            {
                for (int iIndex = 0; iIndex < mActivityMenuData.Count; ++iIndex)
                {
                    ActivityIndex menu = mActivityMenuData[iIndex];
                    if (null != menu && (menu.ActivityType == type) && mPanel != null)
                    {
                        mPanel.Select( menu );
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Hides by deactivating the prefab, so listeners, callbacks and the frame update stay
        /// active; the base Hide runs only when there is no panel or prefab.
        /// </summary>
        public override bool Hide()
        {
            if (mPanel != null && mPanel.UIPrefab != null)
            {
                mPanel.UIPrefab.SetActive(false);
                return true;
            }
            return base.Hide();
        }

        /// <summary>
        /// Re-activates the same prefab that Hide deactivated; the base Show runs only when there
        /// is no panel or prefab.
        /// </summary>
        public override bool Show()
        {
            if (mPanel != null && mPanel.UIPrefab != null)
            {
                mPanel.UIPrefab.SetActive(true);
                return true;
            }
            return base.Show();
        }
    }
}
