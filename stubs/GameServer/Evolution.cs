// Stand-in for the game's server: a hero's evolution into its evolved hero, and the troop types
// an evolved hero learns (see Program.cs).
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        public const int ERROR_EVOLVE_CONDITION = 3006;

        // 317's sub-message of the first evolution (HeroEvoPanelService.CS_SUB_MSG) and 233's
        // success (GeneralInfoService.SC_SUB_MSG_HERO_EVOLUTION_SUCCE).
        private const int EVOLVE_FIRST = 0;
        private const int EVOLVE_DONE = 0;
        // The skill level an evolution asks of the hero (HeroEvoPanel.ShowCost).
        public const int EVOLVE_SKILL_LEVEL = 10;

        // 302's and 402's sub-message of a troop type learnt (SoldierLearnPanelService), what a
        // learning costs (SoldierLearnPanel: copper and the random troop card), the troop types
        // an evolved hero of colour 5 and up holds at most (HeroInfoSubUI's learn slots) and
        // those it may learn, at level 1.
        private const int TROOP_LEARN = 12;
        private const long TROOP_LEARN_COPPER = 1000000;
        private const string TROOP_LEARN_CARD = "RandomArmCard";
        private const int LEARN_COLOR = 5;
        private const int LEARN_TROOPS = 4;
        private static readonly int[] LearntTroops = { 1301 };

        private class Evolution
        {
            public string NewHero;
            public string Card;
            public int MoneyType;
            public long Money;
        }

        // The evolutions (Config/ExtendsXml/HeroEvolution.xml): the hero, what it becomes, the
        // evolution card it takes and its price in copper (1) or silver (2).
        private static readonly Dictionary<string, Evolution> Evolutions = new Dictionary<string, Evolution>
        {
            { "Hero1002", new Evolution { NewHero = "Hero2002", Card = "Evo1002", MoneyType = 1, Money = 500 } },
        };

        /// <summary>
        /// 317: 0, the hero's config. The role's first hero of that config, at its top stage (its
        /// Color) with its skill at EVOLVE_SKILL_LEVEL, spends the evolution card and the price and
        /// becomes the evolved hero: its config, colour, suit and skill (at level 1) are the
        /// evolved hero's, its stage starts again at 0 and its stats are the evolved hero's at its
        /// level; its level, troops and talents stay. Answered by 233 (0, the evolved hero's
        /// config). Anything else changes nothing.
        /// </summary>
        private void OnHeroEvolve(GameSession session, VarStore args)
        {
            ServerHeroes heroes = HeroesOf(session.Role);
            string config = args.GetString(1);
            Evolution evolution;
            ServerViewObj hero = heroes.Heroes.Find(h => h.GetString("Config") == config);
            if (args.GetInt(0) != EVOLVE_FIRST || hero == null || !Evolutions.TryGetValue(config, out evolution))
            {
                SendError(session, ERROR_HERO_NOT_FOUND);
                return;
            }
            string[] skill = hero.GetString("Skill").Split(':');
            if (hero.GetInt("Stage") < hero.GetInt("Color") || skill.Length < 2 || int.Parse(skill[1]) < EVOLVE_SKILL_LEVEL)
            {
                SendError(session, ERROR_EVOLVE_CONDITION);
                return;
            }
            ServerViewObj card = heroes.FindItem(evolution.Card);
            if (card == null || card.GetInt("Amount") < 1 || CapitalOf(session.Role, evolution.MoneyType) < evolution.Money)
            {
                SendError(session, ERROR_ITEM_LACK);
                return;
            }
            PayCapital(session.Role, evolution.MoneyType, evolution.Money);
            SpendItem(session, heroes, card, 1);
            HeroConfig evolved = HeroConfigs[evolution.NewHero];
            float[] inits = { evolved.Atk, evolved.Def, evolved.Develop, evolved.Policy };
            for (int i = 0; i < GrowthStats.Length; i++)
                ChangeViewProp(session, DataViewNameDefine.VIEWPORT_HERO, hero, GrowthStats[i] + "Init", VAR_TYPE.VAR_TYPE_FLOAT, inits[i]);
            SetStats(session, hero, hero.GetInt("Level"), 0);
            ChangeViewProp(session, DataViewNameDefine.VIEWPORT_HERO, hero, "Stage", VAR_TYPE.VAR_TYPE_INT, 0);
            ChangeViewProp(session, DataViewNameDefine.VIEWPORT_HERO, hero, "Color", VAR_TYPE.VAR_TYPE_INT, evolved.Color);
            ChangeViewProp(session, DataViewNameDefine.VIEWPORT_HERO, hero, "CharacterSuitID", VAR_TYPE.VAR_TYPE_INT, evolved.Suit);
            ChangeViewProp(session, DataViewNameDefine.VIEWPORT_HERO, hero, "Skill", VAR_TYPE.VAR_TYPE_STRING, evolved.Skill + ":1");
            ChangeViewProp(session, DataViewNameDefine.VIEWPORT_HERO, hero, "Config", VAR_TYPE.VAR_TYPE_STRING, evolution.NewHero);
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(EVOLVE_DONE);
            answer.AddString(evolution.NewHero);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_HERO_EVOLUTION, answer);
        }

        /// <summary>
        /// 302 (12): an evolved hero of colour 5 and up with fewer than LEARN_TROOPS troop types
        /// spends the copper and card of a learning and learns the first troop type of
        /// LearntTroops it lacks; answered by 402 (12, its sub-type, 1, 0), after which the card
        /// asks for the troop types again. Anything else changes nothing.
        /// </summary>
        private bool TroopLearn(GameSession session, string uid)
        {
            ServerHeroes heroes = HeroesOf(session.Role);
            ServerViewObj hero = heroes.FindHero(uid);
            List<VarStore> troops = hero == null ? null : hero.Tables[TROOP_TABLE].Rows;
            bool evolved = hero != null && new List<Evolution>(Evolutions.Values).Exists(e => e.NewHero == hero.GetString("Config"));
            int learnt = troops == null ? 0 : System.Array.Find(LearntTroops, t => !troops.Exists(r => r.GetInt(2) == t));
            if (!evolved || hero.GetInt("Color") < LEARN_COLOR || troops.Count >= LEARN_TROOPS || learnt == 0)
            {
                SendError(session, ERROR_ITEM_NOT_USABLE);
                return true;
            }
            ServerViewObj card = heroes.FindItem(TROOP_LEARN_CARD);
            if (card == null || CapitalOf(session.Role, (int)CapitalType.CAPITAL_COPPRE) < TROOP_LEARN_COPPER)
            {
                SendError(session, ERROR_ITEM_LACK);
                return true;
            }
            PayCapital(session.Role, (int)CapitalType.CAPITAL_COPPRE, TROOP_LEARN_COPPER);
            SpendItem(session, heroes, card, 1);
            VarStore row = VarStore.CreateVarStore();
            row.AddInt(hero.GetInt("SoldierType"));
            row.AddInt(learnt / 100);
            row.AddInt(learnt);
            row.AddInt(learnt % 100);
            troops.Add(row);
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(TROOP_LEARN);
            answer.AddInt(learnt / 100);
            answer.AddInt(1);
            answer.AddInt(0);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_HERO_CULTIVATE, answer);
            return true;
        }
    }
}
