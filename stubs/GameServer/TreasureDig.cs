// Stand-in for the game's server: big treasures dug by the marches that reach them (see
// Treasure.cs, which lays them). Each march takes a share of a treasure's durability; the march
// that takes the last of it digs the treasure out: the roles whose marches dug it are told of the
// reward (236/1) and every client takes the treasure off its map (236/2).
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        // The durability a march takes from a big treasure.
        public const int TREASURE_DIG = TREASURE_DURABILITY / 2;

        // The roles whose marches dug each treasure, in the order they came.
        private readonly Dictionary<WorldTreasure, List<ServerRole>> mTreasureDiggers = new Dictionary<WorldTreasure, List<ServerRole>>();

        /// <summary>
        /// A march of the role's has reached the treasure on the tile and digs it. False when no
        /// treasure lies there.
        /// </summary>
        public bool DigTreasure(ServerRole role, int x, int y)
        {
            lock (mLock)
            {
                WorldTreasure treasure = Treasures.Find(t => t.X == x && t.Y == y);
                if (role == null || treasure == null)
                    return false;
                List<ServerRole> diggers;
                if (!mTreasureDiggers.TryGetValue(treasure, out diggers))
                    mTreasureDiggers[treasure] = diggers = new List<ServerRole>();
                if (!diggers.Contains(role))
                    diggers.Add(role);
                treasure.Durability = Math.Max(0, treasure.Durability - TREASURE_DIG);
                if (treasure.Durability > 0)
                {
                    foreach (GameSession session in mSessions)
                        if (session.Role != null)
                            SendGrids(session, x, y, 1, 1);
                    return true;
                }

                Treasures.Remove(treasure);
                mTreasureDiggers.Remove(treasure);
                VarStore reward = VarStore.CreateVarStore();
                reward.AddInt((int)WorldSceneService.BIG_TREASURE_SUBMSG.BIG_TREASURE_SUB_MSG_REWARD_TIPS);
                reward.AddInt(treasure.Id);
                reward.AddInt(treasure.Type);
                reward.AddInt(diggers.Count);
                reward.AddInt(diggers.Count);
                foreach (ServerRole digger in diggers)
                    reward.AddWideStr(digger.Name);
                VarStore gone = VarStore.CreateVarStore();
                gone.AddInt((int)WorldSceneService.BIG_TREASURE_SUBMSG.BIG_TREASURE_SUB_MSG_DESTORY_TREASURE);
                gone.AddInt(x);
                gone.AddInt(y);
                foreach (GameSession session in mSessions)
                {
                    if (session.Role == null)
                        continue;
                    if (diggers.Contains(session.Role))
                        SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_BIG_TREASURE, reward);
                    SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_BIG_TREASURE, gone);
                }
                return true;
            }
        }
    }
}
