// Stand-in for the game's server: a hero's breakthrough past its level cap (see Program.cs).
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        // 302's sub-message of a breakthrough (NewHeroLevelBreachUI): the hero.
        private const int CULTIVATE_BREACH = 15;

        private class Breach
        {
            public int Cap;
            public string Item;
            public int Amount;
        }

        // Each level cap a hero breaks through, the cap it reaches and the item it takes
        // (Config/ExtendsXml/HeroLevelBreach.xml holds the same row for the client).
        private static readonly Dictionary<int, Breach> Breaches = new Dictionary<int, Breach>
        {
            { 5, new Breach { Cap = 10, Item = "GradeBreakthrough1001", Amount = 1 } },
            { 10, new Breach { Cap = 15, Item = "GradeBreakthrough1001", Amount = 2 } },
        };

        /// <summary>
        /// 302, 15: a hero at its level cap, below the era's player level cap, spends the
        /// breakthrough's items and its BreachLevel goes up to the next cap; the experience it
        /// kept at the old cap then raises its level on. Anything else is refused.
        /// </summary>
        private void OnHeroBreach(GameSession session, VarStore args)
        {
            ServerHeroes heroes = HeroesOf(session.Role);
            ServerViewObj hero = heroes.FindHero(args.GetString(1));
            if (hero == null)
            {
                SendError(session, ERROR_HERO_NOT_FOUND);
                return;
            }
            int cap = hero.GetInt("BreachLevel");
            Breach breach;
            if (hero.GetInt("Level") < cap || !Breaches.TryGetValue(cap, out breach) || cap >= EraPlayerLevelCap[TrendEra])
            {
                SendError(session, ERROR_HERO_LEVEL_MAX);
                return;
            }
            ServerViewObj item = heroes.FindItem(breach.Item);
            if (item == null || item.GetInt("Amount") < breach.Amount)
            {
                SendError(session, ERROR_ITEM_LACK);
                return;
            }
            SpendItem(session, heroes, item, breach.Amount);
            ChangeViewProp(session, DataViewNameDefine.VIEWPORT_HERO, hero, "BreachLevel", VAR_TYPE.VAR_TYPE_INT, breach.Cap);
            GainExp(session, hero, 0);
        }
    }
}
