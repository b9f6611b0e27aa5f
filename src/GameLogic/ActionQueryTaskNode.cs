/*
 * Drives a dialog step at a trade house: it finds the trade house at the dialog's map position,
 * works out the state of that house's current task, and then either branches to a configured
 * follow-up dialog or asks the server for a new task. Each node registers a trade-house message
 * callback when it is built and removes it in Destroy, so an instance listens only while it is
 * alive. When a request is sent, DoAction returns Wait. The server's reply later reaches
 * OnTradeMsgHandler, which passes it to DoGetTask to pick the next node, insert it into the tree
 * and announce it through an event. Trade and task IDs are written into the tree's shared outer
 * dialog data, where later nodes read them.
 */
using Civilization.Core.Helpers;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using Civilization.Core.Var;
using Civilization.GameLogic.Xml;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;
using UnityEngine;
using Object = UnityEngine.Object;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic
{
    public class ActionQueryTaskNode : CDialogNode
    {
        public ActionQueryTaskNode(CDialogTree dialogTree, int dialogID) :base(dialogTree, dialogID)
        {
            // This registration pairs with the removal in Destroy; both use the same message ID
            // and handler so that the removal matches.
            API.Recived.RegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_TRADE_HOUSE, OnTradeMsgHandler);
        }

        /// <summary>
        /// The dialogID argument is not used here; the branch target comes from this node's own
        /// SpecialOptions, keyed by the name of a DialogTaskState value.
        /// </summary>
        public override CDialogNodeState DoAction(int dialogID, ref CDialogNode nextDialogNode)
        {
            // Failure and a null next node are the defaults, so every early return below reports
            // failure with no next node.
            mState = CDialogNodeState.Failure;
            nextDialogNode = null;
            TaskDataService taskService = API.DataService.Get<TaskDataService>();
            DTradeHouseBaseDataSer tradeBaseSer = API.Serial.GetXmlSerializer<DTradeHouseBaseDataSer>();
            SearborneTradeDataService tradeService = API.DataService.Get<SearborneTradeDataService>();

            // All three services and the outer dialog data are required; if any of them is
            // missing, the node fails before reading the position.
            if (tradeService == null || tradeBaseSer == null || mDialogTree == null || mDialogTree.mDialogDataFromOuter == null || taskService == null)
            {
                return mState;
            }

            // The trade house is looked up by the map position stored in the outer data; if no
            // house is at that position, the node fails.
            DTradeHouseBaseDataInfo tradeBaseInfo = tradeBaseSer.GetByPos(mDialogTree.mDialogDataFromOuter.mPos.x, mDialogTree.mDialogDataFromOuter.mPos.y);
            if (tradeBaseInfo == null)
            {
                return mState;
            }
            mDialogTree.mDialogDataFromOuter.mTradeID = tradeBaseInfo.TradeID;
            // With no recorded task, or a recorded task ID of 0, the state stays CanAccept and a
            // new task is requested. The same happens when the task service has no data for the
            // recorded ID.
            DialogTaskState curTaskState = DialogTaskState.CanAccept;
            TradeHouseNewTaskUID newTaskRecord = tradeService.mTradeHouseNewTaskUIDRec.GetDataByTradeID(mDialogTree.mDialogDataFromOuter.mTradeID);

            if (newTaskRecord != null && newTaskRecord.TaskID != 0)
            {
                mDialogTree.mDialogDataFromOuter.mTaskID = newTaskRecord.TaskID;
                TaskData taskData = taskService.GetTaskData(newTaskRecord.TaskID);
                if (taskData != null)
                {
                    // Failed and rewarded tasks count as finished, so a new task may be requested
                    // again. Any other status maps to None, which matches no case below and leaves
                    // the node in Failure.
                    switch (taskData.TaskState)
                    {
                        case Civilization.GameLogic.Task.TaskStatusTypes.TASK_STATUS_DOING:
                            curTaskState = DialogTaskState.Doing;
                            break;
                        case Civilization.GameLogic.Task.TaskStatusTypes.TASK_STATUS_CANSUBMIT:
                            curTaskState = DialogTaskState.CanSubmit;
                            break;
                        case Civilization.GameLogic.Task.TaskStatusTypes.TASK_STATUS_FAILED:
                        case Civilization.GameLogic.Task.TaskStatusTypes.TASK_STATUS_REWARDED:
                            curTaskState = DialogTaskState.CanAccept;
                            break;
                        default:
                            curTaskState = DialogTaskState.None;
                            break;
                    }
                }
            }

            switch (curTaskState)
            {
                case DialogTaskState.CanAccept:
                    VarStore valueArr = VarStore.CreateVarStore();
                    // Message layout: the sub-message ID first, then the trade ID. The reply comes
                    // back through OnTradeMsgHandler.
                    valueArr.AddInt((int)SearborneTradeDataService.SeaborneTradeC2S.CS_TRADE_HOUSE_SUB_MSG_GET_NEW_TASK_ID);
                    valueArr.AddInt(tradeBaseInfo.TradeID);
                    Helper.Net.SendCustom(C2S.C2S_TRADE, valueArr);

                     // Wait tells the caller that the result comes later; DoGetTask sets Success
                     // once the reply yields a usable next node.
                     mState = CDialogNodeState.Wait;
                    break;
                case DialogTaskState.CanSubmit:
                    // Without a CanSubmit entry in SpecialOptions the node stays in Failure. With
                    // one, base DoAction builds that dialog node and its state is returned.
                    if (mDialogInfo != null && mDialogInfo.SpecialOptions != null)
                    {
                        if (mDialogInfo.SpecialOptions.ContainsKey(DialogTaskState.CanSubmit.ToString()))
                        {
                            return base.DoAction(mDialogInfo.SpecialOptions[DialogTaskState.CanSubmit.ToString()], ref nextDialogNode);
                        }
                    }
                    break;
                case DialogTaskState.Doing:
                    // Same as CanSubmit, using the Doing entry.
                    if (mDialogInfo != null && mDialogInfo.SpecialOptions != null && mDialogInfo.SpecialOptions.ContainsKey(DialogTaskState.Doing.ToString()))
                    {
                        return base.DoAction(mDialogInfo.SpecialOptions[DialogTaskState.Doing.ToString()], ref nextDialogNode);
                    }
                    break;
            }

            return mState;
        }


        /// <summary>
        /// Handles the server's reply to the new-task request. The returned IDs are stored first,
        /// so they are kept even when no follow-up node is built.
        /// </summary>
        private void DoGetTask(SearborneTradeDataService.SC_TRADE_HOUSE_SUB_MSG_GET_NEW_TASK_IDState state, int tradeID, int taskID)
        {
            if (mDialogTree != null && mDialogTree.mDialogDataFromOuter != null)
            {
                mDialogTree.mDialogDataFromOuter.mTradeID = tradeID;
                mDialogTree.mDialogDataFromOuter.mTaskID = taskID;
            }

            if (mDialogInfo == null || mDialogInfo.SpecialOptions == null)
            {
                return;
            }
        
            switch (state)
            {
                // On success the dialog branches to the CanAccept entry. The node is inserted and
                // the event sent only when the configured ID yields a node with dialog info;
                // otherwise mState keeps its earlier value.
                case SearborneTradeDataService.SC_TRADE_HOUSE_SUB_MSG_GET_NEW_TASK_IDState.Success:
                    if (mDialogInfo.SpecialOptions.ContainsKey(DialogTaskState.CanAccept.ToString()))
                    {
                        CDialogNode nextNode=  CDialogNodeFactory.CreateNode(mDialogTree, mDialogInfo.SpecialOptions[DialogTaskState.CanAccept.ToString()]);
                        if (nextNode!=null && nextNode.mDialogInfo!=null)
                        {
                            mState = CDialogNodeState.Success;
                            mDialogTree.InsertDialogNode(nextNode);
                            VarStore argv = VarStore.CreateVarStore();
                            argv.AddObject(nextNode);
                            argv.AddInt((int)mState);
                            // The event carries the new node and then this node's state as an int,
                            // in that order.
                            API.Event.Send(EventDefine.Reserved_Message_Define_20, argv);
                        }
                    }
                    break;
                // Both refusal states share the branch configured under None.
                case SearborneTradeDataService.SC_TRADE_HOUSE_SUB_MSG_GET_NEW_TASK_IDState.AcceptOnlyOneTask:
                case SearborneTradeDataService.SC_TRADE_HOUSE_SUB_MSG_GET_NEW_TASK_IDState.AllDone:
                    if (mDialogInfo.SpecialOptions.ContainsKey(DialogTaskState.None.ToString()))
                    {
                        CDialogNode nextNode=  CDialogNodeFactory.CreateNode(mDialogTree, mDialogInfo.SpecialOptions[DialogTaskState.None.ToString()]);
                        if (nextNode!=null && nextNode.mDialogInfo!=null)
                        {
                            mState = CDialogNodeState.Success;
                            mDialogTree.InsertDialogNode(nextNode);
                            VarStore argv = VarStore.CreateVarStore();
                            argv.AddObject(nextNode);
                            argv.AddInt((int)mState);
                            API.Event.Send(EventDefine.Reserved_Message_Define_20, argv);
                        }

                    }
                    break;
            }
        }

        private void DoCommitTaskSucess(int tradeID, int taskID)
        {
            if (mDialogTree != null && mDialogTree.mDialogDataFromOuter != null)
            {
                mDialogTree.mDialogDataFromOuter.mTradeID = tradeID;
                mDialogTree.mDialogDataFromOuter.mTaskID = taskID;
            }

            if (mDialogInfo == null || mDialogInfo.SpecialOptions == null)
            {
                return;
            }

            if (mDialogInfo.SpecialOptions.ContainsKey(DialogTaskState.CanSubmit.ToString()))
            {
                CDialogNode nextNode = CDialogNodeFactory.CreateNode(mDialogTree, mDialogInfo.SpecialOptions[DialogTaskState.CanSubmit.ToString()]);
                if (nextNode != null && nextNode.mDialogInfo != null)
                {
                    mState = CDialogNodeState.Success;
                    mDialogTree.InsertDialogNode(nextNode);
                    VarStore argv = VarStore.CreateVarStore();
                    argv.AddObject(nextNode);
                    argv.AddInt((int)mState);
                    API.Event.Send(EventDefine.Reserved_Message_Define_20, argv);
                }
            }
        }


        private void OnTradeMsgHandler(VarStore args)
        {
            // Slots 0 and 1 are skipped; the sub-message ID is read from slot 2, and each later
            // value is read in order by post-increment.
            int index = 2;
            SearborneTradeDataService.SeaborneTradeS2C msg_id = (SearborneTradeDataService.SeaborneTradeS2C)args.GetInt(index++);
            switch (msg_id)
            {
                case SearborneTradeDataService.SeaborneTradeS2C.SC_TRADE_HOUSE_SUB_MSG_SAVE_NEW_TASK_ID:
                    {
                        int tradeID = args.GetInt(index++);
                        int taskID = args.GetInt(index++);
                    }
                    break;
                case SearborneTradeDataService.SeaborneTradeS2C.SC_TRADE_HOUSE_SUB_MSG_GET_NEW_TASK_ID:
                    {
                        // Reply layout after the sub-message ID: status, trade ID, task ID.
                        SearborneTradeDataService.SC_TRADE_HOUSE_SUB_MSG_GET_NEW_TASK_IDState status = (SearborneTradeDataService.SC_TRADE_HOUSE_SUB_MSG_GET_NEW_TASK_IDState)args.GetInt(index++);
                        int tradeID = args.GetInt(index++);
                        int taskID = args.GetInt(index++);
                        DoGetTask(status, tradeID, taskID);
                    }
                    break;
            }
        }

        public override void Destroy()
        {
            // This matches the registration in the constructor. base.Destroy then clears the tree
            // and dialog info that the handler relies on.
            API.Recived.UnRegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_TRADE_HOUSE, OnTradeMsgHandler);

            base.Destroy();
        }
    }
}
