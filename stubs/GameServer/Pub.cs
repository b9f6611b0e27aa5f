// Stand-in for the game's server: the main city's tavern (message 107, answered on 206): the heroes
// in its pool (the role's PubRecruitRec), their favour (PubFavorRec), the refresh of the pool for
// silver, and the interactions that raise a hero's favour or recruit it.
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        public const string PUB_RECRUIT_REC = RecordNameDefine.RECORDNAME_PUBRECRUIT_RECORD;
        public const string PUB_FAVOR_REC = RecordNameDefine.RECORDNAME_PUBFAVORREC_RECORD;
        public const int PUB_POOL_SIZE = 2;
        public const int PUB_REFRESH_COST = 20;
        public const int ERROR_PUB = 2201;

        // The tavern's interactions, as InteractiveType lists them: id, what it does (0 favour, 1
        // the hero joins), the capital paid (1 copper, 2 silver), how much, the favour it adds.
        public static readonly int[,] PubInteractions =
        {
            { 1, 0, 1, 100, 5 },
            { 2, 1, 2, 100, 0 },
        };
        // The interactions a hero in the pool offers (PubRecruitRec's third column).
        private const string PUB_OFFERS = "1;2";

        private const short CARD_NORMAL = 1;
        private const short CARD_DELETED = 2;
        private const int PUB_SUB_INTERACT = 0;
        private const int PUB_SUB_REFRESH = 1;
        private const int MISS_NONE = 0;
        private const int MISS_OBTAIN = 2;

        private readonly Random mPubRandom = new Random();

        // The card pack the pool is drawn from (Config/ExtendsXml/CardPack.xml, pack 1, of the
        // newcomers' source 0) and its heroes, and the role's table of its packs
        // (pub_cardpack_refresh_rec: pack, refreshes, free uses, cool-down start, source, state,
        // cool-down).
        private const short PUB_CARD_PACK = 1;
        private static readonly string[] PubPackHeroes = { "Hero1001", "Hero1002", "Hero1003", "Hero1004", "Hero1005" };
        public const string PUB_CARD_PACK_REC = RecordNameDefine.RECORDNAME_PUB_CARDPACK_REFRESH_RECORD;

        partial void ServePub();

        partial void ServePub()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_PUB] = OnPub;
        }

        /// <summary>
        /// The role's tavern, made with the role: a pool of its card pack's heroes, no favour yet,
        /// and the pack.
        /// </summary>
        private void MakePub(ServerRole role)
        {
            ServerTable pool = new ServerTable { Cols = 5 };
            short index = 1;
            foreach (string config in PubDraw())
                pool.Rows.Add(PubCard(index++, config, string.Empty, CARD_NORMAL));
            role.Tables[PUB_RECRUIT_REC] = pool;
            role.Tables[PUB_FAVOR_REC] = new ServerTable { Cols = 3 };
            ServerTable packs = new ServerTable { Cols = 7 };
            VarStore pack = VarStore.CreateVarStore();
            pack.AddShort(PUB_CARD_PACK);
            pack.AddShort(0);
            pack.AddShort(0);
            pack.AddInt64(0L);
            pack.AddShort(0);
            pack.AddShort(0);
            pack.AddInt64(0L);
            packs.Rows.Add(pack);
            role.Tables[PUB_CARD_PACK_REC] = packs;
        }

        /// <summary>PUB_POOL_SIZE heroes drawn from those this world knows, none twice.</summary>
        private List<string> PubDraw()
        {
            List<string> left = new List<string>(PubPackHeroes);
            List<string> drawn = new List<string>();
            while (drawn.Count < PUB_POOL_SIZE && left.Count > 0)
            {
                int pick = mPubRandom.Next(left.Count);
                drawn.Add(left[pick]);
                left.RemoveAt(pick);
            }
            return drawn;
        }

        /// <summary>A row of PubRecruitRec: index, hero, its interactions, the dialogue so far, state.</summary>
        private static VarStore PubCard(short index, string config, string dialog, short state)
        {
            VarStore row = VarStore.CreateVarStore();
            row.AddShort(index);
            row.AddString(config);
            row.AddString(PUB_OFFERS);
            row.AddString(dialog);
            row.AddShort(state);
            return row;
        }

        /// <summary>A hero's favour at the tavern, 0 before any interaction.</summary>
        public static int PubFavor(ServerRole role, string config)
        {
            VarStore row = role.Tables[PUB_FAVOR_REC].Rows.Find(r => r.GetString(0) == config);
            return row == null ? 0 : row.GetShort(1);
        }

        private void OnPub(GameSession session, VarStore args)
        {
            switch (args.GetInt(0))
            {
                case PUB_SUB_REFRESH:
                    RefreshPub(session);
                    break;
                case PUB_SUB_INTERACT:
                    PubInteract(session, args.GetInt(1), args.GetInt(2));
                    break;
                default:
                    Console.WriteLine("GameServer: tavern request " + args.GetInt(0) + " not served");
                    break;
            }
        }

        /// <summary>
        /// 107, 1: a new pool for PUB_REFRESH_COST silver; the old heroes leave it. Answers 206: 1,
        /// 1 (done), favour 0, free refreshes 0, the price, the next time 0, source 0, the first
        /// new index, 0, "".
        /// </summary>
        private void RefreshPub(GameSession session)
        {
            ServerRole role = session.Role;
            if (!PayCapital(role, CAPITAL_SILVER, PUB_REFRESH_COST))
            {
                SendError(session, ERROR_RESOURCE_LACK);
                return;
            }
            ServerTable pool = role.Tables[PUB_RECRUIT_REC];
            short next = 1;
            foreach (VarStore row in pool.Rows)
                next = (short)Math.Max(next, row.GetShort(0) + 1);
            while (pool.Rows.Count > 0)
                RemoveRow(role, PUB_RECRUIT_REC, pool.Rows.Count - 1);
            short first = next;
            foreach (string config in PubDraw())
                AddRow(role, PUB_RECRUIT_REC, PubCard(next++, config, string.Empty, CARD_NORMAL));
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(PUB_SUB_REFRESH);
            answer.AddInt(1);
            answer.AddInt(0);
            answer.AddInt(0);
            answer.AddInt(PUB_REFRESH_COST);
            answer.AddInt64(0L);
            answer.AddInt(0);
            answer.AddInt(first);
            answer.AddInt64(0L);
            answer.AddString(string.Empty);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_PUB, answer);
        }

        /// <summary>
        /// 107, 0: the card's index, the interaction. The role pays its price; a favour one raises
        /// the hero's favour, a recruit one brings the hero into the role's heroes and takes it out
        /// of the pool. The card's dialogue records it (id, task type, task, state, favour, card,
        /// amount, capital, price). Answers 206: 0, 1 (done), 0, the favour, 2 when the hero joined
        /// or else 0.
        /// </summary>
        private void PubInteract(GameSession session, int index, int interaction)
        {
            ServerRole role = session.Role;
            ServerTable pool = role.Tables[PUB_RECRUIT_REC];
            int row = pool.Rows.FindIndex(r => r.GetShort(0) == index && r.GetShort(4) == CARD_NORMAL);
            int kind = -1;
            for (int i = 0; i < PubInteractions.GetLength(0); i++)
            {
                if (PubInteractions[i, 0] == interaction)
                    kind = i;
            }
            if (row < 0 || kind < 0 || Array.IndexOf(PUB_OFFERS.Split(';'), interaction.ToString()) < 0)
            {
                SendError(session, ERROR_PUB);
                return;
            }
            if (!PayCapital(role, PubInteractions[kind, 2], PubInteractions[kind, 3]))
            {
                SendError(session, ERROR_RESOURCE_LACK);
                return;
            }
            string config = pool.Rows[row].GetString(1);
            int favor = PubFavor(role, config) + PubInteractions[kind, 4];
            int favorRow = role.Tables[PUB_FAVOR_REC].Rows.FindIndex(r => r.GetString(0) == config);
            if (favorRow < 0)
            {
                VarStore added = VarStore.CreateVarStore();
                added.AddString(config);
                added.AddShort((short)favor);
                added.AddString(string.Empty);
                AddRow(role, PUB_FAVOR_REC, added);
            }
            else
            {
                SetCell(role, PUB_FAVOR_REC, favorRow, 1, VAR_TYPE.VAR_TYPE_SHORT, (short)favor);
            }
            bool joins = PubInteractions[kind, 1] == 1;
            string dialog = pool.Rows[row].GetString(3);
            dialog += (dialog.Length > 0 ? ";" : string.Empty) + interaction + ":::0:" + favor + ":" + (joins ? config + ":1" : ":") + ":" + PubInteractions[kind, 2] + ":" + PubInteractions[kind, 3];
            SetCell(role, PUB_RECRUIT_REC, row, 3, VAR_TYPE.VAR_TYPE_STRING, dialog);
            if (joins)
            {
                SetCell(role, PUB_RECRUIT_REC, row, 4, VAR_TYPE.VAR_TYPE_SHORT, CARD_DELETED);
                SendViewAdd(session, DataViewNameDefine.VIEWPORT_HERO, NewHero(role, HeroesOf(role), config));
            }
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(PUB_SUB_INTERACT);
            answer.AddInt(1);
            answer.AddInt(0);
            answer.AddInt(favor);
            answer.AddInt(joins ? MISS_OBTAIN : MISS_NONE);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_PUB, answer);
        }
    }
}
