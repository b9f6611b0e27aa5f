using System.Linq;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.Tests.Alliance;
using Civilization.Tests.Heroes;
using Civilization.Tests.Social;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Profile
{
    /// <summary>
    /// The lord's collections (job 43): the lord panel's medal button lists the medals of the role's
    /// player_medal_rec; one picked and shown (348) goes on display, on the server with its buff on
    /// the lord, and in the panel's displayed list; shown again it comes off. A lord shows one medal
    /// at a time: a second is refused.
    /// </summary>
    [Collection("Game")]
    public class CollectionsTests
    {
        private const string Lord = "UICamera/LordPanel(Clone)";
        private const string Collections = "UICamera/CollectionsPanel(Clone)";
        private const string Display = Collections + "/Detail/btnDisplayCollections";
        private const string Donate = "UICamera/CollectionsDonatePanel(Clone)";
        private const string Give = "UICamera/GiveCollectionsPanel(Clone)";

        private readonly RunningGame mGame;

        public CollectionsTests(RunningGame game)
        {
            mGame = game;
        }

        private ServerRole Role()
        {
            return mGame.Server.World.FindAccount(RunningGame.Account).Roles[0];
        }

        private bool Shown(string medal)
        {
            return Role().Tables[ServerWorld.MEDAL_TABLE].Rows.Find(r => r.GetString(0) == medal).GetShort(3) == 1;
        }

        /// <summary>348: sub-message 0 shows the medal, 1 takes it off.</summary>
        private void ShowMedal(string medal, int sub = 0)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(sub);
            args.AddString(medal);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_MEDAL, args);
        }

        /// <summary>
        /// The lord panel's medal button opens the collections, where the rarer medal, Medal1001,
        /// is listed first and picked. The client reads the role's medals as it enters the game (a
        /// role made in this game's run, on its next entry), and shows those whose items the bag
        /// holds.
        /// </summary>
        private void PickMedal1001()
        {
            BagTests.InGame(mGame);
            if (API.DataService.Get<PlayerMedalDataService>().playerMedalRecord.Data.Count == 0)
            {
                mGame.AtLogin();
                BagTests.InGame(mGame);
            }
            mGame.Run("click UICamera/MainPanel(Clone)/LeftTopPart/Portrait/btnPortrait");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Lord).Contains("BtnMedal"), 30));
            mGame.Run("click " + Lord + "/Main/BtnMedal");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Collections + "/Collections").Contains("name \"Medal1002\""), 30));
            mGame.Run("click " + Collections + "/Collections/ItemScroll/Cell(Clone)[0]/HeroItem/HeroItem(Clone)(Clone)");
            Assert.Contains("Desc \"MedalDesc_1001\"", mGame.Tree(Collections + "/Detail"));
        }

        private void CloseCollections()
        {
            mGame.Run("click " + Collections + "/BG/BtnClose");
            mGame.Run("click " + Lord + "/UIFrame/btnClose");
            Assert.False(API.UIService.StateRunning<CollectionsPanelService>());
            Assert.False(API.UIService.StateRunning<LordPanelService>());
        }

        /// <summary>The GM tools' additem: the medals given away come back, for the tests after.</summary>
        private void MedalsBack(int held)
        {
            ServerHeroes heroes = BagTests.Held(mGame);
            VarStore args = VarStore.CreateVarStore();
            args.AddWideStr("additem Medal1001 " + (held - heroes.Amount("Medal1001")));
            Helper.Net.SendCustom(NetHelper.CLIENT_CUSTOMMSG_GM, args);
            Assert.True(mGame.FramesUntil(() => heroes.Amount("Medal1001") == held && API.DataService.Get<MaterialInfoService>().GetMaterialCard("Medal1001")?.nAmount == held, 60));
        }

        [Fact]
        public void AMedalPickedInTheCollectionsGoesOnDisplayWithItsBuffAndComesOffAgain()
        {
            PickMedal1001();
            Assert.DoesNotContain("Cell(Clone)", mGame.Tree(Collections + "/DisplayingCollections"));
            Assert.Contains("Text \"UI_DisplayCollections\"", mGame.Tree(Display));
            mGame.Run("click " + Display);
            Assert.True(mGame.FramesUntil(() => Shown("Medal1001") && API.Role.MedalCur == 1, 60));
            Assert.Contains("MedalBuff1001", mGame.Server.World.BuffsOf(API.Role.UniqueId));
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Collections + "/DisplayingCollections").Contains("name \"Medal1001\""), 30));
            Assert.Contains("Text \"UI_CancelDisplayCollections\"", mGame.Tree(Display));

            // One medal is on display, as many as the lord may show: another stays off.
            ShowMedal("Medal1002");
            mGame.Frames(20);
            Assert.False(Shown("Medal1002"));
            Assert.Equal(1, API.Role.MedalCur);
            Assert.DoesNotContain("MedalBuff1002", mGame.Server.World.BuffsOf(API.Role.UniqueId));

            mGame.Run("click " + Display);
            Assert.True(mGame.FramesUntil(() => !Shown("Medal1001") && API.Role.MedalCur == 0, 60));
            Assert.DoesNotContain("MedalBuff1001", mGame.Server.World.BuffsOf(API.Role.UniqueId));
            Assert.True(mGame.FramesUntil(() => !mGame.Tree(Collections + "/DisplayingCollections").Contains("Cell(Clone)"), 30));
            CloseCollections();
        }

        /// <summary>
        /// The detail's donate button: the panel offers one medal (the role keeps one) and lists
        /// what it brings, the contribution and its drop's experience cards; donated, the server
        /// takes it and gives those, and the alliance's experience shows on its home's bar against
        /// the next level's.
        /// </summary>
        [Fact]
        public void AMedalDonatedBringsItsRewardAndTheAlliancesBarShowsTheExperience()
        {
            ServerAlliance alliance = AllianceHomeTests.FoundWith(mGame, "Donors", null);
            // The alliance goes and the medals come back even when a step fails: the tests after found their own.
            try
            {
                ServerRole role = Role();
                ServerHeroes heroes = BagTests.Held(mGame);
                int cards = heroes.Amount("Exp1001");
                PickMedal1001();
                mGame.Run("click " + Collections + "/Detail/btnDonateCollections");
                Assert.True(mGame.FramesUntil(() => mGame.Tree(Donate).Contains("CNumText"), 30), mGame.Tree("UICamera"));
                // The reward's items come as their tiles load.
                Assert.True(mGame.FramesUntil(() => mGame.Tree(Donate).Contains("ResNum \"5\""), 60), mGame.Tree(Donate));
                string panel = mGame.Tree(Donate);
                Assert.Contains("CNumText \"1\"", panel);
                Assert.Contains("DescText \"UI_CollectionsDonate\"", panel);
                Assert.Contains("ResName \"AllianceContribution\"", panel);
                Assert.Contains("ResNum \"10\"", panel);
                Assert.Contains("ResName \"Exp1001\"", panel);
                Assert.DoesNotContain("FileName=DonateAward", mGame.Log);
                Assert.DoesNotContain("FileName=DropGroupConf", mGame.Log);
                mGame.Run("click " + Donate + "/sure");
                // The drop's items are the last the server gives, after the medal, contribution and experience.
                Assert.True(mGame.FramesUntil(() => heroes.Amount("Medal1001") == 1 && heroes.Amount("Exp1001") == cards + 5, 60));
                Assert.Equal(new long[] { cards + 5, 10, 100 }, new long[] { heroes.Amount("Exp1001"), role.Props["Contribution"].GetInt(), alliance.Exp });
                Assert.False(API.UIService.StateRunning<CollectionsDonatePanelService>());
                CloseCollections();

                Social.Hud.Click(mGame, AllianceHomeTests.Button);
                Assert.True(mGame.FramesUntil(() => mGame.Tree(AllianceHomeTests.Home).Contains("\"100/1000\""), 100), mGame.Tree(AllianceHomeTests.Home));
                Assert.DoesNotContain("FileName=LevelConfig", mGame.Log);
            }
            finally
            {
                MedalsBack(2);
                AllianceHomeTests.Dismiss(mGame);
            }
        }

        /// <summary>
        /// A donation keeps one medal of its kind back, and a medal goes only to a friend: the
        /// server takes none for either.
        /// </summary>
        [Fact]
        public void ADonationLeavesOneMedalAndAGiftGoesOnlyToAFriend()
        {
            ServerHeroes heroes = BagTests.InGame(mGame);
            using (OtherPlayer stranger = new OtherPlayer(mGame.Server, "gift-stranger", "GiftStranger"))
            {
                ServerHeroes theirs = mGame.Server.World.HeroesOf(mGame.Server.World.FindRole(stranger.Name));
                int held = theirs.Amount("Medal1001");
                VarStore donate = VarStore.CreateVarStore();
                donate.AddInt(3);
                donate.AddString("Medal1001");
                donate.AddInt(2);
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_ITEM_CONTAINER, donate);
                VarStore give = VarStore.CreateVarStore();
                give.AddInt(2);
                give.AddString("Medal1001");
                give.AddString(stranger.Uid);
                give.AddInt(1);
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_MEDAL, give);
                mGame.Frames(20);
                Assert.Equal(new[] { 2, held }, new[] { heroes.Amount("Medal1001"), theirs.Amount("Medal1001") });
            }
        }

        /// <summary>
        /// The detail's give button lists the role's friends and the gift's silver; its button
        /// waits for a friend picked, then the medal goes to the friend for its cost. The friend
        /// gives it back the same way.
        /// </summary>
        [Fact]
        public void AMedalIsGivenToAFriendForItsSilver()
        {
            mGame.InGame();
            using (OtherPlayer friend = new OtherPlayer(mGame.Server, "gift-friend", "GiftFriend"))
            {
                ServerRole role = Role();
                ServerRole other = mGame.Server.World.FindRole(friend.Name);
                VarStore ask = VarStore.CreateVarStore();
                ask.AddInt(2);
                ask.AddWideStr(API.Role.Name);
                friend.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_FRIEND, ask);
                Assert.True(mGame.FramesUntil(() => role.Tables[RecordNameDefine.RECORDNAME_APPLYFRIENDS].Rows.Exists(r => r.GetWideStr(1) == friend.Name), 100));
                VarStore confirm = VarStore.CreateVarStore();
                confirm.AddInt(3);
                confirm.AddWideStr(friend.Name);
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_FRIEND, confirm);
                Assert.True(mGame.FramesUntil(() => API.DataService.Get<FriendsDataService>().FriendsData.Exists(f => f.playerName == friend.Name), 100));

                long silver = ServerWorld.CapitalOf(role, ServerWorld.CAPITAL_SILVER);
                int theirs = mGame.Server.World.HeroesOf(other).Amount("Medal1001");
                PickMedal1001();
                mGame.Run("click " + Collections + "/Detail/btnGiveCollections");
                Assert.True(mGame.FramesUntil(() => mGame.Tree(Give).Contains("txtPlayerName \"GiftFriend\""), 60), mGame.Tree("UICamera"));
                // The gift's silver is met; the button waits for a friend picked.
                Assert.Contains("Amount \"StaticsFontColorGreen\"", mGame.Tree(Give + "/Give/Cost"));
                Assert.Contains("BtnGive [button disabled]", mGame.Tree(Give + "/Give"));
                Assert.DoesNotContain("FileName=MedalGiftCost", mGame.Log);
                string[] cells = mGame.Tree(Give + "/Friends/FriendsScrollRect").Split("Cell(Clone)");
                int cell = System.Array.FindIndex(cells, c => c.Contains("\"GiftFriend\"")) - 1;
                mGame.Run("click " + Give + "/Friends/FriendsScrollRect/Cell(Clone)[" + cell + "]/Item/Click");
                mGame.Run("click " + Give + "/Give/BtnGive");
                Assert.True(mGame.FramesUntil(() => mGame.Server.World.HeroesOf(other).Amount("Medal1001") == theirs + 1, 60));
                Assert.Equal(new long[] { 1, silver - 100 }, new long[] { BagTests.Held(mGame).Amount("Medal1001"), ServerWorld.CapitalOf(role, ServerWorld.CAPITAL_SILVER) });
                Assert.False(API.UIService.StateRunning<GiveCollectionsPanelService>());
                CloseCollections();

                VarStore back = VarStore.CreateVarStore();
                back.AddInt(2);
                back.AddString("Medal1001");
                back.AddString(role.Ident.ToString());
                back.AddInt(1);
                friend.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_MEDAL, back);
                Assert.True(mGame.FramesUntil(() => API.DataService.Get<MaterialInfoService>().GetMaterialCard("Medal1001")?.nAmount == 2, 60));
                VarStore end = VarStore.CreateVarStore();
                end.AddInt(5);
                end.AddWideStr(friend.Name);
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_FRIEND, end);
                Assert.True(mGame.FramesUntil(() => !API.DataService.Get<FriendsDataService>().FriendsData.Exists(f => f.playerName == friend.Name), 100));
            }
        }

        /// <summary>
        /// With no medal picked the collections show the total of the medals on display, a row
        /// each with its medal's icon; a tap on the icon opens the medal's item use panel.
        /// </summary>
        [Fact]
        public void TheIconOfAMedalOnDisplayOpensItsItemUsePanel()
        {
            BagTests.InGame(mGame);
            if (API.DataService.Get<PlayerMedalDataService>().playerMedalRecord.Data.Count == 0)
            {
                mGame.AtLogin();
                BagTests.InGame(mGame);
            }
            ShowMedal("Medal1001");
            try
            {
                Assert.True(mGame.FramesUntil(() => Shown("Medal1001") && API.Role.MedalCur == 1, 60));
                mGame.Run("click UICamera/MainPanel(Clone)/LeftTopPart/Portrait/btnPortrait");
                Assert.True(mGame.FramesUntil(() => mGame.Tree(Lord).Contains("BtnMedal"), 30));
                mGame.Run("click " + Lord + "/Main/BtnMedal");
                Assert.True(mGame.FramesUntil(() => mGame.Tree(Collections + "/Total/PropScroll").Contains("Cell(Clone)"), 30), mGame.Tree(Collections));
                mGame.Run("click " + Collections + "/Total/PropScroll/Cell(Clone)[0]/PropItem/item/imgBg");
                Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera").Contains("ItemUsePanel(Clone)"), 30), mGame.Tree("UICamera"));
                mGame.Run("click UICamera/ItemUsePanel(Clone)/Mask");
                Assert.True(mGame.FramesUntil(() => !mGame.Tree("UICamera").Contains("ItemUsePanel(Clone)"), 30));
                CloseCollections();
            }
            finally
            {
                if (Shown("Medal1001"))
                {
                    ShowMedal("Medal1001", 1);
                    mGame.FramesUntil(() => !Shown("Medal1001") && API.Role.MedalCur == 0, 60);
                }
            }
        }
    }
}
