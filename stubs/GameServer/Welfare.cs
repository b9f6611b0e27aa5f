// Stand-in for the game's server: the army-count rewards and the other welfare rewards of the
// growth panels (see Program.cs).
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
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

        // 129's sub-commands (ArmyCntActivityService): the list, a reward's claim.
        private const int CAPACITY_LIST = 0;
        private const int CAPACITY_GET = 1;

        partial void ServeWelfare()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_CAPACITY_REWARD] = OnCapacityReward;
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
