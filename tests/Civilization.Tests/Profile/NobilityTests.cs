using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Profile
{
    /// <summary>
    /// The lord's nobility (job 43): the lord panel's nobility button opens the ranks; the next rank
    /// whose requirements the lord meets is raised to (308/407), on the server and in both panels,
    /// and a rank whose exploit the lord lacks is refused.
    /// </summary>
    [Collection("Game")]
    public class NobilityTests
    {
        private const string Lord = "UICamera/LordPanel(Clone)";
        private const string Nobility = "UICamera/NobilityPanel(Clone)";

        private readonly RunningGame mGame;

        public NobilityTests(RunningGame game)
        {
            mGame = game;
        }

        private ServerRole Role()
        {
            return mGame.Server.World.FindAccount(RunningGame.Account).Roles[0];
        }

        private void Promote(int rank)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(0);
            args.AddInt(rank);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_NOBILITY, args);
        }

        [Fact]
        public void TheNextRankWhoseRequirementsAreMetIsTakenFromTheNobilityPanel()
        {
            mGame.InGame();
            Assert.Equal(1, ServerWorld.NobilityOf(Role()));
            mGame.Run("click UICamera/MainPanel(Clone)/LeftTopPart/Portrait/btnPortrait");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Lord).Contains("BtnNobility"), 30));
            mGame.Run("click " + Lord + "/Main/BtnNobility");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Nobility).Contains("txtCur \"Nobility_" + ServerWorld.NobilityOf(Role()) + "\""), 60));
            // The first rank shown, 3, is chosen: it asks one city, which the lord has (with any
            // branch city the lord holds).
            string upgrade = mGame.Tree(Nobility + "/Upgrade");
            Assert.Contains("txtNum \"" + API.DataService.Get<CityInfoService>().CityList.Count + "/1\"", upgrade);
            Assert.Contains("BtnUp [button]", upgrade);

            mGame.Run("click " + Nobility + "/Upgrade/BtnUp");
            Assert.True(mGame.FramesUntil(() => ServerWorld.NobilityOf(Role()) == 3 && API.Role.Nobility == 3, 60));
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Nobility).Contains("txtCur \"Nobility_3\""), 30));
            // Rank 4 is chosen next; it asks exploit and an attack-city score the lord lacks.
            upgrade = mGame.Tree(Nobility + "/Upgrade");
            Assert.Contains("txtNum \"0/1,000\"", upgrade);
            Assert.Contains("BtnUp [button disabled]", upgrade);
            Assert.Contains("Value \"Nobility_3\"", mGame.Tree(Lord + "/Main/InfoUp/Nobility"));

            // No rank gives a city prop pack here (CityPropPack ships with no rows).
            Assert.DoesNotContain("CityPropPackHas Exist", mGame.Log);
            mGame.Run("click " + Nobility + "/UIFrame/btnClose");
            mGame.Run("click " + Lord + "/UIFrame/btnClose");
            Assert.False(API.UIService.StateRunning<NobilityPanelService>());
            Assert.False(API.UIService.StateRunning<LordPanelService>());

            // What the panel would not offer, the server refuses: a rank whose exploit the lord
            // lacks, and one it already holds.
            Promote(4);
            Promote(2);
            mGame.Frames(20);
            Assert.Equal(3, ServerWorld.NobilityOf(Role()));
            Assert.Equal(3, API.Role.Nobility);
        }
    }
}
