// Stand-in for the game's server: a hero's growth past its level, its advance (see Program.cs).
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
