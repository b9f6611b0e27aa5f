// Stand-in for the game's server: the army-count rewards and the other welfare rewards of the
// growth panels (see Program.cs).
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using SysUtils;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Model;

namespace GameServerStandIn
{
    /// <summary>
    /// An army-count reward: given once the role's armies hold Capacity soldiers, as items or a
    /// hero. Ids and rewards are those of Config/ExtendsXml/CapacityReward.xml and Reward.xml.
    /// </summary>
    public class ServerCapacityReward
    {
        public int Id;
        public int Capacity;
        public string RewardId;
        public string Item;
        public int Count;
        public string Hero;
    }

    /// <summary>
    /// A lucky wheel: spun with one of its cards, or, with none left, bought with silver up to
    /// BuyTimes spins; each slot gives Num of its item. As in Config/ExtendsXml/DrawRollsKind.xml
    /// and DrawRollsMain.xml.
    /// </summary>
    public class ServerWheel
    {
        public string Card;
        public long Price;
        public int BuyTimes;
        public string[] SlotItems;
        public int[] SlotNums;
    }

    public partial class ServerRole
    {
        // The army-count rewards the role has claimed.
        public readonly HashSet<int> CapacityClaimed = new HashSet<int>();
    }

    public partial class ServerWorld
    {
        public static readonly ServerCapacityReward[] CapacityRewards =
        {
            new ServerCapacityReward { Id = 1011, Capacity = 100, RewardId = "Capacity1011", Item = "Exp1001", Count = 2 },
            new ServerCapacityReward { Id = 1012, Capacity = 500, RewardId = "Capacity1012", Item = "Exp1002", Count = 2 },
            new ServerCapacityReward { Id = 1013, Capacity = 1000, RewardId = "Capacity1013", Hero = "Hero1002" },
        };

        public const string WHEEL_BUY_REC = RecordNameDefine.LOTTERY_BUY_COUNT_REC;
        // The wheel's answer (NetCommand.SC_SUB_MSG_NEW_RECV_CHALLENGE_MSG_LOTTERY_GET_REWARD).
        private const int WHEEL_ANSWER = 0;

        public static readonly ServerWheel[] Wheels =
        {
            new ServerWheel
            {
                Card = "Roll1001", Price = 500, BuyTimes = 3,
                SlotItems = new[] { "Exp1001", "Exp1001", "Exp1002", "Exp1001", "Exp1002", "Exp1001", "Exp1002", "Exp1001" },
                SlotNums = new[] { 1, 2, 1, 3, 2, 5, 3, 10 },
            },
        };

        private readonly Random mWheelRandom = new Random();

        // 129's sub-commands (ArmyCntActivityService): the list, a reward's claim.
        private const int CAPACITY_LIST = 0;
        private const int CAPACITY_GET = 1;

        partial void ServeWelfare()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_CAPACITY_REWARD] = OnCapacityReward;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_LOTTERY] = OnWheel;
        }

        /// <summary>The wheels' buy counts (lottery_buy_count_rec: the wheel's card, the spins bought).</summary>
        partial void WelfareEntering(ServerRole role)
        {
            if (!role.Tables.ContainsKey(WHEEL_BUY_REC))
                role.Tables[WHEEL_BUY_REC] = new ServerTable { Cols = 2 };
        }

        /// <summary>The spins of a wheel the role has bought.</summary>
        public static int WheelBought(ServerRole role, string card)
        {
            ServerTable table;
            VarStore row = role.Tables.TryGetValue(WHEEL_BUY_REC, out table) ? table.Rows.Find(r => r.GetString(0) == card) : null;
            return row == null ? 0 : row.GetInt(1);
        }

        /// <summary>
        /// 318 (0, the wheel's card): a spin costs one of the wheel's cards, or, with none in the
        /// bag, the wheel's price in silver while buys are left; a spin not paid for is refused
        /// with (0). A paid spin stops on a slot at random, whose items go into the bag: answered
        /// by (1, 1, "", the item, its number, the slot).
        /// </summary>
        private void OnWheel(GameSession session, VarStore args)
        {
            ServerRole role = session.Role;
            string card = args.GetString(1);
            ServerWheel wheel = Array.Find(Wheels, w => w.Card == card);
            VarStore answer = VarStore.CreateVarStore();
            if (args.GetInt(0) != 0 || wheel == null || !PayWheel(session, wheel))
            {
                answer.AddInt(0);
                SendCustom(session, WHEEL_ANSWER, answer);
                return;
            }
            int slot = mWheelRandom.Next(wheel.SlotItems.Length);
            GiveItem(session, wheel.SlotItems[slot], wheel.SlotNums[slot]);
            answer.AddInt(1);
            answer.AddInt(1);
            answer.AddString(string.Empty);
            answer.AddString(wheel.SlotItems[slot]);
            answer.AddInt(wheel.SlotNums[slot]);
            answer.AddInt(slot + 1);
            SendCustom(session, WHEEL_ANSWER, answer);
        }

        private bool PayWheel(GameSession session, ServerWheel wheel)
        {
            ServerRole role = session.Role;
            ServerHeroes heroes = HeroesOf(role);
            ServerViewObj item = heroes.FindItem(wheel.Card);
            if (item != null && item.GetInt("Amount") > 0)
            {
                SpendItem(session, heroes, item, 1);
                return true;
            }
            int bought = WheelBought(role, wheel.Card);
            if (bought >= wheel.BuyTimes || !PayCapital(role, CAPITAL_SILVER, wheel.Price))
                return false;
            int row = role.Tables[WHEEL_BUY_REC].Rows.FindIndex(r => r.GetString(0) == wheel.Card);
            if (row >= 0)
            {
                SetCell(role, WHEEL_BUY_REC, row, 1, VAR_TYPE.VAR_TYPE_INT, bought + 1);
            }
            else
            {
                VarStore added = VarStore.CreateVarStore();
                added.AddString(wheel.Card);
                added.AddInt(1);
                AddRow(session, WHEEL_BUY_REC, added);
            }
            return true;
        }

        /// <summary>The soldiers of all the role's armies.</summary>
        public int SoldiersOf(ServerRole role)
        {
            int soldiers = 0;
            foreach (ServerViewObj army in ArmiesOf(role).Armies)
                soldiers += army.GetInt("TotalCount");
            return soldiers;
        }

        public GetAwardState CapacityState(ServerRole role, ServerCapacityReward reward)
        {
            if (role.CapacityClaimed.Contains(reward.Id))
                return GetAwardState.ACT_AWARD_STATE_GOT;
            return SoldiersOf(role) >= reward.Capacity ? GetAwardState.ACT_AWARD_STATE_CAN : GetAwardState.ACT_AWARD_STATE_CANNOT;
        }

        /// <summary>
        /// 129, answered on 224 with the sub-command first. 0: the role's soldiers, then each
        /// reward's id, state and reward id. 1 with a reward's id: the reward is given when the
        /// role's soldiers have reached it and it was not claimed before; answered by the id, 1
        /// when given, and its state.
        /// </summary>
        private void OnCapacityReward(GameSession session, VarStore args)
        {
            ServerRole role = session.Role;
            int sub = args.GetInt(0);
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(sub);
            if (sub == CAPACITY_LIST)
            {
                answer.AddInt(SoldiersOf(role));
                answer.AddInt(CapacityRewards.Length);
                foreach (ServerCapacityReward reward in CapacityRewards)
                {
                    answer.AddInt(reward.Id);
                    answer.AddInt((int)CapacityState(role, reward));
                    answer.AddString(reward.RewardId);
                }
            }
            else if (sub == CAPACITY_GET)
            {
                int id = args.GetInt(1);
                ServerCapacityReward reward = Array.Find(CapacityRewards, r => r.Id == id);
                bool given = reward != null && CapacityState(role, reward) == GetAwardState.ACT_AWARD_STATE_CAN;
                if (given)
                {
                    role.CapacityClaimed.Add(id);
                    if (reward.Item != null)
                        GiveItem(session, reward.Item, reward.Count);
                    if (reward.Hero != null)
                        SendViewAdd(session, DataViewNameDefine.VIEWPORT_HERO, NewHero(role, HeroesOf(role), reward.Hero));
                }
                answer.AddInt(id);
                answer.AddInt(given ? 1 : 0);
                answer.AddInt(reward == null ? (int)GetAwardState.ACT_AWARD_STATE_UNKOWN : (int)CapacityState(role, reward));
            }
            else
            {
                Console.WriteLine("GameServer: army-count reward " + sub + " not served");
                return;
            }
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_ARMY_CAPACITY_REWARD, answer);
        }
    }
}
