using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Service;
using Civilization.Tests.Support;
using GameServerStandIn;
using UnityEngine;
using Xunit;

namespace Civilization.Tests.Social
{
    [Collection("Game")]
    public class RankTests
    {
        private readonly RunningGame game;

        public RankTests(RunningGame game)
        {
            this.game = game;
        }

        [Fact]
        public void RankPanelListsTheServersRolesInOrderWithThePlayersOwnPlace()
        {
            game.InGame();
            GameChat.Ready(game);
            using (new OtherPlayer(game.Server, "rank-beta", "RankBeta"))
            {
            }
            // The roles' nobility as the server holds it decides the order.
            game.Server.World.FindRole("RankBeta").SetProp("RankNobility", VAR_TYPE.VAR_TYPE_INT, 90);
            game.Server.World.FindRole(API.Role.Name).SetProp("RankNobility", VAR_TYPE.VAR_TYPE_INT, 80);

            // The HUD's rank button opens the panel so.
            API.UIService.Open<RankPanelService>(null);
            string list = string.Empty;
            Assert.True(game.FramesUntil(() =>
            {
                list = game.Tree("UICamera/RankPanel(Clone)/UI/Personal/PersonalScrollNobility");
                return list.Contains("name \"" + API.Role.Name + "\"");
            }, 300));
            // Best first: the other role, then the player, who also reads the place on the panel.
            Assert.True(list.IndexOf("name \"RankBeta\"") < list.IndexOf("name \"" + API.Role.Name + "\""));
            Assert.Contains("RankID \"2\"", game.Tree("UICamera/RankPanel(Clone)/UI/Personal/MyInfo"));
            game.Run("click UICamera/RankPanel(Clone)/UI/BtnClose");
            Assert.False(API.UIService.StateRunning<RankPanelService>());
        }
    }
}
