/*
 * Defines the outer data that a dialog tree carries and the base dialog node that all node kinds
 * build on. CDialogDataFromOuter holds the trade, task, position and UI values that nodes read and
 * write while a dialog runs, and derives the award ID and a matching trade army from them on
 * request. CDialogNode loads its dialog record by ID from the tree's serializer when it is built.
 * Its DoAction creates the next node through CDialogNodeFactory and runs that node at once when
 * its record marks it as executing continuously. GetSpecialContent builds text for special dialog
 * content from the outer data, task records and world map city names.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Xml;
using Civilization.GameLogic;
using UnityEngine;
using Civilization.Core.Var;
using MSG_TRADE_HOUSE = Civilization.GameLogic.Service.SearborneTradeDataService.SC_TRADE_HOUSE_SUB_MSG_GET_NEW_TASK_IDState;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Net;
using Civilization.Launch.Event;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Task;
using Civilization.Core.Helpers;
using Civilization.Launch.Language;
using Civilization.GameLogic.Scene.World;

namespace Civilization.GameLogic
{
    public class CDialogDataFromOuter
    {
        public int mTradeID;
        public int mTaskID;
        public int mDialogIndex;
        public string mSubPanelTitleName;
        public string mMainPanelTitleName;
        public VarStore mUIVarstore;
        public Launch.Delegate.OnActionCallback mOnDoBeginDialogCallback;
        public Launch.Delegate.OnActionCallback mOnDoFinishDialogCallback;

        /// <summary>
        /// Only the dialog index, subtitle, UI store and finish callback are set here. The other
        /// fields start at their defaults; the trade and task IDs, for example, are written by
        /// nodes as they run.
        /// </summary>
        public CDialogDataFromOuter(int dialogIndex, string title, VarStore uiVarstore = null, Launch.Delegate.OnActionCallback onJudgeFinishDialogCallback = null)
        {
            mDialogIndex = dialogIndex;
            // The title argument is a text key, resolved here to display text.
            mSubPanelTitleName = API.Text.GetUIString(title);
            mUIVarstore = uiVarstore;
            mOnDoFinishDialogCallback = onJudgeFinishDialogCallback;
        }

        /// <summary>
        /// Returns empty when there is no task service, mTaskID is 0 or the task has no main info;
        /// otherwise it returns the current task's award ID.
        /// </summary>
        public string mAwardID
        {
            get
            {
                TaskDataService taskService = API.DataService.Get<TaskDataService>();
                if (taskService!=null && mTaskID!=0)
                {
                    TaskMainInfo info = taskService.GetTaskMainInfo(mTaskID);
                    if (info!=null)
                    {
                        return info.AwardID;
                    }
                }

                return string.Empty;
            }
        }

        public Vector2Int mPos
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the first army at mPos that is in one of the three trade movement states. If
        /// none matches, the result is null.
        /// </summary>
        public ArmyInfo CanGetTaskArmyInfo
        {
            get
            {
                ArmyInfo cur = null;
                ArmyInfoService armyInfoService = API.DataService.Get<ArmyInfoService>();
                if (armyInfoService!=null)
                {
                    List<ArmyInfo> armyList = armyInfoService.GetArmyBySeaborneTradePos(mPos.x, mPos.y);
                    if (armyList!=null && armyList.Count > 0)
                    {
                        // The list is walked in order, so the earliest matching army is the one
                        // returned.
                        for (int i = 0; i < armyList.Count; i++)
                        {
                            cur = armyList[i];
                            if (cur!=null && (cur.GetMoveStatus() == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_TRADE_HOME_TO_SRC ||
                                cur.GetMoveStatus() == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_TRADE_TALK_TASK_SRC_TO_DST ||
                                cur.GetMoveStatus() == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_TRADE_TALK_TASK_DST_TO_SRC))
                            {
                                break;
                            }
                            // Cleared on each mismatch so that a non-matching last entry is not
                            // returned once the loop ends.
                            cur = null;
                        }
                    }
                }

                return cur;
            }
        }

        /// <summary>
        /// The object owns the UI VarStore passed to its constructor: the finalizer destroys that
        /// store when the object is collected.
        /// </summary>
        ~CDialogDataFromOuter()
        {
            mOnDoBeginDialogCallback = null;
            mOnDoFinishDialogCallback = null;
            if (mUIVarstore!=null)
            {
                mUIVarstore.Destroy();
                mUIVarstore = null;
            }
        }
    }

    public class CDialogNode 
    {
        /// <summary>
        /// The names of these values are also the keys of a dialog record's SpecialOptions, which
        /// map each state to the dialog ID to branch to.
        /// </summary>
        public enum DialogTaskState
        {
            None = 0,
            CanAccept = 1,
            Doing = 2,
            CanSubmit = 3,
            Max,
        }

        public enum NodeType
        {
            ActiveSelectorNode = 0,
            RandomNode = 1,      //人物状态，随机出现

            TradeSelectorNode = 101,  //贸易点相关逻辑

            AutoSelectorHaveTradeNode = 201,

            ActionQueryTaskNode = 400,         //动作节点，查询任务
            ActionAcceptTaskNode = 401,     //动作节点，接受任务
            ActionSubmitTaskNode = 402,     //动作节点，提交任务

            ActionGoToTaskNode = 410,     //动作节点，任务跳转
            ActionTradeExchangeCond = 420,     //兑换条件
        }

        public enum CDialogNodeState
        {
            None = 0,
            Running = 1,                            // 正在运行(在自激节点)
            Stop = 2,
            Wait = 3,                               // 正在等待运行完成(在动作节点要发送数据等待数据返回)

            Failure = 4,                          // 运行失败
            Success = 5,                          // 运行成功
            Destroy = 6,
        }

        /// <summary>
        /// The dialog record is loaded at once. If the ID is not found, mDialogInfo stays null, and
        /// callers that check mDialogInfo treat the node as unusable.
        /// </summary>
        public CDialogNode(CDialogTree dialogTree, int dialogID)
        {
            mDialogTree = dialogTree;
            mDialogID = dialogID;
            mState = CDialogNodeState.Stop;                  
            DecorateDialogInfo();
        }

        public CDialogTree mDialogTree { get; protected set; }
        public DCDialogInfo mDialogInfo { get; protected set; }
        public int mDialogID { get; protected set; }
        public CDialogNodeState mState { get; internal set; }
        public NodeType mNodeType { get; protected set; }

        /// <summary>
        /// mNodeType is taken from the record, so it reflects the record's configured type rather
        /// than the node's C# class.
        /// </summary>
        public virtual DCDialogInfo DecorateDialogInfo()
        {
            if (mDialogTree != null)
            {
                DCDialogInfo info = mDialogTree.mdialogSer.GetByID(mDialogID);
                if (info != null)
                {
                    mDialogInfo = info;
                    mNodeType = mDialogInfo.nodeType;
                }
            }
            
            return mDialogInfo;
        }

        /// <summary>
        /// Builds the node for dialogID. If there is no node or no record, it returns Failure and
        /// leaves nextDialogNode unchanged.
        /// </summary>
        public virtual CDialogNodeState DoAction(int dialogID,ref CDialogNode nextDialogNode)
        {
            mState = CDialogNodeState.Failure;
            CDialogNode curNextNode = CDialogNodeFactory.CreateNode(mDialogTree, dialogID);

            if (curNextNode != null && curNextNode.mDialogInfo != null)
            {
                // A node that executes continuously is run at once with dialog ID 0. Its state
                // becomes this node's state and its next node, if any, is passed on, so a chain of
                // such nodes resolves in one call.
                if(curNextNode.mDialogInfo.ExecuteContinusly == 1)
                {
                    CDialogNode tempNode = null;
                    mState = curNextNode.DoAction(0, ref tempNode);          //执行自激节点
                    if(tempNode!=null)
                    {
                        nextDialogNode = tempNode;
                    }
                }
                else
                {
                    // Otherwise the created node is handed back as the next one to show, and the
                    // step counts as a success.
                    nextDialogNode = curNextNode;
                    mState = CDialogNodeState.Success;
                }
            }
            
            return mState;
        }

        public virtual bool Wait()
        {
            return true;
        }

        /// <summary>
        /// After Destroy the node holds no tree or record, so GetSpecialContent returns empty text.
        /// </summary>
        public virtual void Destroy()
        {
            mDialogTree = null;
            mDialogInfo = null;
            mDialogID = 0;
            mState = CDialogNodeState.Destroy;
        }

        /// <summary>
        /// Returns empty text when the tree or its outer data is missing, or when the chosen case
        /// finds nothing to show.
        /// </summary>
        protected string GetSpecialContent(DCDialogInfo.SpecialContentType specialContentType)
        {
            if(mDialogTree!=null && mDialogTree.mDialogDataFromOuter!=null)
            {
                switch (specialContentType)
                {
                    case DCDialogInfo.SpecialContentType.TradePrologue:
                        {
                            // The city name comes from the world map region at the outer data's
                            // position.
                            string city = API.Text.GetRegionString(WorldMapManager.Instance.GetRegionCityName2(mDialogTree.mDialogDataFromOuter.mPos.x, mDialogTree.mDialogDataFromOuter.mPos.y));
                            string str = API.Text.GetStringPlus("UI_CDialog_TradeHouse_01", city);
                            return str;
                        }
                    case DCDialogInfo.SpecialContentType.TradeTreasure:
                        {
                            SearborneTradeDataService service = API.DataService.Get<SearborneTradeDataService>();
                            if (service!=null)
                            {
                                TradeHouseTaskData taskRec = service.tradeHouseTaskRecord.GetDataBySourceTradeUID(mDialogTree.mDialogDataFromOuter.mTradeID);
                                string city = API.Text.GetRegionString(WorldMapManager.Instance.GetRegionCityName2(mDialogTree.mDialogDataFromOuter.mPos.x, mDialogTree.mDialogDataFromOuter.mPos.y));
                                // The count is shown only for tasks whose numeric status lies
                                // between DOING and REWARDED inclusive. The remaining free count
                                // is the maximum minus the used count; for example, 5 and 2 give
                                // 3.
                                if (taskRec != null && (int)taskRec.TaskState >= (int)Civilization.GameLogic.Task.TaskStatusTypes.TASK_STATUS_DOING && (int)taskRec.TaskState <= (int)Civilization.GameLogic.Task.TaskStatusTypes.TASK_STATUS_REWARDED)
                                {
                                    string str = API.Text.GetStringPlus("UI_CDialog_TradeHouse_02", city, (taskRec.MaxTaskFreeCount - taskRec.TaskUsedCount).ToString());
                                    return str;
                                }
                            }

                        }
                        break;
                    case DCDialogInfo.SpecialContentType.SpecialTaskContent:
                        {
                            TaskDataService taskService = API.DataService.Get<TaskDataService>();
                            if (taskService != null)
                            {
                                TaskMainInfo info = taskService.GetTaskMainInfo(mDialogTree.mDialogDataFromOuter.mTaskID);
                                if (info != null)
                                {
                                    TaskData taskData = taskService.GetTaskData((TaskTypes)info.Type, mDialogTree.mDialogDataFromOuter.mTaskID);
                                    // Without live task data, GetFakeTaskData builds task data
                                    // from the main info so that the text can still be resolved.
                                    if (taskData == null)
                                    {
                                            taskData = taskService.GetFakeTaskData(info, (TaskTypes)info.Type, mDialogTree.mDialogDataFromOuter.mTaskID);
                                    }
                                    TaskTypeBase tt = taskService.CreatTaskType(info.CriteriaType);
                                    if (tt != null && taskData !=null)
                                    {
                                        string path1 = tt.ResolveCriteriaSingle(taskData, info);
                                        string path2 = tt.ResolveDes(taskData, info);

                                        // Text layout: the description first, then a line break,
                                        // then the single criteria line.
                                        return API.StringHelper.StringBuilder(path2, "\n", path1);
                                    }
                                }
                            }

                        }
                        break;
                    default:
                        return string.Empty;
                }
            }
            return string.Empty;
        }



    }
}
