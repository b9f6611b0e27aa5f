/*
 * Drives the running game client through the tavern by clicking paths in the scene tree, then
 * checks each result both in the rendered tree and in the server's tables and capitals. Each test
 * enters the city, taps building Build_6_1, opens the tavern function from its menu, and waits for
 * cards to appear before it acts. The first test refreshes the pool, raises one hero's favour and
 * recruits it; the second opens the card-pack preview. Both close every panel they opened, so the
 * next test in the shared "Game" collection starts with a clean UI.
 */
using System;
using Civilization.GameLogic.ServerData;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.City
{
    /// <summary>
    /// The tavern, from its building's menu: its pool of heroes, the refresh for silver, the
    /// interactions with a hero that raise its favour and recruit it, and the preview of the
    /// heroes its card pack drops (HeroDropCardsPanel).
    /// </summary>
    [Collection("Game")]
    public class PubTests : CityTestsBase
    {
        public PubTests(RunningGame game)
            : base(game)
        {
        }

        /// <summary>
        /// Scene-tree prefixes of the recruit panel and the interaction panel; the child paths
        /// appended to them are what Run clicks and Tree inspects.
        /// </summary>
        private const string Pub = "UICamera/PubRecruitPanel(Clone)/";
        private const string Interact = "UICamera/PubInterActPanel(Clone)/";

        [Fact]
        public void RefreshThePoolThenWinAHerosFavourAndRecruitIt()
        {
            EnterCity();
            // The live server table, so its rows reflect what the actions change without fetching
            // it again.
            ServerTable pool = Role.Tables[ServerWorld.PUB_RECRUIT_REC];
            string menu = TapBuilding("Build_6_1");
            game.Run("click " + BuildFunc + FuncPath(menu, 6) + "/Bg");
            Assert.True(game.FramesUntil(() => game.Tree(Pub + "UI/CardScroll").Contains("Cell(Clone)"), 30), game.Tree("UICamera"));
            Assert.Contains("Value \"" + ServerWorld.CapitalOf(Role, ServerWorld.CAPITAL_SILVER) + "\"", game.Tree(Pub + "UI/Silver"));

            // The refresh: a new pool for silver.
            long silver = ServerWorld.CapitalOf(Role, ServerWorld.CAPITAL_SILVER);
            // Column 0 of the first row is the pool entry's index. A refresh must give a higher
            // one, which is how the wait below tells the new pool from the old.
            int index = pool.Rows[0].GetShort(0);
            game.Run("click " + Pub + "UI/RefreshBtn");
            // The server takes the old cards out and lays the new ones one by one: the client holds
            // the whole new pool once the server has laid it.
            PubRecuitRecord shown = new PubRecuitRecord();
            // Re-queries the client record each frame, for up to 60 frames. It waits for a full
            // pool whose first index has passed the old one, because a check on the count alone
            // could match the old pool.
            Assert.True(game.FramesUntil(() =>
            {
                shown.QueryData();
                return shown.Data.Count == ServerWorld.PUB_POOL_SIZE && shown.Data[0].nIndex > index;
            }, 60));
            Assert.Equal(silver - ServerWorld.PUB_REFRESH_COST, ServerWorld.CapitalOf(Role, ServerWorld.CAPITAL_SILVER));
            Assert.Equal(pool.Rows[0].GetShort(0), shown.Data[0].nIndex);
            // Splitting on "Cell(Clone)" gives one more piece than there are matches, so Length -
            // 1 is the number of cards shown.
            Assert.True(game.FramesUntil(() => game.Tree(Pub + "UI/CardScroll").Split("Cell(Clone)").Length - 1 == ServerWorld.PUB_POOL_SIZE, 60), game.Tree(Pub + "UI/CardScroll"));

            // The first hero: its favour raised for copper, then it is recruited for silver.
            string hero = pool.Rows[0].GetString(1);
            int favor = ServerWorld.PubFavor(Role, hero);
            long copper = ServerWorld.CapitalOf(Role, 1);
            game.Run("click " + Pub + "UI/CardScroll/Cell(Clone)[0]/Bg");
            string actions = Interact + "Actions/Scroll/";
            Assert.True(game.FramesUntil(() => game.Tree(actions.TrimEnd('/')).Contains("BtnAction"), 30), game.Tree("UICamera"));
            game.Run("click " + actions + "Cell(Clone)[0]/BtnAction");
            // Row 0 of PubInteractions is the favour action: column 4 is the favour it adds and
            // column 3 is its price, which the next line checks against capital 1.
            Assert.True(game.FramesUntil(() => ServerWorld.PubFavor(Role, hero) == favor + ServerWorld.PubInteractions[0, 4], 60), game.Tree("UICamera"));
            Assert.Equal(copper - ServerWorld.PubInteractions[0, 3], ServerWorld.CapitalOf(Role, 1));

            // The server's live list, so the wait below sees the recruited hero appended at
            // position count.
            ServerHeroes heroes = game.Server.World.HeroesOf(Role);
            int count = heroes.Heroes.Count;
            silver = ServerWorld.CapitalOf(Role, ServerWorld.CAPITAL_SILVER);
            game.Run("click " + actions + "Cell(Clone)[1]/BtnAction");
            Assert.True(game.FramesUntil(() => heroes.Heroes.Count == count + 1, 60), game.Tree("UICamera"));
            Assert.Equal(hero, heroes.Heroes[count].GetString("Config"));
            Assert.Equal(silver - ServerWorld.PubInteractions[1, 3], ServerWorld.CapitalOf(Role, ServerWorld.CAPITAL_SILVER));
            // Once the hero is recruited, column 4 of the same pool row reads 2. The row stays in
            // the table while the panel drops its cell.
            Assert.Equal(2, pool.Rows[0].GetShort(4));
            // The tavern's pool no longer shows the hero.
            Assert.True(game.FramesUntil(() => game.Tree(Pub + "UI/CardScroll").Split("Cell(Clone)").Length - 1 == ServerWorld.PUB_POOL_SIZE - 1, 60), game.Tree(Pub + "UI/CardScroll"));
            // The interaction panel is closed only if it is still in the tree after the recruit.
            if (game.Tree("UICamera").Contains("PubInterActPanel(Clone)"))
                game.Run("click " + Interact + "UIFrame/btnClose");
            game.Run("click " + Pub + "Frame/Close");
            // Two frames let the closes take effect before the tree is read.
            game.Frames(2);
            Assert.DoesNotContain("PubRecruitPanel", game.Tree("UICamera"));
        }

        [Fact]
        public void ThePreviewListsTheHeroesOfThePoolsCardPack()
        {
            EnterCity();
            string menu = TapBuilding("Build_6_1");
            game.Run("click " + BuildFunc + FuncPath(menu, 6) + "/Bg");
            Assert.True(game.FramesUntil(() => game.Tree(Pub + "UI/CardScroll").Contains("Cell(Clone)"), 30), game.Tree("UICamera"));
            game.Run("click " + Pub + "UI/PreviewBtn");
            const string Drops = "UICamera/HeroDropCardsPanel(Clone)/";
            // Waits for Hero1002 to appear, then requires Hero1001 in the same list and no
            // Hero2002.
            Assert.True(game.FramesUntil(() => game.Tree(Drops + "HandBookScroll").Contains("Hero1002"), 30), game.Tree("UICamera"));
            Assert.Contains("Hero1001", game.Tree(Drops + "HandBookScroll"));
            Assert.DoesNotContain("Hero2002", game.Tree(Drops + "HandBookScroll"));

            game.Run("click " + Drops + "UIFrame/btnClose");
            game.Run("click " + Pub + "Frame/Close");
            game.Frames(2);
            Assert.DoesNotContain("HeroDropCardsPanel", game.Tree("UICamera"));
            Assert.DoesNotContain("PubRecruitPanel", game.Tree("UICamera"));
        }
    }
}
