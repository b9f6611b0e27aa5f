// Stand-in for the game's server: a hero's evolution into its evolved hero (see Program.cs).
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;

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
        /// becomes the evolved hero: its config, colour, troop suit and skill (at level 1) are the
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
    }
}
