/*
 * Lets this client act as a battle-computing worker for the server. Start registers a handler for
 * the server's custom fight message, reports the client as free along with the native version, and
 * watches scene switches. Entering the fight scene stops Computer jobs and reports busy, and
 * leaving it reports free again. While the shared state flag is true, a compute request is
 * unpacked into a Computer, loaded, and pushed to the thread pool. Its completion handler sends
 * the result back and destroys it, and a failed load is answered with a reset message.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Net;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Scene.Fight.Server;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Scene.Fight;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.Launch.Helpers;

namespace Civilization.GameLogic.Service
{
    public class BattleComputerService : BaseService
    {
        /// <summary>
        /// Set true by SendServerFree and false by SendServerBusy. OnReciveComputerTask ignores
        /// every server message while it is false, so no new Computer is created while in the fight
        /// scene.
        /// </summary>
        private bool state;

        /// <summary>
        /// Codes read from slot 2 of the server payload. Only the compute request starts work, and
        /// the two responses are accepted and dropped.
        /// </summary>
        private enum SC_BATTLE
        {
            SC_BATTLE_FREE_RESPONSE = 0,
            SC_BATTLE_BUSY_RESPONSE = 1,
            SC_BATTLE_COMPUTE_REQUEST = 2
        }

        /// <summary>
        /// Codes written as the first int of each payload sent under the client fight message id.
        /// </summary>
        private enum CS_BATTLE
        {
            CS_BATTLE_FREE = 0,
            CS_BATTLE_BUSY = 1,
            CS_BATTLE_COMPUTE_RESULT = 2,
            CS_BATTLE_RESET = 3
        }

        
        public BattleComputerService()
        {

        }
        
        public override bool Create()
        {
            if (base.Create())
            {
                // Battle data is loaded at creation, before Start registers the handler that can
                // receive compute requests.
                BattleLoadUtils.LoadBattleData();
                return true;
            }
            return false;
        }
        
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_CLIENTFIGHT, OnReciveComputerTask);

                LogHelper.LogWarning("Battle Native Version = ", NativeToolsEx.Version);
                // Sent after the callback is registered, so a request that answers this free
                // notice can be received.
                SendServerFree();
                //切换到战斗场景事件
                API.Event.Add(Launch.Event.EventDefine.Scene_Switch, OnSwitchScene);
                return true;
            }
            return false;
        }

        private void OnSwitchScene(ObjectEvent oEvent)
        {
            VarStore varStore = oEvent.data;
            if (varStore != null)
            {
                // Slot 0 of the event data carries the new scene type as an int.
                SceneManager.SceneType sceneType = (SceneManager.SceneType)varStore.GetInt(0);

                if (sceneType == SceneManager.SceneType.FightScene)
                {
                    // Computer jobs on the pool are stopped before the busy notice clears the
                    // state flag.
                    API.ThreadPools.Stop<Computer>();
                    SendServerBusy();
                }
                else if (API.Scene.PrevSceneType == SceneManager.SceneType.FightScene)
                {
                    // Reached only when leaving the fight scene. A switch between two other scenes
                    // sends nothing.
                    SendServerFree();
                }
            }
        }
        
        public override bool Stop()
        {
            // The event and callback that Start registered are removed once the service stops.
            if (base.Stop())
            {
                API.Event.Remove(Launch.Event.EventDefine.Scene_Switch, OnSwitchScene);
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_CLIENTFIGHT, OnReciveComputerTask);
                return true;
            }

            return false;
        }
        
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                return true;
            }

            return false;
        }
        
        public override bool Reset()
        {
            if (base.Reset())
            {
                // Runs Stop and then Start, so handlers are removed and registered again and a
                // fresh free notice with the version is sent.
                Stop();
                Start();
                return true;
            }
            return false;
        }
        
        private void SendServerFree()
        {
            state = true;

            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)CS_BATTLE.CS_BATTLE_FREE);
            varStore.AddString(NativeToolsEx.Version);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_CLIENTFIGHT, varStore);
            LogHelper.LogWarning("BattleComputerService::SendServerFree");
        }

        private void SendServerBusy()
        {
            state = false;
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)CS_BATTLE.CS_BATTLE_BUSY);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_CLIENTFIGHT, varStore);
            LogHelper.LogWarning("BattleComputerService::SendServerBusy");
        }

        private void OnReciveComputerTask(VarStore args)
        {
            if (state)
            {
                // Slots 0 and 1 are skipped. The code at slot 2 picks the case, and after the
                // post-increment index points at slot 3, where CreateComputer continues reading.
                int index = 2;
                switch (args.GetInt(index++))
                {
                    case (int)SC_BATTLE.SC_BATTLE_FREE_RESPONSE:
                        break;
                    case (int)SC_BATTLE.SC_BATTLE_BUSY_RESPONSE:
                        break;
                    case (int)SC_BATTLE.SC_BATTLE_COMPUTE_REQUEST:
                        CreateComputer(args, ref index);
                        break;
                }
            }
        }

        private void CreateComputer(VarStore varStore, ref int index)
        {
            // Fields are read in a fixed order from slot 3: id, data, file name, two seeds, and
            // mode. The sender must write them in this same order. The seeds are ints cast to
            // uint, so for example -1 becomes 4294967295.
            SysUtils.UniqueID battleManagerId = varStore.GetUniqueID(index++);
            string data = varStore.GetString(index++);
            string fileName = varStore.GetString(index++);
            uint randomSeed = (uint)varStore.GetInt(index++);
            uint logicSeed = (uint)varStore.GetInt(index++);
            int mode = varStore.GetInt(index++);
            LogHelper.LogWarning("BattleComputerService::CreateComputer battleManagerId = ", battleManagerId);

            try
            {
                Computer computer = new Computer(randomSeed, logicSeed, mode, battleManagerId);
                // The listener is attached before the push, so the completion event has a handler
                // when the job finishes.
                computer.AddEventListener(DispatchEventDefine.THREAD_JOB_COMPLETE, OnComputerComplete);
                if (computer.Load(data, fileName))
                {
                    API.ThreadPools.Push(computer);
                }
                else
                {
                    // On a failed load the computer is discarded, and the server gets only the
                    // reset code, with no battle id.
                    computer.Destroy();
                    VarStore response = VarStore.CreateVarStore();
                    response.AddInt((int)CS_BATTLE.CS_BATTLE_RESET);
                    Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_CLIENTFIGHT, response);
                }
            }
            catch (System.Exception exception)
            {
                // Exceptions are only logged. No message goes to the server, so that request
                // receives no reply.
                LogHelper.LogWarning("BattleComputerService::CreateComputer Exception = ", exception.Message);
            }
        }

        private void OnComputerComplete(BubbleEventBase bEvent)
        {
            ThreadJobEvent threadJobEvent = bEvent as ThreadJobEvent;
            if(threadJobEvent != null)
            {
                Computer computer = threadJobEvent.threadJob as Computer;
                if(computer != null)
                {
                    // Only when isBreak is true is a result sent. It contains the result code, a
                    // literal 1, the battle id and the result JSON, in that order. Otherwise the
                    // outcome is only logged.
                    if(computer.isBreak)
                    {
                        VarStore response = VarStore.CreateVarStore();
                        response.AddInt((int)CS_BATTLE.CS_BATTLE_COMPUTE_RESULT);
                        response.AddInt(1);
                        response.AddUniqueID(computer.battleManagerId);
                        response.AddString(computer.resultJson);
                        Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_CLIENTFIGHT, response);

                        LogHelper.LogWarning("BattleComputerService::OnComputerComplete battleManagerId = ", computer.battleManagerId, " step = ", computer.step, " time = ", computer.executeTime);
                    }
                    else
                    {
                        LogHelper.LogWarning("BattleComputerService::OnComputerComplete Breack battleManagerId = ", computer.battleManagerId);
                    }

                    // Every completed Computer is destroyed, whichever branch ran.
                    computer.Destroy();
                }
            }
        }

    }
}
