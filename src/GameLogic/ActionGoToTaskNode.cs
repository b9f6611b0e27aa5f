/*
 * Handles a dialog step that sends the player toward a task's target and then continues the dialog
 * through a named option. DoAction first asks the server to apply for the task again through
 * DoReceiveTaskAgain. It then reads the task's main info to decide the outcome: location tasks ask
 * their task type to locate, and trade-talk tasks move the scene or the world map to the target
 * trade house. The outcome is mapped to the special option "GoToSucessful" or "GoToFailure", whose
 * follow-up node is built by the base class, inserted into the shared dialog tree and announced
 * with a Reserved_Message_Define_20 event. All context comes from
 * mDialogTree.mDialogDataFromOuter: the task ID, the map position of the current trade house and
 * the army that may take the task.
 */
using Civilization.GameLogic;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Task;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Core.Var;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.SystemText;
using System.Collections.Generic;

namespace Civilization.GameLogic
{
    public class ActionGoToTaskNode : CDialogNode
    {
        public ActionGoToTaskNode(CDialogTree dialogTree, int dialogID) : base(dialogTree, dialogID)
        {

        }


        public override CDialogNodeState DoAction(int dialogID, ref CDialogNode nextDialogNode)
        {
            // Starts as Failure, so a missing service, missing dialog data or missing task info
            // returns Failure without inserting a node or sending the dialog event.
            mState = CDialogNodeState.Failure;
            string optionName = "GoToFailure";
            DTradeHouseBaseDataSer xmlSer2 = API.Serial.GetXmlSerializer<DTradeHouseBaseDataSer>();
            Civilization.GameLogic.Service.TaskDataService ts = API.DataService.Get<Civilization.GameLogic.Service.TaskDataService>();
            if (xmlSer2 != null && ts != null
                && mDialogTree != null && mDialogTree.mDialogDataFromOuter != null)
            {
                // Runs before the task lookup, so the apply request goes out even when no task
                // info exists for mTaskID.
                DoReceiveTaskAgain();
                TaskMainInfo tInfo = ts.GetTaskMainInfo(mDialogTree.mDialogDataFromOuter.mTaskID);
                if (tInfo != null)
                {
                    // For tasks that need a location, success here depends only on LocationTask
                    // returning true; otherwise the state stays Failure for now.
                    if (tInfo.NeedLoc)
                    {
                        TaskTypeBase taskType = ts.CreatTaskType(tInfo.CriteriaType);
                        if (taskType != null)
                        {
                            if (taskType.LocationTask(tInfo))
                            {

                                mState = CDialogNodeState.Success;
                                optionName = "GoToSucessful";
                            }
                        }
                    }

                    // Trade-talk tasks keep the target trade ID as text in CriteriaInfo, which is
                    // parsed and resolved to the trade house's map position.
                    if (tInfo.CriteriaType == (int)TaskCriteriaTypes.TASK_CRITERIA_TRADE_TALK_TASK_A)
                    {
                        int tradeid = API.Tools.IntParse(tInfo.CriteriaInfo);
                        DTradeHouseBaseDataInfo instance = xmlSer2.GetByTradeID(tradeid);
                        if (instance != null)
                        {

                            // Outside the main scene the game switches to the world scene at that
                            // position; inside it, a WorldMap_GotoPos event carries X, Z and a
                            // true flag.
                            if (API.Scene.CurSceneType != Civilization.GameLogic.Manager.SceneManager.SceneType.MainScene)
                            {
                                API.CommonUI.GotoWorldScene(instance.PosX, instance.PosZ, null, null);
                            }
                            else
                            {
                                VarStore gotoArgs = VarStore.CreateVarStore();
                                gotoArgs.AddInt(instance.PosX);
                                gotoArgs.AddInt(instance.PosZ);
                                gotoArgs.AddBool(true);
                                API.Event.Send(Civilization.Launch.Event.EventDefine.WorldMap_GotoPos, gotoArgs);
                            }

                            optionName = "GoToSucessful";

                            // When bFogWarTile returns false for the target tile, a UI_InTheFog
                            // notice is shown, but the move is still made.
                            if (!Civilization.GameLogic.Scene.World.WorldMapManager.Instance.bFogWarTile(instance.PosX,instance.PosZ))
                            {
                                API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_InTheFog"), SystemType.Text);
                            }
                        }

                        // Set to Success even when the trade ID matches no trade house, in which
                        // case optionName keeps its earlier value.
                        mState = CDialogNodeState.Success;
                    }
                    else
                    {
                        // For every task that is not a trade-talk task, this replaces any option
                        // name chosen by the location branch, so those tasks continue through
                        // GoToFailure with the state set to Success.
                        optionName = "GoToFailure";
                        mState = CDialogNodeState.Success;
                    }


                    {
                        // If the dialog defines the chosen option, the base action runs with that
                        // option's dialog ID, may set nextDialogNode, and its state replaces
                        // mState; without the option the state set above is returned.
                        if (mDialogInfo.SpecialOptions.ContainsKey(optionName))
                        {
                            mState = base.DoAction(mDialogInfo.SpecialOptions[optionName], ref nextDialogNode);
                        }
                    }


                    // A follow-up node is added to the tree and sent together with the final state
                    // as an int, so listeners can show it.
                    if (nextDialogNode != null)
                    {
                        mDialogTree.InsertDialogNode(nextDialogNode);
                        VarStore vStore = VarStore.CreateVarStore();
                        vStore.AddObject(nextDialogNode);
                        vStore.AddInt((int)mState);
                        API.Event.Send(Civilization.Launch.Event.EventDefine.Reserved_Message_Define_20, vStore);
                    }

                    return mState;
                }
            }

            return mState;
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        /// <summary>
        /// Sends a CSApplyTask request for the current task at the trade house found at mPos, and
        /// returns without sending if no trade house is at that position. The payload is the
        /// operation type, trade ID, task ID and army UID. For trade-talk tasks with a known army
        /// and target house, it continues with the UID again, a count of path coordinates and then
        /// the coordinates themselves.
        /// </summary>
        private void DoReceiveTaskAgain()
        {
            DTradeHouseBaseDataSer xmlSer2 = API.Serial.GetXmlSerializer<DTradeHouseBaseDataSer>();
            Civilization.GameLogic.Service.TaskDataService ts = API.DataService.Get<Civilization.GameLogic.Service.TaskDataService>();
            DTradeHouseBaseDataInfo tradeHouse = xmlSer2.GetByPos(mDialogTree.mDialogDataFromOuter.mPos.x, mDialogTree.mDialogDataFromOuter.mPos.y);
            if (tradeHouse == null)
            {
                return;
            }
            ArmyInfo ai = mDialogTree.mDialogDataFromOuter.CanGetTaskArmyInfo;
            if (mDialogTree != null && mDialogTree.mDialogDataFromOuter != null)
            {
                VarStore vs = VarStore.CreateVarStore();
                vs.AddInt((int)Civilization.Launch.Network.TaskOptType.CSApplyTask);
                vs.AddInt(tradeHouse.TradeID);
                vs.AddInt(mDialogTree.mDialogDataFromOuter.mTaskID);
                // An empty UID is sent when CanGetTaskArmyInfo is null.
                vs.AddString(ai != null ? ai.strUID : string.Empty);
                TaskMainInfo tInfo = ts.GetTaskMainInfo(mDialogTree.mDialogDataFromOuter.mTaskID);
                if (tInfo != null && tInfo.CriteriaType == (int)TaskCriteriaTypes.TASK_CRITERIA_TRADE_TALK_TASK_A && ai != null)
                {
                    int tradeid = API.Tools.IntParse(tInfo.CriteriaInfo);
                    DTradeHouseBaseDataInfo instance = xmlSer2.GetByTradeID(tradeid);
                    if (instance != null)
                    {
                        // The march path runs from the army's current tile to the target trade
                        // house, using the army's speed and the trade march type; GetReachTime
                        // fills _path through its ref argument.
                        IntVector2 src = new IntVector2(ai.nCurPosX, ai.nCurPosY);
                        IntVector2 des = new IntVector2(instance.PosX, instance.PosZ);

                        long taskleaveTime = 0;
                        List<IntVector2> _path = new List<IntVector2>();
                        long rebuildReg = Civilization.GameLogic.Service.FighterHelper.Instance.GetReachTime(src, des, MarchType.PURPOSE_TYPE_TRADE_SRC_TO_DST,
                           ai.Speed, ref taskleaveTime, ref _path);

                        vs.AddString(ai.strUID);
                        // The count is the number of ints that follow, two per path point: a path
                        // of 3 points writes 6 and then x,y for each point in order.
                        vs.AddInt(_path.Count * 2);
                        foreach (var path in _path)
                        {
                            vs.AddInt(path.x);
                            vs.AddInt(path.y);
                        }
                    }
                }
                // Sent on every call that found a trade house, whether or not path data was added.
                Civilization.Core.Helpers.Helper.Net.SendCustom((int)Civilization.Launch.Network.OpCommand.TaskOpt, vs);

            }
        }


    }
}
