// Stand-in for the game's server: a hero's growth past its level, its advance (see Program.cs).
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        // 302's and 402's sub-message of an advance (NewHeroCardInfoPanelSvr.CS_SUB_MSG_STAGE_UP).
        private const int CULTIVATE_STAGE_UP = 0;

        // Each hero's advance card (the item of its suit with ItemType 1 in Config/Xml/Hero.json,
        // HeroManager.GetHeroUpMatByHeroId); an advance takes one.
        private static readonly Dictionary<string, string> AdvanceCards = new Dictionary<string, string>
        {
            { "Hero1001", "Up1001" },
            { "Hero1002", "Up1002" },
        };

        // What each stage a hero reaches adds to its attack, defence, development and policy
        // (Config/Xml/HeroStage.json: every stage's pack is row 2 of Config/Xml/HeroPropPack.json).
        private static readonly float[] StageAdds = { 10, 8, 5, 5 };

        // The choice chests (Config/ExtendsXml/HeroCardFragment.xml) and the heroes one may be
        // opened for; a hero the role holds is given as its advance card instead
        // (ItemChoicePanel offers it so).
        private static readonly Dictionary<string, string[]> ChoiceChests = new Dictionary<string, string[]>
        {
            { "Choice1001", new[] { "Hero1001", "Hero1002" } },
        };

        /// <summary>
        /// 558, 1 with a choice chest: the chest, 1, the choice. A hero of the chest the role does
        /// not hold joins it (232: 0, the hero, 1); one it holds gives its advance card; the chest
        /// is spent. Any other choice is refused.
        /// </summary>
        private void OpenChoiceChest(GameSession session, ServerHeroes heroes, ServerViewObj chest, string choice)
        {
            string[] offered = ChoiceChests[chest.GetString("Config")];
            string hero = Array.Find(offered, h => h == choice || AdvanceCards[h] == choice);
            bool held = hero != null && heroes.Heroes.Exists(h => h.GetString("Config") == hero);
            if (hero == null || (choice == hero) == held)
            {
                SendError(session, ERROR_ITEM_NOT_USABLE);
                return;
            }
            SpendItem(session, heroes, chest, 1);
            if (!held)
            {
                SendViewAdd(session, DataViewNameDefine.VIEWPORT_HERO, NewHero(session.Role, heroes, hero));
                VarStore answer = VarStore.CreateVarStore();
                answer.AddInt(FRAGMENT_COMBINED);
                answer.AddString(hero);
                answer.AddInt(1);
                SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_HERO_CARD_FRAGMENT, answer);
                return;
            }
            ServerViewObj card = heroes.FindItem(choice);
            if (card != null)
                ChangeViewProp(session, DataViewNameDefine.VIEWPORT_MATERIAL, card, "Amount", VAR_TYPE.VAR_TYPE_INT, card.GetInt("Amount") + 1);
            else
                SendViewAdd(session, DataViewNameDefine.VIEWPORT_MATERIAL, NewItem(heroes, choice, 1));
        }

        /// <summary>
        /// A hero's stats at a level and stage: each is its initial value and what is added to it
        /// (the stat's Add, as the hero card's stat details take it apart): the growth pack for
        /// each level past the first and the stage pack for each stage.
        /// </summary>
        private static void SetStats(GameSession session, ServerViewObj hero, int level, int stage)
        {
            for (int i = 0; i < GrowthStats.Length; i++)
            {
                float init = hero.Props[GrowthStats[i] + "Init"].GetFloat();
                float add = GrowthAdds[i] * (level - 1) + StageAdds[i] * stage;
                ChangeViewProp(session, DataViewNameDefine.VIEWPORT_HERO, hero, GrowthStats[i] + "Add", VAR_TYPE.VAR_TYPE_FLOAT, add);
                ChangeViewProp(session, DataViewNameDefine.VIEWPORT_HERO, hero, GrowthStats[i], VAR_TYPE.VAR_TYPE_FLOAT, init + add);
            }
        }

        /// <summary>
        /// 302: 0, the hero, the advance card, 1. A hero below its top stage (its Color) that the
        /// card is for, with the card in the bag, spends it and goes up a stage, which adds the
        /// stage pack to its stats; answered by 402 (0, the stage). Anything else changes nothing.
        /// </summary>
        private void OnHeroStageUp(GameSession session, VarStore args)
        {
            ServerHeroes heroes = HeroesOf(session.Role);
            ServerViewObj hero = heroes.FindHero(args.GetString(1));
            string card = args.GetString(2);
            if (hero == null)
            {
                SendError(session, ERROR_HERO_NOT_FOUND);
                return;
            }
            string cardOfHero;
            ServerViewObj item = heroes.FindItem(card);
            int stage = hero.GetInt("Stage");
            if (!AdvanceCards.TryGetValue(hero.GetString("Config"), out cardOfHero) || card != cardOfHero
                || item == null || item.GetInt("Amount") < 1)
            {
                SendError(session, ERROR_ITEM_LACK);
                return;
            }
            if (stage >= hero.GetInt("Color"))
            {
                SendError(session, ERROR_HERO_LEVEL_MAX);
                return;
            }
            SpendItem(session, heroes, item, 1);
            SetStats(session, hero, hero.GetInt("Level"), stage + 1);
            ChangeViewProp(session, DataViewNameDefine.VIEWPORT_HERO, hero, "Stage", VAR_TYPE.VAR_TYPE_INT, stage + 1);
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(CULTIVATE_STAGE_UP);
            answer.AddInt(stage + 1);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_HERO_CULTIVATE, answer);
        }
    }
}
