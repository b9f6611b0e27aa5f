using System.Linq;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Service;
using Civilization.Tests.Heroes;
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

        private void ShowMedal(string medal)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(0);
            args.AddString(medal);
            Helper.Net.SendCustom(348, args);
        }

        [Fact]
        public void AMedalPickedInTheCollectionsGoesOnDisplayWithItsBuffAndComesOffAgain()
        {
            // The client reads the role's medals as it enters the game (a role made in this game's
            // run, on its next entry), and shows those whose items the bag holds.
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
            Assert.DoesNotContain("Cell(Clone)", mGame.Tree(Collections + "/DisplayingCollections"));

            // The rarer medal is listed first.
            mGame.Run("click " + Collections + "/Collections/ItemScroll/Cell(Clone)[0]/HeroItem/HeroItem(Clone)(Clone)");
            Assert.Contains("Desc \"MedalDesc_1001\"", mGame.Tree(Collections + "/Detail"));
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

            mGame.Run("click " + Collections + "/BG/BtnClose");
            mGame.Run("click " + Lord + "/UIFrame/btnClose");
            Assert.False(API.UIService.StateRunning<CollectionsPanelService>());
            Assert.False(API.UIService.StateRunning<LordPanelService>());
        }
    }
}
