/*
 * Runs the alliance war panel for one army cell. It shows the panel, asks the server for random
 * opposing armies, and lets the player challenge one of them or retreat, closing afterwards.
 * Requests go out on the battle-queue channel tagged with CS_SUB_MSG values, and replies come back
 * on the matching server channel, where only the random-target reply is handled. The army cell
 * passed to Start supplies the source army UID for queue requests and the unique id used to find
 * the army's position for a retreat.
 */
using System.Collections.Generic;
using Civilization.Launch.Delegate;
using Civilization.Launch.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Event;
using Civilization.Launch.Event;
using ClientNet;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;

namespace Civilization.GameLogic.Service
{
    public class AllianceWarPanelService : BaseService
    {
        /// <summary>
        /// Sub-message ids written first into battle-queue requests; the values must match what the
        /// server reads.
        /// </summary>
        public enum CS_SUB_MSG
        {
            CS_SUB_MSG_RANDOM_TARGET = 0,
            CS_SUB_MSG_CHALLENGE = 1,
            CS_SUB_MSG_AUTO_DEFEND_SETTING = 2,
        }

        /// <summary>
        /// Sub-message ids read at index 2 of battle-queue replies.
        /// </summary>
        public enum SC_SUB_MSG
        {
            SC_SUB_MSG_RANDOM_TARGET = 0,
            SC_SUB_MSG_FIGHT_NOTICE = 1,
        }
        private AllianceWarPanel mPanel;
        /// <summary>
        /// Army cell taken from object 0 of the start store; if that object is of another type this
        /// stays null, and QueryBattleQueue then sends nothing.
        /// </summary>
        private ArmyPosCellData mArmyInfo = null;
        public AllianceWarPanelService() : base()
        {
        }

        public override bool Create()
        {
            if (base.Create())
            {
                // Registered for the service's lifetime and removed in Destroy.
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_BATTLE_QUEUE, OnBattleQueueHandler);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Dispatches on the sub-message id; fight notices are not handled by this service.
        /// </summary>
        private void OnBattleQueueHandler(VarStore args)
        {
            int p = 2;
            SC_SUB_MSG msg = (SC_SUB_MSG)args.GetInt(p++);
            switch (msg)
            {
                case SC_SUB_MSG.SC_SUB_MSG_RANDOM_TARGET:
                    OnRandomTarget(p, args);
                    break;
            }
        }

        /// <summary>
        /// Reads a count, then for each army its UID and a wide-string player name. A count of 0
        /// closes the service, and the loop then reads nothing.
        /// </summary>
        private void OnRandomTarget(int p, VarStore args)
        {
            List<AllianceWarArmyData> list = new List<AllianceWarArmyData>();
            int num = args.GetInt(p++);
            if (num == 0)
            {
                OnCloseHandler(null);
            }
            var ruinsSrv = API.DataService.Get<RuinsBattleDataService>();
            for (int i = 0; i < num; i++)
            {
                AllianceWarArmyData data = new AllianceWarArmyData();
                data.strArmyInfoUID = args.GetString(p++);
                data.strPlayerName = args.GetWideStr(p++);
                // When the ruins service reports the source army's position as hidden, each name
                // is replaced by the question-mark text, so opponents are not named there.
                if (mArmyInfo != null && ruinsSrv != null && ruinsSrv.InvisiblePosInfo(mArmyInfo.Source.nPosX, mArmyInfo.Source.nPosY))
                    data.strPlayerName = API.Text.GetUIString("UI_QuestionMask");
                list.Add(data);
            }
            // The panel may already be gone, so it is checked before the list is shown.
            if (mPanel != null) mPanel.SetArmyInfo(list);
        }
        /// <summary>
        /// The raw event id 98004 is bound to the same handler as the change-army button, so both
        /// start a new random-target query. Stop must remove exactly these pairs.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                mArmyInfo = varStore.GetObject(0) as ArmyPosCellData;
                mPanel = Helper.GUI.ShowPanel<AllianceWarPanel>(varStore);
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.AddEventListener(AllianceWarPanel.CLICK_CHANGEARMY, OnChangeArmy);
                mPanel.AddEventListener(AllianceWarPanel.CLICK_SELECTEARMY, OnSelecteArmy);
                mPanel.AddEventListener(98004, OnChangeArmy);
                mPanel.AddEventListener(AllianceWarPanel.CLICK_RETREAT, OnRetreat);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Looks up the army's live position; without it nothing is sent and the error is logged.
        /// The map message carries the army id, its current cell and its return cell. The panel
        /// closes right after sending, without waiting for a reply.
        /// </summary>
        private void OnRetreat(BubbleEventBase bEvent)
        {
            ArmyInfo armyPos = GetArmyPos();
            if (armyPos == null)
            {
                LogHelper.LogError("ArmyPos is NULL by uid =" + mArmyInfo.uniqueId);
                return;
            }
            VarStore param = VarStore.CreateVarStore();
            param.AddInt(3);
            param.AddString(mArmyInfo.uniqueId);
            param.AddInt(1);
            param.AddInt(armyPos.nCurPosX);
            param.AddInt(armyPos.nCurPosY);
            param.AddInt(armyPos.nReturnX);
            param.AddInt(armyPos.nReturnY);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_MAP, param);
            API.UIService.Close<AllianceWarPanelService>();
        }

        /// <summary>
        /// Null when ArmyInfoService is not running or returns nothing for the cell's unique id.
        /// </summary>
        private ArmyInfo GetArmyPos()
        {
            if (API.DataService.StateRunning<ArmyInfoService>())
            {
                return API.DataService.Get<ArmyInfoService>().GetArmyInfoByUID(mArmyInfo.uniqueId);
            }
            return null;
        }

        private void OnChangeArmy(BubbleEventBase bEvent)
        {
            QueryBattleQueue();
        }
        /// <summary>
        /// Asks for a new set of random targets for the source army; the answer refreshes the list
        /// through OnRandomTarget.
        /// </summary>
        private void QueryBattleQueue()
        {
            if (mArmyInfo != null)
            {
                VarStore param = VarStore.CreateVarStore();
                param.AddInt((int)CS_SUB_MSG.CS_SUB_MSG_RANDOM_TARGET);
                param.AddString(mArmyInfo.Source.strArmyUID);
                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_BATTLE_QUEUE, param);
            }
        }

        /// <summary>
        /// Sends a challenge naming the player's army and the target taken from object 0 of the
        /// event data. The panel closes afterwards even when the event is not a UIEvent.
        /// </summary>
        private void OnSelecteArmy(BubbleEventBase bEvent)
        {

            UIEvent uiEvt = bEvent as UIEvent;
            if (uiEvt != null)
            {
                AllianceWarArmyData data = uiEvt.data.GetObject(0) as AllianceWarArmyData;
                VarStore param = VarStore.CreateVarStore();
                param.AddInt((int)CS_SUB_MSG.CS_SUB_MSG_CHALLENGE);
                param.AddString(mArmyInfo.Source.strArmyUID);
                param.AddString(data.strArmyInfoUID);
                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_BATTLE_QUEUE, param);
            }
            API.UIService.Close<AllianceWarPanelService>();
        }

        /// <summary>
        /// Removes exactly the listeners added in Start and hides the panel; Destroy later
        /// unregisters the server handler and destroys the panel.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.RemoveEventListener(AllianceWarPanel.CLICK_CHANGEARMY, OnChangeArmy);
                mPanel.RemoveEventListener(AllianceWarPanel.CLICK_SELECTEARMY, OnSelecteArmy);
                mPanel.RemoveEventListener(98004, OnChangeArmy);
                mPanel.RemoveEventListener(AllianceWarPanel.CLICK_RETREAT, OnRetreat);
                Helper.GUI.HidePanel<AllianceWarPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_BATTLE_QUEUE, OnBattleQueueHandler);
                Helper.GUI.DestroyPanel<AllianceWarPanel>();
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

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<AllianceWarPanelService>();
        }
    }
}
