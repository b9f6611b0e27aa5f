// Stand-in for the game's server: the bourse's hand-in and its equipment lottery (message 140,
// answered on 239; see Bourse.cs). A trade task whose fleet is back at its own house is handed in:
// the goods are sold, the fleet comes home and the task offers eight closed boxes; the role opens
// some for free, then more for silver (Config/ExtendsXml/TradeHouseDiamond.xml), each giving an
// item, until it stops and the task is gone.
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        private const int BOURSE_SUBMIT = (int)Civilization.GameLogic.Service.SearborneTradeDataService.SeaborneTradeC2S.CS_TRADE_HOUSE_SUB_MSG_SUBMIT_TASK;
        private const int LOTTERY_OPEN = (int)Civilization.GameLogic.Service.SearborneTradeDataService.SeaborneTradeC2S.CS_TRADE_HOUSE_SUB_MSG_SELECT_REWARD;
        private const int LOTTERY_STOP = (int)Civilization.GameLogic.Service.SearborneTradeDataService.SeaborneTradeC2S.CS_TRADE_HOUSE_SUB_MSG_STOP_SELECT_REWARD;
        private const int LOTTERY_ANSWER = (int)Civilization.GameLogic.Service.SearborneTradeDataService.SeaborneTradeS2C.SC_TRADE_HOUSE_SUB_MSG_OBTAIN_REWARD;
        private const int TASK_CAN_GET_REWARD = (int)Civilization.GameLogic.Service.SearborneTradeDataService.TaskState.TH_TASK_STATE_CAN_GET_REWARD;
        private const int TASK_GETTED_REWARD = (int)Civilization.GameLogic.Service.SearborneTradeDataService.TaskState.TH_TASK_STATE_GETTED_REWARD;
        // The boxes a handed-in task offers, the ones opened for free, the silver of each one
        // opened after them (TradeHouseDiamond's cost by uid), and the items the boxes hold.
        public const int LOTTERY_BOXES = 8;
        public const int LOTTERY_FREE = 1;
        public static readonly int[] LotteryCosts = { 50, 100 };
        private static readonly string[] LotteryItems = { "Exp1001", "Exp1002" };
        // trade_house_task_rec's columns of the lottery: free boxes, boxes opened, the boxes opened
        // ("slot:slot"), the items in them ("item,count:item,count") and the profit.
        private const int TASK_COL_FREE = 10;
        private const int TASK_COL_USED = 11;
        private const int TASK_COL_SLOTS = 12;
        private const int TASK_COL_ITEMS = 16;
        private const int TASK_COL_PROFIT = 17;
        private readonly Random mLottery = new Random();

        /// <summary>140's hand-in and lottery requests; false for one it does not serve.</summary>
        private bool BourseLottery(GameSession session, VarStore args)
        {
            switch (args.GetInt(0))
            {
                case BOURSE_SUBMIT:
                    HandIn(session, args.GetInt(1));
                    return true;
                case LOTTERY_OPEN:
                    OpenBox(session, args.GetInt(1), args.GetString(2), args.GetInt(3));
                    return true;
                case LOTTERY_STOP:
                    StopLottery(session, args.GetInt(1), args.GetString(2));
                    return true;
            }
            return false;
        }

        /// <summary>The row of the role's trade task from a house, in one of the states, or -1.</summary>
        private static int TradeTaskFrom(ServerRole role, int tradeId, params int[] states)
        {
            return role.Tables[TRADE_TASK_REC].Rows.FindIndex(r => r.GetInt(1) == tradeId && Array.IndexOf(states, r.GetInt(TASK_COL_STATE)) >= 0);
        }

        /// <summary>
        /// 140, 2, the house (then the task's uid and army, when sent from the bourse): the task of
        /// that house whose fleet is back sells its goods: the copper paid for them comes back with
        /// the profit (the prices' difference on the goods carried), the day's tasks count it, its
        /// army comes home and its boxes wait. Answers 239: 2, the task's uid, its army, 1.
        /// </summary>
        private void HandIn(GameSession session, int tradeId)
        {
            ServerRole role = session.Role;
            int task = TradeTaskFrom(role, tradeId, TASK_CAN_SUBMIT);
            if (task < 0)
            {
                Console.WriteLine("GameServer: no trade task of house " + tradeId + " to hand in");
                return;
            }
            VarStore row = role.Tables[TRADE_TASK_REC].Rows[task];
            long goods = PropInt(role, "TradeShipyardLevelUpCap");
            long profit = (row.GetInt(9) - row.GetInt(8)) * goods;
            int copper = role.Tables[CAPITAL_REC].Rows.FindIndex(r => r.GetInt(0) == (int)CapitalType.CAPITAL_COPPRE);
            SetCell(role, CAPITAL_REC, copper, 2, VAR_TYPE.VAR_TYPE_INT64, CapitalOf(role, (int)CapitalType.CAPITAL_COPPRE) + row.GetInt(9) * goods + profit);
            ChangeProp(session, "TradeHouseTaskCompleteCount", VAR_TYPE.VAR_TYPE_INT, PropInt(role, "TradeHouseTaskCompleteCount") + 1);
            SetCell(role, TRADE_TASK_REC, task, TASK_COL_FREE, VAR_TYPE.VAR_TYPE_INT, LOTTERY_FREE);
            SetCell(role, TRADE_TASK_REC, task, TASK_COL_PROFIT, VAR_TYPE.VAR_TYPE_INT, (int)profit);
            SetCell(role, TRADE_TASK_REC, task, TASK_COL_STATE, VAR_TYPE.VAR_TYPE_INT, TASK_CAN_GET_REWARD);
            ServerViewObj army = ArmiesOf(role).Find(row.GetString(3));
            if (army != null)
                SendHome(role, army, army.GetInt("CurPosX"), army.GetInt("CurPosZ"));
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(BOURSE_SUBMIT);
            answer.AddString(row.GetString(0));
            answer.AddString(row.GetString(3));
            answer.AddInt(1);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_TRADE_HOUSE, answer);
        }

        /// <summary>
        /// 140, 5, the house, the task's uid, a box: a closed box of a handed-in task opens, for
        /// free while free boxes are left, then for the silver of the next paid box, as long as
        /// paid boxes are left; it gives one of the items. Answers 239: 5, the house, the task's
        /// uid, 1 (0 when refused).
        /// </summary>
        private void OpenBox(GameSession session, int tradeId, string taskUid, int slot)
        {
            ServerRole role = session.Role;
            int task = TradeTaskFrom(role, tradeId, TASK_CAN_GET_REWARD, TASK_GETTED_REWARD);
            VarStore row = task < 0 ? null : role.Tables[TRADE_TASK_REC].Rows[task];
            List<string> slots = row == null ? null : new List<string>(row.GetString(TASK_COL_SLOTS).Split(':', StringSplitOptions.RemoveEmptyEntries));
            int used = row == null ? 0 : row.GetInt(TASK_COL_USED);
            int paid = row == null ? 0 : used - row.GetInt(TASK_COL_FREE);
            bool ok = row != null && row.GetString(0) == taskUid && slot >= 0 && slot < LOTTERY_BOXES && !slots.Contains(slot.ToString())
                && paid < LotteryCosts.Length && (paid < 0 || PayCapital(role, (int)CapitalType.CAPITAL_SILVER, LotteryCosts[paid]));
            if (ok)
            {
                string item = LotteryItems[mLottery.Next(LotteryItems.Length)];
                string items = row.GetString(TASK_COL_ITEMS);
                slots.Add(slot.ToString());
                GiveItem(session, item, 1);
                SetCell(role, TRADE_TASK_REC, task, TASK_COL_USED, VAR_TYPE.VAR_TYPE_INT, used + 1);
                SetCell(role, TRADE_TASK_REC, task, TASK_COL_ITEMS, VAR_TYPE.VAR_TYPE_STRING, (items.Length > 0 ? items + ":" : string.Empty) + item + ",1");
                SetCell(role, TRADE_TASK_REC, task, TASK_COL_STATE, VAR_TYPE.VAR_TYPE_INT, TASK_GETTED_REWARD);
                SetCell(role, TRADE_TASK_REC, task, TASK_COL_SLOTS, VAR_TYPE.VAR_TYPE_STRING, string.Join(":", slots));
            }
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(LOTTERY_OPEN);
            answer.AddInt(tradeId);
            answer.AddString(taskUid);
            answer.AddInt(ok ? 1 : 0);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_TRADE_HOUSE, answer);
        }

        /// <summary>
        /// 140, 6, the house, the task's uid: the lottery of a handed-in task stops and the task is
        /// gone. Answers 239: 6, the house, the task's uid, 1.
        /// </summary>
        private void StopLottery(GameSession session, int tradeId, string taskUid)
        {
            ServerRole role = session.Role;
            int task = TradeTaskFrom(role, tradeId, TASK_CAN_GET_REWARD, TASK_GETTED_REWARD);
            if (task < 0 || role.Tables[TRADE_TASK_REC].Rows[task].GetString(0) != taskUid)
            {
                Console.WriteLine("GameServer: no lottery of trade task " + taskUid);
                return;
            }
            RemoveRow(role, TRADE_TASK_REC, task);
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(BOURSE_ANSWER_DELETED);
            answer.AddInt(tradeId);
            answer.AddString(taskUid);
            answer.AddInt(1);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_TRADE_HOUSE, answer);
        }

        /// <summary>The role's trade task that the army runs, its fleet back at its own house (as its return makes it).</summary>
        public void TradeTaskBack(ServerRole role, string army)
        {
            lock (mLock)
            {
                SetCell(role, TRADE_TASK_REC, TradeTaskOf(role, army), TASK_COL_STATE, VAR_TYPE.VAR_TYPE_INT, TASK_CAN_SUBMIT);
            }
        }
    }
}
