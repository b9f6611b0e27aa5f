using System.Linq;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Social
{
    [Collection("Game")]
    public class FriendsTests
    {
        private readonly RunningGame game;

        public FriendsTests(RunningGame game)
        {
            this.game = game;
        }

        private static bool Holds(ServerRole role, string table, string name)
        {
            return role.Tables.ContainsKey(table) && role.Tables[table].Rows.Any(r => r.GetWideStr(1) == name);
        }

        [Fact]
        public void FriendRequestSentFromTheFriendsPanelIsConfirmedAndBothRolesHoldTheFriendship()
        {
            game.InGame();
            using (OtherPlayer beta = new OtherPlayer(game.Server, "friend-beta", "FriendBeta"))
            {
                ServerRole alpha = game.Server.World.FindRole(API.Role.Name);
                ServerRole other = game.Server.World.FindRole("FriendBeta");
                // The lord panel's friends button opens the panel so.
                API.UIService.Open<FriendsPanelService>();
                Assert.True(game.FramesUntil(() => UnityEngine.GameObject.Find("UICamera/FriendsPanel(Clone)") != null, 30));
                // The add form's button shows the form (a blank prefab has it up already).
                if (UnityEngine.GameObject.Find("UICamera/FriendsPanel(Clone)/Friends/AddPanel") == null)
                    game.Run("click UICamera/FriendsPanel(Clone)/Friends/btnAddFriend");
                game.Run("type UICamera/FriendsPanel(Clone)/Friends/AddPanel/InputName FriendBeta");
                game.Run("type UICamera/FriendsPanel(Clone)/Friends/AddPanel/InputAddition well met");
                game.Run("click UICamera/FriendsPanel(Clone)/Friends/AddPanel/btnSend");
                Assert.True(game.FramesUntil(() => Holds(other, RecordNameDefine.RECORDNAME_APPLYFRIENDS, API.Role.Name), 100));
                Assert.Equal("well met", other.Tables[RecordNameDefine.RECORDNAME_APPLYFRIENDS].Rows.Last().GetWideStr(4));

                VarStore confirm = VarStore.CreateVarStore();
                confirm.AddInt(3);
                confirm.AddWideStr(API.Role.Name);
                beta.Custom(313, confirm);
                Assert.True(game.FramesUntil(() => { beta.Pump(); return game.Tree("UICamera/FriendsPanel(Clone)/Friends/FriendsScrollRect").Contains("txtPlayerName \"FriendBeta\""); }, 200));
                Assert.True(Holds(alpha, RecordNameDefine.RECORDNAME_FRIENDS, "FriendBeta"));
                Assert.True(Holds(other, RecordNameDefine.RECORDNAME_FRIENDS, API.Role.Name));
                Assert.False(Holds(other, RecordNameDefine.RECORDNAME_APPLYFRIENDS, API.Role.Name));
                game.Run("click UICamera/FriendsPanel(Clone)/UIFrame/btnClose");
                Assert.False(API.UIService.StateRunning<FriendsPanelService>());
            }
        }
    }
}
