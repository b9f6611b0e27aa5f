/*
 * Handles the server side of a seaborne trade task at a trading post: one node accepts a task and
 * the other submits it. Each node registers a trade house message handler when built and removes
 * it in Destroy. DoAction only sends a request and returns Wait. When the matching reply arrives,
 * the handler picks the next dialog ID from SpecialOptions, inserts the resulting node into the
 * dialog tree and raises Reserved_Message_Define_20 with that node and the state. The trading post
 * and the task come from the tree's outer dialog data.
 */
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Core.Var;
using System.Collections.Generic;
using Civilization.Lanuch.SystemText;
using static Civilization.GameLogic.Service.SearborneTradeDataService;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Task;

namespace Civilization.GameLogic
{
    /// <summary>
    /// Accept-task node; its reply handler reacts only to the accept sub-message, so a submit reply
    /// on the same channel is ignored here.
    /// </summary>
    public class ActionAcceptTaskNode : CDialogNode
    {
        public ActionAcceptTaskNode(CDialogTree dialogTree, int dialogID) : base(dialogTree, dialogID)
        {
            // Every node built registers its own handler, so Destroy must run to remove it,
            // otherwise the handler stays registered after the node is discarded.
            API.Recived.RegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_TRADE_HOUSE, OnTradeMsgHandler);
        }
        public override CDialogNodeState DoAction(int dialogID, ref CDialogNode nextDialogNode)
        {
            // Starts as Failure so any early return below reports failure and leaves
            // nextDialogNode null; the next node is only produced later from the server reply.
            this.mState = CDialogNodeState.Failure;
            nextDialogNode = null;

            var armyInfoManager = API.DataService.Get<ArmyInfoService>();
            TaskDataService taskDataService = API.DataService.Get<TaskDataService>();
            var tradeSer = API.Serial.GetXmlSerializer<DTradeHouseBaseDataSer>();//数据库
            SearborneTradeDataService seaTradeHouseDataService = API.DataService.Get<SearborneTradeDataService>();//数据缓存
             
            if (armyInfoManager == null || taskDataService == null || seaTradeHouseDataService == null || tradeSer == null || this.mDialogTree == null || mDialogTree.mDialogDataFromOuter == null)
            {
                return this.mState;
            }

            // The trading post is found by the stored map position, with the vector's y used as
            // the table's second coordinate.
            DTradeHouseBaseDataInfo tradeBaseInfo = tradeSer.GetByPos(mDialogTree.mDialogDataFromOuter.mPos.x, mDialogTree.mDialogDataFromOuter.mPos.y);
            if (tradeBaseInfo == null) return this.mState;

            DCDialogInfo curDialogInfo = null;
            if (this.mDialogTree != null && mDialogTree != null) curDialogInfo = mDialogTree.mdialogSer.GetByID(dialogID);
             

            // Read before the null check below; if this army is null, no army UID is written.
            ArmyInfo dupAutionArmy = mDialogTree.mDialogDataFromOuter.CanGetTaskArmyInfo;
            if (this.mDialogTree != null && mDialogTree.mDialogDataFromOuter != null)
            {
                // Request layout: accept sub-message ID, trade ID of this post, task ID, then the
                // army UID if an army was given.
                var varstoreSend = VarStore.CreateVarStore();
                varstoreSend.AddInt((int)SeaborneTradeC2S.CS_TRADE_HOUSE_SUB_MSG_ACCEPT_NEW_TASK_ID);
                varstoreSend.AddInt(tradeBaseInfo.TradeID);
                varstoreSend.AddInt(mDialogTree.mDialogDataFromOuter.mTaskID);
                if (dupAutionArmy != null)
                {
                    varstoreSend.AddString(dupAutionArmy.strUID);
                }
                var taskmainInfo = taskDataService.GetTaskMainInfo(mDialogTree.mDialogDataFromOuter.mTaskID);
                // Only trade-talk A tasks with a known army also send a route; the task's
                // CriteriaInfo holds the destination trade ID, parsed with 0 as the fallback.
                if (taskmainInfo != null && taskmainInfo.CriteriaType == (int)TaskCriteriaTypes.TASK_CRITERIA_TRADE_TALK_TASK_A && dupAutionArmy != null)
                {
                    int dstTrade = API.Tools.IntParse(taskmainInfo.CriteriaInfo, 0);
                    var tradeDstInfo = tradeSer.GetByTradeID(dstTrade);
                    if (tradeDstInfo != null)
                    {
                        IntVector2 armyCurrentPos = new IntVector2(dupAutionArmy.nCurPosX, dupAutionArmy.nCurPosY);
                        // The destination post's PosX and PosZ form the grid point the route is
                        // computed to.
                        IntVector2 destTradePos = new IntVector2(tradeDstInfo.PosX, tradeDstInfo.PosZ);
                        List<IntVector2> arrayArmyDestTrdePath = new List<IntVector2>();
                        long tmpTimeNeed = 0;
                        // GetReachTime fills arrayArmyDestTrdePath with the route points; a return
                        // of 0 is handled as the fog case below.
                        int timeReach = FighterHelper.Instance.GetReachTime(armyCurrentPos, destTradePos, MarchType.PURPOSE_TYPE_TRADE_SRC_TO_DST, dupAutionArmy.Speed, ref tmpTimeNeed, ref arrayArmyDestTrdePath);
                        // On 0 the request is never sent: the player sees the fog message, the
                        // dialog closes, and the view moves to the destination, by switching to
                        // the world scene or, in the main scene, by a WorldMap_GotoPos event
                        // carrying x, z and true.
                        if (timeReach == 0)
                        {
                            API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_InTheFog"), SystemType.Text, false);
                            API.UIService.Close<CDialogPanelService>();
                            if (API.Scene.CurSceneType != SceneManager.SceneType.MainScene)
                            {
                                API.CommonUI.GotoWorldScene(tradeDstInfo.PosX, tradeDstInfo.PosZ);
                            }
                            else
                            {
                                VarStore varStore = VarStore.CreateVarStore();
                                varStore.AddInt(tradeDstInfo.PosX);
                                varStore.AddInt(tradeDstInfo.PosZ);
                                varStore.AddBool(true);
                                API.Event.Send(Civilization.Launch.Event.EventDefine.WorldMap_GotoPos, varStore);
                            }


                            return CDialogNode.CDialogNodeState.Failure;
                        }

                        // The route part follows: the army UID again, the number of ints to come,
                        // then x and y per point; a route of 3 points sends 6 and then 6
                        // coordinates.
                        varstoreSend.AddString(dupAutionArmy.strUID);
                        varstoreSend.AddInt(arrayArmyDestTrdePath.Count * 2);
                        for (int i = 0; i < arrayArmyDestTrdePath.Count; i++)
                        {
                            IntVector2 pathPoint = arrayArmyDestTrdePath[i];
                            varstoreSend.AddInt(pathPoint.x);
                            varstoreSend.AddInt(pathPoint.y);
                        }

                    }
                }
                // The reply comes back through OnTradeMsgHandler, so this call returns Wait and
                // the dialog stays on this node until then.
                Civilization.Core.Helpers.Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_TRADE_HOUSE, varstoreSend);

                mState = CDialogNodeState.Wait;
            }

            return this.mState;
        }

        /// <summary>
        /// Runs on the accept reply; it needs at least two SpecialOptions entries, tries the
        /// AcceptTaskSucessful branch first and falls back to AcceptTaskFailure.
        /// </summary>
        private void DoAcceptTaskSucess(int tradeID, int taskID)
        {
            if (this.mDialogInfo != null && this.mDialogInfo.SpecialOptions != null && this.mDialogInfo.SpecialOptions.Count > 1)
            {
                bool needLoc = false;
                TaskDataService taskDataService = API.DataService.Get<TaskDataService>();
                if (taskDataService != null && mDialogTree != null && mDialogTree.mDialogDataFromOuter != null)
                {
                    var taskmainInfo = taskDataService.GetTaskMainInfo(mDialogTree.mDialogDataFromOuter.mTaskID);
                    if (taskmainInfo != null && taskmainInfo.NeedLoc)
                    {
                        needLoc = true;
                    }
                }

                CDialogNode tmp = null;
                if (this.mDialogInfo.SpecialOptions.ContainsKey("AcceptTaskSucessful"))
                {
                    // The base DoAction runs with the option's dialog ID; its returned state and
                    // the node it puts in tmp choose the branch below.
                    this.mState = base.DoAction(this.mDialogInfo.SpecialOptions["AcceptTaskSucessful"], ref tmp);
                }

                // A Failure state or no next node sends the flow to AcceptTaskFailure; if that key
                // is absent, no node is inserted and no event is sent.
                if (this.mState == CDialogNodeState.Failure || tmp == null)
                {
                    //接任务失败,走的分支
                    if (this.mDialogInfo.SpecialOptions.ContainsKey("AcceptTaskFailure"))
                    {
                        this.mState = base.DoAction(this.mDialogInfo.SpecialOptions["AcceptTaskFailure"], ref tmp);
                        if (tmp != null)
                        {
                            // The node is added to the tree before the event is sent, so listeners
                            // get a node already in the tree, with the state as the second value.
                            this.mDialogTree.InsertDialogNode(tmp);
                            VarStore varStore = VarStore.CreateVarStore();
                            varStore.AddObject(tmp);
                            varStore.AddInt((int)this.mState);
                            API.Event.Send(Civilization.Launch.Event.EventDefine.Reserved_Message_Define_20, varStore);
                        }
                    }
                }
                else
                {
                    //接任务成功
                    if (tmp != null && tmp.mDialogInfo != null)
                    {
                        int newDialogID = 0;
                        if (tmp != null) newDialogID = tmp.mDialogID;
                        // A next node with dialog ID 0 ends the conversation: the panel closes
                        // instead of showing a node.
                        if (newDialogID == 0)
                        {
                            API.UIService.Close<CDialogPanelService>();
                            return;
                        }
                        else
                        {
                            this.mDialogTree.InsertDialogNode(tmp);
                            VarStore varStore = VarStore.CreateVarStore();
                            varStore.AddObject(tmp);
                            varStore.AddInt((int)this.mState);
                            API.Event.Send(Civilization.Launch.Event.EventDefine.Reserved_Message_Define_20, varStore);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Shared trade house handler: the sub-message ID sits at index 2, followed by the trade ID
        /// and the task ID; other sub-messages are ignored.
        /// </summary>
        private void OnTradeMsgHandler(VarStore args)
        {
            int count = 2;
            SeaborneTradeS2C dialog = (SeaborneTradeS2C)args.GetInt(count++);
            switch (dialog)
            {
                case SeaborneTradeS2C.SC_TRADE_HOUSE_SUB_MSG_ACCEPT_NEW_TASK_ID:
                    {
                        int tradeID = args.GetInt(count++);
                        int taskID = args.GetInt(count++);

                        DoAcceptTaskSucess(tradeID, taskID);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Removes the handler added in the constructor before the base cleanup runs.
        /// </summary>
        public override void Destroy()
        {
            API.Recived.UnRegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_TRADE_HOUSE, OnTradeMsgHandler);
            base.Destroy();
        }
    }

    /// <summary>
    /// Submit-task node: sends the save request for the task at this trading post and, on the
    /// reply, shows the SubmitTaskSucessful dialog.
    /// </summary>
    public class ActionSubmitTaskNode : CDialogNode
    {
        public ActionSubmitTaskNode(CDialogTree dialogTree, int dialogID) : base(dialogTree, dialogID)
        {
            // Same channel as the accept node; each node filters replies by sub-message ID.
            API.Recived.RegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_TRADE_HOUSE, OnTradeMsgHandler);
        }

        public override CDialogNodeState DoAction(int dialogID, ref CDialogNode nextDialogNode)
        {
            this.mState = CDialogNodeState.Failure;
            nextDialogNode = null;

            var tradeSer = API.Serial.GetXmlSerializer<DTradeHouseBaseDataSer>();
            SearborneTradeDataService seaTradeHouseDataService = API.DataService.Get<SearborneTradeDataService>();

            // Unlike the accept node, no army or task service is required up front; the army is
            // looked up from the post's position.
            if (seaTradeHouseDataService == null || tradeSer == null || mDialogTree == null || mDialogTree.mDialogDataFromOuter == null)
            {
                return this.mState;
            }

            DTradeHouseBaseDataInfo tradeBaseInfo = tradeSer.GetByPos(mDialogTree.mDialogDataFromOuter.mPos.x, mDialogTree.mDialogDataFromOuter.mPos.y);
            if (tradeBaseInfo == null) return this.mState;
            DCDialogInfo curDialogInfo = null;
            if (this.mDialogTree != null && mDialogTree != null) curDialogInfo = mDialogTree.mdialogSer.GetByID(dialogID);
            //先发送协议,没成功就不显示任务
            var varstoreSend = VarStore.CreateVarStore();
            if (this.mDialogTree != null && mDialogTree.mDialogDataFromOuter != null)
            {
                var armyService = API.DataService.Get<ArmyInfoService>();
                ArmyInfo upTradeArmyInfo = null;
                if (armyService != null && mDialogTree != null && mDialogTree.mDialogDataFromOuter != null)
                {
                    // Armies are looked up by the trading post's position; an empty or null list
                    // leaves no army selected.
                    List<ArmyInfo> findTmp = armyService.GetArmyBySeaborneTradePos(mDialogTree.mDialogDataFromOuter.mPos.x, mDialogTree.mDialogDataFromOuter.mPos.y);
                    if (findTmp != null && findTmp.Count > 0)
                    {
                        // Picks the first army at this trading post that is in one of the three
                        // trade movement states. If none match, no army is picked.
                        for (int i = 0; i < findTmp.Count; i++)
                        {
                            upTradeArmyInfo = findTmp[i];
                            if (upTradeArmyInfo != null && (upTradeArmyInfo.GetMoveStatus() == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_TRADE_HOME_TO_SRC ||
                                     upTradeArmyInfo.GetMoveStatus() == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_TRADE_TALK_TASK_SRC_TO_DST ||
                                     upTradeArmyInfo.GetMoveStatus() == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_TRADE_TALK_TASK_DST_TO_SRC))
                            {
                                break;
                            }
                            upTradeArmyInfo = null;
                        }
                    }
                }
                // Request layout: save sub-message ID, trade ID, task ID, then the UID of the army
                // found above if any; no route is sent for a submit.
                varstoreSend.AddInt((int)SeaborneTradeC2S.CS_TRADE_HOUSE_SUB_MSG_SAVE_NEW_TASK_ID);
                varstoreSend.AddInt(tradeBaseInfo.TradeID);
                varstoreSend.AddInt(mDialogTree.mDialogDataFromOuter.mTaskID);
                if (upTradeArmyInfo != null)
                {
                    varstoreSend.AddString(upTradeArmyInfo.strUID);
                }
                Civilization.Core.Helpers.Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_TRADE_HOUSE, varstoreSend);
                // Wait holds the dialog on this node until the save reply reaches
                // OnTradeMsgHandler.
                mState = CDialogNodeState.Wait;
            }
            return mState;
        }

        /// <summary>
        /// The next node is built directly by the factory from the SubmitTaskSucessful ID, not
        /// through the base DoAction. There is no failure branch: a missing key or node leaves the
        /// state at Wait.
        /// </summary>
        private void DoCommitTaskSucess(int tradeID, int taskID)
        {
            if (this.mDialogInfo != null && this.mDialogInfo.SpecialOptions != null && this.mDialogInfo.SpecialOptions.ContainsKey("SubmitTaskSucessful"))
            {
                CDialogNode tmp = CDialogNodeFactory.CreateNode(this.mDialogTree, this.mDialogInfo.SpecialOptions["SubmitTaskSucessful"]);
                if (tmp != null && tmp.mDialogInfo != null)
                {
                    // Success is set only when a node with dialog data was built, and is then
                    // passed along with that node in the event.
                    this.mState = CDialogNodeState.Success;
                    this.mDialogTree.InsertDialogNode(tmp);
                    VarStore varStore = VarStore.CreateVarStore();
                    varStore.AddObject(tmp);
                    varStore.AddInt((int)this.mState);
                    API.Event.Send(Civilization.Launch.Event.EventDefine.Reserved_Message_Define_20, varStore);
                }
            }
        }

        /// <summary>
        /// Reads the same layout as the accept handler but reacts only to the save sub-message.
        /// </summary>
        private void OnTradeMsgHandler(VarStore args)
        {
            int count = 2;
            SeaborneTradeS2C dialog = (SeaborneTradeS2C)args.GetInt(count++);
            switch (dialog)
            {
                case SeaborneTradeS2C.SC_TRADE_HOUSE_SUB_MSG_SAVE_NEW_TASK_ID:
                    {
                        int tradeID = args.GetInt(count++);
                        int taskID = args.GetInt(count++);

                        DoCommitTaskSucess(tradeID, taskID);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Removes the handler registered in the constructor before the base cleanup.
        /// </summary>
        public override void Destroy()
        {
            API.Recived.UnRegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_TRADE_HOUSE, OnTradeMsgHandler);
            base.Destroy();
        }
    }
}
