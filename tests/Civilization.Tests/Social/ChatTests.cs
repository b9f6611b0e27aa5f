using System.Linq;
using Civilization.GameLogic;
using Civilization.GameLogic.Service;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Social
{
    [Collection("Game")]
    public class ChatTests
    {
        private readonly RunningGame game;

        public ChatTests(RunningGame game)
        {
            this.game = game;
        }

        private static int Prop(ServerRole role, string name)
        {
            return role.Props.ContainsKey(name) ? role.Props[name].GetInt() : 0;
        }

        [Fact]
        public void WorldLineTypedInTheChatPanelReachesTheRoomAndComesBack()
        {
            game.InGame();
            using (OtherPlayer beta = new OtherPlayer(game.Server, "chat-beta", "ChatBeta"))
            {
                ServerRole role = game.Server.World.FindRole(API.Role.Name);
                int used = Prop(role, "WorldChatCount");
                // The HUD's chat button opens the panel so.
                API.UIService.Open<ChatPanelService>(null);
                Assert.True(game.FramesUntil(() => UnityEngine.GameObject.Find("UICamera/ChatPanel(Clone)") != null, 30));
                game.Run("type UICamera/ChatPanel(Clone)/Right/Input/CInputField hello room");
                game.Run("click UICamera/ChatPanel(Clone)/Right/Input/SendBtn");
                Assert.True(game.FramesUntil(() =>
                {
                    beta.Pump();
                    return beta.RoomLines.Any(l => l.GetString(4) == "hello room") && game.Tree("UICamera/ChatPanel(Clone)").Contains("\"hello room\"");
                }, 200));

                string tree = game.Tree("UICamera/ChatPanel(Clone)");
                Assert.Contains("\"" + API.Role.Name + "\"", tree);
                Assert.Contains("WorldCount \"" + (used + 1) + "/" + ServerWorld.WORLD_CHAT_FREE + "\"", tree);
                Assert.Equal(used + 1, Prop(role, "WorldChatCount"));
                Assert.Equal(new System.Collections.Generic.KeyValuePair<string, string>(API.Role.Name, "hello room"), game.Server.Chat.RoomLines(1).Last());
                game.Run("click UICamera/ChatPanel(Clone)/Close");
                Assert.False(API.UIService.StateRunning<ChatPanelService>());
            }
        }
    }
}
