// Stand-in for the game's server: the lord's collections, the medals it holds and shows, donates
// and gives to friends (see Program.cs).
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
        private const int MEDAL_GIVE = 2;
        // The role's medals: a row each, its config, source, suit, whether it is shown and when it
        // last grew (PlayerMedalData).
        public const string MEDAL_TABLE = RecordNameDefine.RECORDNAME_MEDALS;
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

        // What a medal donated brings (Config/ExtendsXml/DonateAward.xml): the donor's
        // contribution, its alliance's experience, and the items of its drop group (DropGroupConf,
        // ItemGroupConf).
        private class MedalDonation
        {
            public int Contribution;
            public long GuildExp;
            public string Item;
            public int Amount;
        }

        private static readonly Dictionary<string, MedalDonation> MedalDonations = new Dictionary<string, MedalDonation>
        {
            { "Medal1001", new MedalDonation { Contribution = 10, GuildExp = 100, Item = "Exp1001", Amount = 5 } },
        };

        // The medals that may be given to a friend (CanBeGive of Hero.json) and the silver each
        // gift costs (Config/ExtendsXml/MedalGiftCost.xml, by the medal's colour).
        private static readonly Dictionary<string, long> MedalGiftCosts = new Dictionary<string, long>
        {
            { "Medal1001", 100 },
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
            if (sub == MEDAL_GIVE)
            {
                GiveMedal(session, args.GetString(1), args.GetString(2), args.GetInt(3));
                return;
            }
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

        /// <summary>
        /// 558/3 (medal, amount): the role donates medals of its bag, keeping one at least; each
        /// brings its contribution to the role, its experience to the role's alliance, if any,
        /// and its drop's items to the bag. A medal that brings nothing is not taken.
        /// </summary>
        private void DonateMedal(GameSession session, ServerHeroes heroes, ServerViewObj item, string config, int amount)
        {
            MedalDonation donation;
            if (!MedalDonations.TryGetValue(config, out donation) || item.GetInt("Amount") <= amount)
            {
                SendError(session, ERROR_ITEM_NOT_USABLE);
                return;
            }
            SpendItem(session, heroes, item, amount);
            ChangeProp(session, "ContributionTotal", VAR_TYPE.VAR_TYPE_INT, PropInt(session.Role, "ContributionTotal") + donation.Contribution * amount);
            ChangeProp(session, "Contribution", VAR_TYPE.VAR_TYPE_INT, PropInt(session.Role, "Contribution") + donation.Contribution * amount);
            ServerAlliance alliance = AllianceOf(session.Role);
            if (alliance != null)
                AddAllianceExp(alliance, donation.GuildExp * amount);
            GiveItem(session, donation.Item, donation.Amount * amount);
        }

        /// <summary>
        /// 348/2 (medal, friend's uid, amount): the role gives medals of its bag that may be given
        /// to a role of its friend list, paying each gift's silver; they go into the friend's bag
        /// and its collections.
        /// </summary>
        private void GiveMedal(GameSession session, string medal, string friendUid, int amount)
        {
            ServerRole role = session.Role;
            ServerHeroes heroes = HeroesOf(role);
            ServerViewObj item = heroes.FindItem(medal);
            ServerRole friend = null;
            ServerTable friends;
            if (role.Tables.TryGetValue(RecordNameDefine.RECORDNAME_FRIENDS, out friends))
            {
                VarStore row = friends.Rows.Find(r => r.GetString(0) == friendUid);
                if (row != null)
                    friend = FindRole(row.GetWideStr(1));
            }
            long cost;
            if (friend == null || amount <= 0 || item == null || item.GetInt("Amount") < amount || !MedalGiftCosts.TryGetValue(medal, out cost)
                || !PayCapital(role, CAPITAL_SILVER, cost * amount))
            {
                Console.WriteLine("GameServer: gift of " + medal + " refused");
                return;
            }
            SpendItem(session, heroes, item, amount);

            ServerHeroes theirs = HeroesOf(friend);
            ServerViewObj held = theirs.FindItem(medal);
            List<GameSession> sessions = SessionsOf(friend);
            if (held == null)
            {
                held = NewItem(theirs, medal, amount);
                foreach (GameSession other in sessions)
                    SendViewAdd(other, DataViewNameDefine.VIEWPORT_MATERIAL, held);
            }
            else
            {
                held.SetProp("Amount", VAR_TYPE.VAR_TYPE_INT, held.GetInt("Amount") + amount);
                foreach (GameSession other in sessions)
                    ChangeViewProp(other, DataViewNameDefine.VIEWPORT_MATERIAL, held, "Amount", VAR_TYPE.VAR_TYPE_INT, held.GetInt("Amount"));
            }
            ServerTable medals;
            if (friend.Tables.TryGetValue(MEDAL_TABLE, out medals) && !medals.Rows.Exists(r => r.GetString(0) == medal))
            {
                VarStore row = VarStore.CreateVarStore();
                row.AddString(medal);
                row.AddShort(0);
                row.AddShort(0);
                row.AddShort(0);
                row.AddInt64(Now());
                AddRow(friend, MEDAL_TABLE, row);
            }
        }
    }
}
