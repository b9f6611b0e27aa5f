/*
 * Sends the same custom messages that the client's bag and hero panels send, then watches the
 * server's objects and the client's services until they show the outcome. Cultivate and Equipment
 * build the hero growth and equipment messages. Refused sends a request that the server is
 * expected to reject, waits for the given error through RunningGame.Refused, and compares a state
 * string taken before and after, which shows that a refusal changed nothing. NewHero makes a fresh
 * Hero1002 from ten fragments, so each test works on its own hero while all tests share the bag of
 * the one running game.
 */
using System.Linq;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Heroes
{
    /// <summary>
    /// The server's rules under the bag and the hero growth jobs, sent as the client's panels send
    /// them: fragments make heroes only in whole lots, a level-up stops at the hero's level cap,
    /// a skill-up takes the cards of the hero's colour, as many as its level asks (its top level
    /// is tried in EvolveTests), and a hero wears one piece of a type. What is refused spends
    /// nothing.
    /// </summary>
    [Collection("Game")]
    public class HeroRulesTests
    {
        private readonly RunningGame mGame;

        public HeroRulesTests(RunningGame game)
        {
            mGame = game;
        }

        private void UseItem(string item, int amount)
        {
            // Uses the item through the material service as the bag panel does, with an empty
            // string as the last argument.
            API.DataService.Get<MaterialInfoService>().SendUseItem(item, amount, string.Empty);
        }

        /// <summary>
        /// The message carries, in order, a sub-command, the hero's UniqueID, an int, a card id and
        /// an amount. As used here, these are 1 with 1 for a level-up by cards, 2 with the skill id
        /// for a skill-up, and 15 with 0 and no card for a breakthrough. second is unboxed with a
        /// cast to int, which throws InvalidCastException for any boxed value that is not an int.
        /// </summary>
        internal static void Cultivate(int sub, string hero, object second, string card, int amount)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(sub);
            args.AddString(hero);
            args.AddInt((int)second);
            args.AddString(card);
            args.AddInt(amount);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_HERO_CULTIVATE, args);
        }

        /// <summary>
        /// Sends what the server refuses, until its prompt shows, and checks that nothing changed.
        /// </summary>
        private void Refused(System.Func<string> state, int code, System.Action send)
        {
            // The state string captures the amounts that a refused request must leave untouched,
            // so any change shows up as a failed equality.
            string before = state();
            mGame.Refused(code, send);
            Assert.Equal(before, state());
        }

        /// <summary>
        /// A new Hero1002 from ten of its fragments.
        /// </summary>
        private ServerViewObj NewHero(ServerHeroes held)
        {
            int count = held.Heroes.Count;
            UseItem("Frag1002", 10);
            // Waits up to 60 frames for the server to add the hero, then closes the new-hero card
            // it shows; the last hero in the list is the new one.
            Assert.True(mGame.FramesUntil(() => held.Heroes.Count == count + 1, 60));
            BagTests.CloseNewHeroCard(mGame);
            return held.Heroes.Last();
        }

        [Fact]
        public void FragmentsMakeHeroesInWholeLotsAndKeepTheRest()
        {
            ServerHeroes held = BagTests.InGame(mGame);
            int fragments = held.Amount("Frag1002");
            // Fifteen fragments are needed, for the 9 and 15 cases below.
            Assert.True(fragments >= 15);
            System.Func<string> state = () => held.Amount("Frag1002") + "/" + held.Heroes.Count;

            // Nine fragments are short of one lot of ten, asking for more than are held is short
            // as well, and Exp1001 cannot be used at all.
            Refused(state, ServerWorld.ERROR_ITEM_LACK, () => UseItem("Frag1002", 9));
            Refused(state, ServerWorld.ERROR_ITEM_LACK, () => UseItem("Frag1002", fragments + 10));
            Refused(state, ServerWorld.ERROR_ITEM_NOT_USABLE, () => UseItem("Exp1001", 1));

            int heroes = held.Heroes.Count;
            // Fifteen fragments make one hero and spend only ten, so five of the fifteen stay in
            // the bag.
            UseItem("Frag1002", 15);
            Assert.True(mGame.FramesUntil(() => held.Heroes.Count == heroes + 1, 60));
            Assert.Equal(fragments - 10, held.Amount("Frag1002"));
            Assert.Equal("Hero1002", held.Heroes.Last().GetString("Config"));
            // The client's hero and material services have to catch up with the server within 30
            // frames.
            Assert.True(mGame.FramesUntil(() => API.DataService.Get<GeneralInfoService>().GetGeneralByUID(held.Heroes.Last().GetString("UniqueID")) != null, 30));
            Assert.True(mGame.FramesUntil(() => API.DataService.Get<MaterialInfoService>().GetMaterialCard("Frag1002").nAmount == fragments - 10, 30));
            BagTests.CloseNewHeroCard(mGame);
        }

        [Fact]
        public void LevelUpStopsAtTheCapKeepingOneLevelsExperienceAndGrowsTheStats()
        {
            ServerHeroes held = BagTests.InGame(mGame);
            ServerViewObj hero = NewHero(held);
            string uid = hero.GetString("UniqueID");
            int cards = held.Amount("Exp1001");
            // Sixteen cards are needed for the level-up, and a 17th case is made by asking for one
            // more than held.
            Assert.True(cards >= 16);
            System.Func<string> state = () => held.Amount("Exp1001") + "/" + GrowthTests.TotalExp(hero);

            // A fragment offered as the experience card is refused with the item-lack error.
            Refused(state, ServerWorld.ERROR_ITEM_LACK, () => Cultivate(1, uid, 1, "Frag1002", 1));
            Refused(state, ServerWorld.ERROR_ITEM_LACK, () => Cultivate(1, uid, 1, "Exp1001", cards + 1));
            Refused(state, ServerWorld.ERROR_HERO_NOT_FOUND, () => Cultivate(1, "no such hero", 1, "Exp1001", 1));

            // 1600 experience: 1000 takes it from level 1 to the cap, 5; it keeps 500 of the rest.
            Cultivate(1, uid, 1, "Exp1001", 16);
            Assert.True(mGame.FramesUntil(() => hero.GetInt("Level") == ServerWorld.HERO_LEVEL_CAP && held.Amount("Exp1001") == cards - 16, 60));
            // From level 1 to level 5 the hero gains four levels, and each level adds 2 to Atk (45
            // to 53) and 1 to Policy (40 to 44).
            Assert.Equal(ServerWorld.LevelExp(5), hero.GetInt64("Exp"));
            Assert.Equal(45f + 2 * 4, hero.Props["Atk"].GetFloat());
            Assert.Equal(40f + 1 * 4, hero.Props["Policy"].GetFloat());

            // Once at the cap, even a single card is refused with the level-max error.
            Refused(state, ServerWorld.ERROR_HERO_LEVEL_MAX, () => Cultivate(1, uid, 1, "Exp1001", 1));
            Assert.True(mGame.FramesUntil(() => API.DataService.Get<GeneralInfoService>().GetGeneralByUID(uid).nLevel == ServerWorld.HERO_LEVEL_CAP, 30));
        }

        /// <summary>
        /// A breakthrough (302, 15) is refused below the hero's cap; at its cap it takes the item,
        /// raises the cap, and the experience kept at the old cap raises the hero a level.
        /// </summary>
        [Fact]
        public void BreakthroughOnlyAtTheCapRaisesItAndSpendsTheExperienceKept()
        {
            ServerHeroes held = BagTests.InGame(mGame);
            // The hero's fragments come from the GM tools, so the bag keeps its own for the others.
            int fragments = held.Amount("Frag1002");
            VarStore gm = VarStore.CreateVarStore();
            gm.AddWideStr("additem Frag1002 10");
            Helper.Net.SendCustom(NetHelper.CLIENT_CUSTOMMSG_GM, gm);
            // Waits until the ten granted fragments are in the bag, so that NewHero spends these
            // instead of the bag's own.
            Assert.True(mGame.FramesUntil(() => held.Amount("Frag1002") == fragments + 10, 60));
            ServerViewObj hero = NewHero(held);
            string uid = hero.GetString("UniqueID");
            int items = held.Amount("GradeBreakthrough1001");
            Assert.True(items >= 1);
            System.Func<string> state = () => held.Amount("GradeBreakthrough1001") + "/" + hero.GetInt("BreachLevel");

            // The new hero is still at level 1, below its cap, so the breakthrough is refused.
            Refused(state, ServerWorld.ERROR_HERO_LEVEL_MAX, () => Cultivate(15, uid, 0, string.Empty, 0));
            // Fifteen cards give 1500 experience in all, which reaches the cap of 5.
            Cultivate(1, uid, 1, "Exp1001", 15);
            Assert.True(mGame.FramesUntil(() => GrowthTests.TotalExp(hero) == 1500, 60));
            Assert.Equal(ServerWorld.HERO_LEVEL_CAP, hero.GetInt("Level"));

            Cultivate(15, uid, 0, string.Empty, 0);
            // The server raises the cap, then the level, on its own thread: both are waited for.
            Assert.True(mGame.FramesUntil(() => hero.GetInt("BreachLevel") == 10 && hero.GetInt("Level") == ServerWorld.HERO_LEVEL_CAP + 1, 60));
            // The breakthrough spends one item, and the experience kept at the old cap is used up
            // by the extra level.
            Assert.Equal(items - 1, held.Amount("GradeBreakthrough1001"));
            Assert.Equal(0, hero.GetInt64("Exp"));
            // A second breakthrough straight afterwards is refused with the same error.
            Refused(state, ServerWorld.ERROR_HERO_LEVEL_MAX, () => Cultivate(15, uid, 0, string.Empty, 0));
        }

        /// <summary>
        /// Sub-command 0 puts a piece on the hero and 1 takes it off, naming the piece by its item
        /// id.
        /// </summary>
        private static void Equipment(int sub, string hero, string piece)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(sub);
            args.AddString(hero);
            args.AddString(piece);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_HERO_EQUIPMENT, args);
        }

        [Fact]
        public void APieceWornReplacesTheOneOfItsTypeAndComesOffBackToTheBag()
        {
            ServerHeroes held = BagTests.InGame(mGame);
            ServerViewObj hero = NewHero(held);
            string uid = hero.GetString("UniqueID");
            // The hero's worn-equipment table; the state string below reads each row's piece id
            // from column 2.
            ServerTable worn = hero.Tables[ItemRecordNameDef.HeroEquipRec];
            int first = held.Amount("Equip1001");
            int second = held.Amount("Equip1002");
            Assert.True(first >= 1 && second >= 1);
            System.Func<string> state = () => held.Amount("Equip1001") + "/" + held.Amount("Equip1002") + "/" + string.Join(",", worn.Rows.Select(r => r.GetString(2)));

            Equipment(0, uid, "Equip1001");
            // Wearing the first piece adds one row and takes the piece out of the bag.
            Assert.True(mGame.FramesUntil(() => worn.Rows.Count == 1 && held.Amount("Equip1001") == first - 1, 60));
            Equipment(0, uid, "Equip1002");
            // The old piece's row goes, it is back in the bag, then the new row comes.
            Assert.True(mGame.FramesUntil(() => held.Amount("Equip1001") == first && worn.Rows.Count == 1 && worn.Rows[0].GetString(2) == "Equip1002", 60));
            // The new piece has left the bag, while the replaced piece has come back to it.
            Assert.Equal(second - 1, held.Amount("Equip1002"));
            HeroEquipDataService equips = API.DataService.Get<HeroEquipDataService>();
            Assert.True(mGame.FramesUntil(() =>
            {
                // The client record is requested again on every polled frame, and the check passes
                // once it lists only Equip1002.
                equips.QueryHeroEquipRecordData(hero.Index);
                return equips.GetEquipRecord(hero.Index).Data.Select(e => e.EquipID).SequenceEqual(new[] { "Equip1002" });
            }, 30));

            // Taking off a piece that is not worn counts as lacking the item, an unknown hero is
            // not found, and an experience card cannot be worn.
            Refused(state, ServerWorld.ERROR_ITEM_LACK, () => Equipment(1, uid, "Equip1001"));
            Refused(state, ServerWorld.ERROR_HERO_NOT_FOUND, () => Equipment(0, "no such hero", "Equip1001"));
            Refused(state, ServerWorld.ERROR_ITEM_NOT_USABLE, () => Equipment(0, uid, "Exp1001"));

            // Taking the last piece off empties the table and returns the piece to the bag; taking
            // it off a second time is refused.
            Equipment(1, uid, "Equip1002");
            Assert.True(mGame.FramesUntil(() => worn.Rows.Count == 0 && held.Amount("Equip1002") == second, 60));
            Refused(state, ServerWorld.ERROR_ITEM_LACK, () => Equipment(1, uid, "Equip1002"));
            Assert.True(mGame.FramesUntil(() =>
            {
                equips.QueryHeroEquipRecordData(hero.Index);
                return equips.GetEquipRecord(hero.Index).Data.Count == 0;
            }, 30));
        }

        [Fact]
        public void SkillUpTakesTheCardsOfTheHerosColourAsItsLevelAsks()
        {
            ServerHeroes held = BagTests.InGame(mGame);
            ServerViewObj hero = NewHero(held);
            string uid = hero.GetString("UniqueID");
            int cards = held.Amount("Skill1002");
            // Three cards cover the two skill-ups below, one card and then two.
            Assert.True(cards >= 3);
            System.Func<string> state = () => held.Amount("Skill1002") + "/" + held.Amount("Skill1003") + "/" + hero.GetString("Skill");

            // Skill1003 is not this hero's colour card, so it is refused as lacking.
            Refused(state, ServerWorld.ERROR_ITEM_LACK, () => Cultivate(2, uid, 102, "Skill1003", 1));
            // The amount has to match what the level asks: at level 1, two cards are refused,
            // although one card is accepted below.
            Refused(state, ServerWorld.ERROR_ITEM_LACK, () => Cultivate(2, uid, 102, "Skill1002", 2));
            // Skill 101 is not one of the hero's skills.
            Refused(state, ServerWorld.ERROR_SKILL_NOT_FOUND, () => Cultivate(2, uid, 101, "Skill1002", 1));

            Cultivate(2, uid, 102, "Skill1002", 1);
            // The hero's Skill value reads as skill id and level, so "102:2" is skill 102 at level
            // 2.
            Assert.True(mGame.FramesUntil(() => hero.GetString("Skill") == "102:2", 60));
            Cultivate(2, uid, 102, "Skill1002", 2);
            Assert.True(mGame.FramesUntil(() => hero.GetString("Skill") == "102:3", 60));
            // The two skill-ups spent one card and then two, three cards in all.
            Assert.Equal(cards - 3, held.Amount("Skill1002"));

            // At level 3, two cards are refused again, and the bag and the skill stay as they
            // were.
            Refused(state, ServerWorld.ERROR_ITEM_LACK, () => Cultivate(2, uid, 102, "Skill1002", 2));
            Assert.True(mGame.FramesUntil(() => API.DataService.Get<GeneralInfoService>().GetGeneralByUID(uid).skillLevel == 3, 30));
        }
    }
}
