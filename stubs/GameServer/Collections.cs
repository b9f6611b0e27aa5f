// Stand-in for the game's server: the lord's collections, the medals it holds and shows (see
// Program.cs).
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        // 348's sub-messages (PlayerMedalDataService.PlayerMedalC2S).
        private const int MEDAL_SHOW = 0;
        private const int MEDAL_CANCEL = 1;
        // The role's medals: a row each, its config, source, suit, whether it is shown and when it
        // last grew (PlayerMedalData).
        public const string MEDAL_TABLE = "player_medal_rec";
        private const int MEDAL_SHOWN_COL = 3;
        // How many medals a lord shows at once (its MedalMax).
        private const int MEDALS_SHOWN_MAX = 1;

        // The medals (items of Config/Xml/Hero.json, rows of Config/ExtendsXml/MedalInfo.xml) and
        // the buff each puts on the lord while it is shown.
        private static readonly Dictionary<string, string> MedalBuffs = new Dictionary<string, string>
        {
            { "Medal1001", "MedalBuff1001" },
            { "Medal1002", "MedalBuff1002" },
        };

        /// <summary>
        /// The role's medal rows, one for each medal in its bag, none shown at first; MedalCur
        /// counts those shown, MedalMax how many may be.
        /// </summary>
        private void CollectionsEntering(ServerRole role)
        {
            if (role.Tables.ContainsKey(MEDAL_TABLE))
                return;
            ServerTable medals = new ServerTable { Cols = 5 };
            foreach (ServerViewObj item in HeroesOf(role).Items)
            {
                if (!MedalBuffs.ContainsKey(item.GetString("Config")))
                    continue;
                VarStore row = VarStore.CreateVarStore();
                row.AddString(item.GetString("Config"));
                row.AddShort(0);
                row.AddShort(0);
                row.AddShort(0);
                row.AddInt64(Now());
                medals.Rows.Add(row);
            }
            role.Tables[MEDAL_TABLE] = medals;
            role.SetProp("MedalCur", VAR_TYPE.VAR_TYPE_INT, 0);
            role.SetProp("MedalMax", VAR_TYPE.VAR_TYPE_INT, MEDALS_SHOWN_MAX);
        }

        /// <summary>
        /// The medals the role shows.
        /// </summary>
        private static List<string> MedalsShown(ServerRole role)
        {
            List<string> shown = new List<string>();
            ServerTable medals;
            if (role.Tables.TryGetValue(MEDAL_TABLE, out medals))
            {
                foreach (VarStore row in medals.Rows)
                {
                    if (row.GetShort(MEDAL_SHOWN_COL) == 1)
                        shown.Add(row.GetString(0));
                }
            }
            return shown;
        }

        /// <summary>
        /// 348: the sub-message and a medal of the role's. Shown, while fewer than MedalMax are, it
        /// counts in MedalCur and its buff is on the lord; taken off, both go. The medal's row
        /// follows (on_record_grid).
        /// </summary>
        private void OnMedal(GameSession session, VarStore args)
        {
            int sub = args.GetInt(0);
            if (sub != MEDAL_SHOW && sub != MEDAL_CANCEL)
            {
                Console.WriteLine("GameServer: medal " + sub + " not served");
                return;
            }
            string medal = args.GetString(1);
            ServerRole role = session.Role;
            int row = role.Tables[MEDAL_TABLE].Rows.FindIndex(r => r.GetString(0) == medal);
            if (row < 0)
                return;
            bool shown = role.Tables[MEDAL_TABLE].Rows[row].GetShort(MEDAL_SHOWN_COL) == 1;
            int count = PropInt(role, "MedalCur");
            List<string> buffs = BuffsOf(role.Ident.ToString());
            if (sub == MEDAL_SHOW && !shown && count < PropInt(role, "MedalMax"))
            {
                buffs.Add(MedalBuffs[medal]);
                ChangeProp(session, "MedalCur", VAR_TYPE.VAR_TYPE_INT, count + 1);
            }
            else if (sub == MEDAL_CANCEL && shown)
            {
                buffs.Remove(MedalBuffs[medal]);
                ChangeProp(session, "MedalCur", VAR_TYPE.VAR_TYPE_INT, count - 1);
            }
            else
            {
                return;
            }
            SetCell(role, MEDAL_TABLE, row, MEDAL_SHOWN_COL, VAR_TYPE.VAR_TYPE_SHORT, (short)(sub == MEDAL_SHOW ? 1 : 0));
        }
    }
}
