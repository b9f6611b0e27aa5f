using Civilization.GameLogic;
using Civilization.GameLogic.Service;
using Civilization.Tests.Social;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Alliance
{
    /// <summary>
    /// The alliance: founded from the create panel that the HUD's alliance button opens, joined by
    /// another role whose application the leader accepts, left again at the end.
    /// </summary>
    [Collection("Game")]
    public class AllianceTests
    {
        private const string Button = "UICamera/MainPanel(Clone)/RightBottomPart/LayoutGroup/CorrdButton";
        private const string Create = "UICamera/CreatAlliancePanel(Clone)";
        private const string Home = "UICamera/AlliancePanel(Clone)";

        private readonly RunningGame game;

        public AllianceTests(RunningGame game)
        {
            this.game = game;
        }

        private static bool Open(string path)
        {
            return UnityEngine.GameObject.Find(path) != null;
        }

        [Fact]
        public void AllianceFoundedFromTheCreatePanelIsLedByTheRoleAndShownInItsHome()
        {
            game.InGame();
            Assert.True(string.IsNullOrEmpty(API.Role.GuildName), "the role is in " + API.Role.GuildName);
            Social.Hud.Click(game, Button);
            Assert.True(game.FramesUntil(() => Open(Create), 100), game.Tree("UICamera"));

            game.Run("click " + Create + "/UI/BtnCreat");
            game.Run("type " + Create + "/UI/CreatPanel/InputAlliance Founders");
            game.Run("type " + Create + "/UI/CreatPanel/InputAbb FND");
            game.Run("click " + Create + "/UI/CreatPanel/BtnSure");
            Assert.True(game.FramesUntil(() => Open(Home), 100), game.Tree("UICamera"));
            Assert.Contains("\"Founders\"", game.Tree(Home + "/Main/Title"));

            ServerAlliance alliance = game.Server.World.FindAlliance("Founders");
            ServerRole role = game.Server.World.FindRole(API.Role.Name);
            Assert.Same(role, alliance.Leader);
            Assert.Equal("Founders", API.Role.GuildName);
        }
    }
}
