// Stand-in for the game's server: a hero's talent trees, the points it puts in them (see
// Program.cs).
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using ClientNet;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        // 304's and 404's sub-messages (HeroTalentTreePanelService).
        private const int TALENT_LEVEL_UP = 0;
        private const int TALENT_CLEAR = 1;
        private const int TALENT_QUERY = 2;
        private const int TALENT_FREE_QUERY = 5;
        private const int TALENT_BOOKS_BY_COLOUR = 6;
        // The level from which a hero has a free talent's slot (HeroTalentDataService), and the
        // talent books that fill one (Config/ExtendsXml/TalentBookEffect.xml).
        private const int FREE_TALENT_LEVEL = 50;
        private static readonly string[] TalentBooks = { "TalentBook1001" };
        // Each book's colour (its mColor in Config/Xml/Hero.json).
        private static readonly Dictionary<string, int> TalentBookColours = new Dictionary<string, int> { { "TalentBook1001", 3 } };
        // A hero's talents: a row per point it has put in, its tree, point, level and a note.
        public const string TALENT_TABLE = ItemRecordNameDef.TalentTreeRec;
        // The points a new hero has to put in its trees.
        public const int HERO_TALENT_POINTS = 3;

        private class TalentPoint
        {
            public int MaxLevel;
            // The point (of the same tree) that must have been learnt first, 0 for none.
            public int Needs;
        }

        // The points of the talent trees, the hundreds naming the tree: a level takes one talent
        // point.
        private static readonly Dictionary<int, TalentPoint> TalentPoints = new Dictionary<int, TalentPoint>
        {
            { 101, new TalentPoint { MaxLevel = 3 } },
            { 102, new TalentPoint { MaxLevel = 3, Needs = 101 } },
            { 201, new TalentPoint { MaxLevel = 3 } },
            { 202, new TalentPoint { MaxLevel = 3, Needs = 201 } },
        };

        /// <summary>
        /// The tree of a point: its first digit.
        /// </summary>
        private static int TreeOf(int point)
        {
            return point / 100;
        }

        /// <summary>
        /// The level the hero has put in a point (0: none).
        /// </summary>
        public static int TalentLevel(ServerViewObj hero, int point)
        {
            VarStore row = hero.Tables[TALENT_TABLE].Rows.Find(r => r.GetInt(1) == point);
            return row == null ? 0 : row.GetInt(2);
        }

        /// <summary>
        /// 304: the sub-message and the hero, then 0: the tree and the point to raise a level;
        /// 1: nothing more, to take every point back; 2: the tree to show; 5: nothing more, to ask
        /// whether the hero may learn a free talent (404: 5, the hero, 1 when it has reached the
        /// level of a free talent's slot and the bag holds a talent book, else 0). 6, with no hero:
        /// the books the role's heroes have learnt, by colour (404: 6, then how many of colour 6
        /// down to 1), which the power guide scores.
        /// </summary>
        private void OnTalentTree(GameSession session, VarStore args)
        {
            int sub = args.GetInt(0);
            if (sub == TALENT_BOOKS_BY_COLOUR)
            {
                VarStore counts = VarStore.CreateVarStore();
                counts.AddInt(TALENT_BOOKS_BY_COLOUR);
                List<string> learnt = new List<string>();
                foreach (ServerViewObj held in HeroesOf(session.Role).Heroes)
                    learnt.AddRange(FreeTalentsOf(held).Values);
                for (int colour = 6; colour >= 1; colour--)
                    counts.AddInt(learnt.FindAll(b => TalentBookColours.ContainsKey(b) && TalentBookColours[b] == colour).Count);
                SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_TALENT_TREE, counts);
                return;
            }
            ServerViewObj hero = HeroesOf(session.Role).FindHero(args.GetString(1));
            if (hero == null)
            {
                SendError(session, ERROR_HERO_NOT_FOUND);
                return;
            }
            switch (sub)
            {
                case TALENT_LEVEL_UP:
                    TalentLevelUp(session, hero, args.GetInt(2), args.GetInt(3));
                    break;
                case TALENT_CLEAR:
                    TalentClear(session, hero);
                    break;
                case TALENT_QUERY:
                    TalentQuery(session, hero, args.GetInt(2));
                    break;
                case TALENT_FREE_QUERY:
                    ServerHeroes heroes = HeroesOf(session.Role);
                    VarStore answer = VarStore.CreateVarStore();
                    answer.AddInt(TALENT_FREE_QUERY);
                    answer.AddString(args.GetString(1));
                    answer.AddInt(hero.GetInt("Level") >= FREE_TALENT_LEVEL && Array.Exists(TalentBooks, b => heroes.Amount(b) > 0) ? 1 : 0);
                    SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_TALENT_TREE, answer);
                    break;
                default:
                    Console.WriteLine("GameServer: talent tree " + sub + " not served");
                    break;
            }
        }

        /// <summary>
        /// 404: 2, how many points the hero has in the tree, then each: tree, point, level.
        /// </summary>
        private static void TalentQuery(GameSession session, ServerViewObj hero, int tree)
        {
            List<VarStore> rows = hero.Tables[TALENT_TABLE].Rows.FindAll(r => r.GetInt(0) == tree);
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(TALENT_QUERY);
            answer.AddInt(rows.Count);
            foreach (VarStore row in rows)
            {
                answer.AddInt(row.GetInt(0));
                answer.AddInt(row.GetInt(1));
                answer.AddInt(row.GetInt(2));
            }
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_TALENT_TREE, answer);
        }

        /// <summary>
        /// A point of the tree, below its top level, whose point before it has been learnt, takes
        /// one of the hero's talent points and goes up a level; its row in the hero's TalentTreeRec
        /// follows, and 404 answers 0, the tree, the point, its level, the points left and all.
        /// Anything else is refused.
        /// </summary>
        private static void TalentLevelUp(GameSession session, ServerViewObj hero, int tree, int point)
        {
            TalentPoint talent;
            int level = TalentLevel(hero, point);
            int left = hero.GetInt("TalentPoint");
            if (!TalentPoints.TryGetValue(point, out talent) || TreeOf(point) != tree || level >= talent.MaxLevel
                || left < 1 || (talent.Needs != 0 && TalentLevel(hero, talent.Needs) < 1))
            {
                SendError(session, ERROR_SKILL_NOT_FOUND);
                return;
            }
            ServerTable table = hero.Tables[TALENT_TABLE];
            int at = table.Rows.FindIndex(r => r.GetInt(1) == point);
            if (at >= 0)
                RemoveHeroRow(session, hero, TALENT_TABLE, at);
            VarStore row = VarStore.CreateVarStore();
            row.AddInt(tree);
            row.AddInt(point);
            row.AddInt(level + 1);
            row.AddString(point + ":" + (level + 1));
            table.Rows.Add(row);
            VarStore add = VarStore.CreateVarStore();
            add.AddInt(DataViewNameDefine.VIEWPORT_HERO);
            add.AddInt(hero.Index);
            add.AddString(TALENT_TABLE);
            add.AddInt(table.Rows.Count - 1);
            add.AddInt(1);
            add.Append(row);
            session.Send(NetEventCode.on_viewobj_record_add_row, add);
            ChangeViewProp(session, DataViewNameDefine.VIEWPORT_HERO, hero, "TalentPoint", VAR_TYPE.VAR_TYPE_INT, left - 1);

            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(TALENT_LEVEL_UP);
            answer.AddInt(tree);
            answer.AddInt(point);
            answer.AddInt(level + 1);
            answer.AddInt(left - 1);
            answer.AddInt(hero.GetInt("AllTalentPoint"));
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_TALENT_TREE, answer);
        }

        /// <summary>
        /// Every point comes back to the hero; 404 answers 1.
        /// </summary>
        private static void TalentClear(GameSession session, ServerViewObj hero)
        {
            ServerTable table = hero.Tables[TALENT_TABLE];
            while (table.Rows.Count > 0)
                RemoveHeroRow(session, hero, TALENT_TABLE, table.Rows.Count - 1);
            ChangeViewProp(session, DataViewNameDefine.VIEWPORT_HERO, hero, "TalentPoint", VAR_TYPE.VAR_TYPE_INT, hero.GetInt("AllTalentPoint"));
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(TALENT_CLEAR);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_TALENT_TREE, answer);
        }

        /// <summary>
        /// Takes a row out of a hero's table and tells the client (on_viewobj_record_remove_row:
        /// view, item, table, row).
        /// </summary>
        private static void RemoveHeroRow(GameSession session, ServerViewObj hero, string table, int row)
        {
            hero.Tables[table].Rows.RemoveAt(row);
            VarStore remove = VarStore.CreateVarStore();
            remove.AddInt(DataViewNameDefine.VIEWPORT_HERO);
            remove.AddInt(hero.Index);
            remove.AddString(table);
            remove.AddInt(row);
            session.Send(NetEventCode.on_viewobj_record_remove_row, remove);
        }
    }
}
