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

        /// <summary>
        /// Matches on the wide string in column 1 of any row. A table the role does not have yet
        /// counts as holding nobody, not as an error.
        /// </summary>
        private static bool Holds(ServerRole role, string table, string name)
        {
            return role.Tables.ContainsKey(table) && role.Tables[table].Rows.Any(r => r.GetWideStr(1) == name);
        }

        [Fact]
        public void FriendRequestSentFromTheFriendsPanelIsConfirmedAndBothRolesHoldTheFriendship()
        {
            game.InGame();
            GameChat.Ready(game);
            using (OtherPlayer beta = new OtherPlayer(game.Server, "friend-beta", "FriendBeta"))
            {
                ServerRole alpha = game.Server.World.FindRole(API.Role.Name);
                ServerRole other = game.Server.World.FindRole("FriendBeta");
                // The friends button of the lord panel, which the HUD's portrait opens.
                game.Run("click UICamera/MainPanel(Clone)/LeftTopPart/Portrait/btnPortrait");
                Assert.True(game.FramesUntil(() => UnityEngine.GameObject.Find("UICamera/LordPanel(Clone)/Main/BtnFriend") != null, 30));
                game.Run("click UICamera/LordPanel(Clone)/Main/BtnFriend");
                Assert.True(game.FramesUntil(() => UnityEngine.GameObject.Find("UICamera/FriendsPanel(Clone)") != null, 30));
                // The add form's button shows the form (a blank prefab has it up already).
                if (UnityEngine.GameObject.Find("UICamera/FriendsPanel(Clone)/Friends/AddPanel") == null)
                    game.Run("click UICamera/FriendsPanel(Clone)/Friends/btnAddFriend");
                game.Run("type UICamera/FriendsPanel(Clone)/Friends/AddPanel/InputName FriendBeta");
                game.Run("type UICamera/FriendsPanel(Clone)/Friends/AddPanel/InputAddition well met");
                game.Run("click UICamera/FriendsPanel(Clone)/Friends/AddPanel/btnSend");
                // The request lands in FriendBeta's request table under the sender's name. The
                // note typed in the form is kept in column 4 of that row.
                Assert.True(game.FramesUntil(() => Holds(other, RecordNameDefine.RECORDNAME_APPLYFRIENDS, API.Role.Name), 100));
                Assert.Equal("well met", other.Tables[RecordNameDefine.RECORDNAME_APPLYFRIENDS].Rows.Last().GetWideStr(4));

                // FriendBeta confirms the client's request with sub-request 3 and the requester's
                // name, which is the same shape the Friend helper builds further down.
                VarStore confirm = VarStore.CreateVarStore();
                confirm.AddInt(3);
                confirm.AddWideStr(API.Role.Name);
                beta.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_FRIEND, confirm);
                // The wait ends when the client's friends list shows FriendBeta, with beta pumped
                // each frame. After that, both roles must hold the friendship and the request row
                // must be gone.
                Assert.True(game.FramesUntil(() => { beta.Pump(); return game.Tree("UICamera/FriendsPanel(Clone)/Friends/FriendsScrollRect").Contains("txtPlayerName \"FriendBeta\""); }, 200));
                Assert.True(Holds(alpha, RecordNameDefine.RECORDNAME_FRIENDS, "FriendBeta"));
                Assert.True(Holds(other, RecordNameDefine.RECORDNAME_FRIENDS, API.Role.Name));
                Assert.False(Holds(other, RecordNameDefine.RECORDNAME_APPLYFRIENDS, API.Role.Name));
                game.Run("click UICamera/FriendsPanel(Clone)/UIFrame/btnClose");
                Assert.False(API.UIService.StateRunning<FriendsPanelService>());
                game.Run("click UICamera/LordPanel(Clone)/UIFrame/btnClose");
                Assert.False(API.UIService.StateRunning<LordPanelService>());
            }
        }
    

        /// <summary>
        /// Builds a FRIEND request from a sub-request number and a role name in that order. Callers
        /// may append more fields to the result.
        /// </summary>
        private static VarStore Friend(int sub, string name)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(sub);
            args.AddWideStr(name);
            return args;
        }

        [Fact]
        public void BlockingEndsTheFriendshipOnBothSidesAndRefusesTheBlockedOnesRequests()
        {
            game.InGame();
            using (OtherPlayer beta = new OtherPlayer(game.Server, "block-beta", "BlockBeta"))
            using (OtherPlayer gamma = new OtherPlayer(game.Server, "block-gamma", "BlockGamma"))
            {
                ServerRole b = game.Server.World.FindRole("BlockBeta");
                ServerRole g = game.Server.World.FindRole("BlockGamma");
                // BlockBeta sends a request (2) to BlockGamma and then a confirm (3). The confirm
                // finds no request from BlockGamma, so no friendship may appear yet.
                beta.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_FRIEND, Friend(2, "BlockGamma"));
                // A confirm needs a request from that role: BlockBeta confirms nothing of its own.
                beta.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_FRIEND, Friend(3, "BlockGamma"));
                Assert.True(game.FramesUntil(() => Holds(g, RecordNameDefine.RECORDNAME_APPLYFRIENDS, "BlockBeta"), 100));
                Assert.False(Holds(b, RecordNameDefine.RECORDNAME_FRIENDS, "BlockGamma"));
                // The friendship forms only when BlockGamma confirms the request that is waiting
                // from BlockBeta. Both roles then hold it.
                gamma.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_FRIEND, Friend(3, "BlockBeta"));
                Assert.True(game.FramesUntil(() => Holds(b, RecordNameDefine.RECORDNAME_FRIENDS, "BlockGamma"), 100));
                Assert.True(Holds(g, RecordNameDefine.RECORDNAME_FRIENDS, "BlockBeta"));

                // Sub-request 6 puts BlockBeta on BlockGamma's blacklist and removes the
                // friendship from both roles' tables, not just the blocker's.
                gamma.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_FRIEND, Friend(6, "BlockBeta"));
                Assert.True(game.FramesUntil(() => Holds(g, RecordNameDefine.RECORDNAME_BLACKLIST, "BlockBeta"), 100));
                Assert.False(Holds(g, RecordNameDefine.RECORDNAME_FRIENDS, "BlockBeta"));
                Assert.False(Holds(b, RecordNameDefine.RECORDNAME_FRIENDS, "BlockGamma"));

                // The ask is built once with an extra empty string and sent twice: once while
                // blocked and once after the unblock.
                VarStore ask = Friend(13, "BlockGamma");
                ask.AddString(string.Empty);
                beta.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_FRIEND, Friend(2, "BlockGamma"));
                beta.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_FRIEND, ask);
                // While blocked the ask is answered 0 in field 2. After sub-request 7 lifts the
                // block, the same ask is answered 1.
                Assert.Equal(0, beta.TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_FRIEND).GetInt(2));
                gamma.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_FRIEND, Friend(7, "BlockBeta"));
                Assert.True(game.FramesUntil(() => !Holds(g, RecordNameDefine.RECORDNAME_BLACKLIST, "BlockBeta"), 100));
                Assert.False(Holds(g, RecordNameDefine.RECORDNAME_APPLYFRIENDS, "BlockBeta"));

                // Once unblocked, the ask's answer also carries BlockGamma's Ident as a string in
                // field 4.
                beta.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_FRIEND, ask);
                VarStore open = beta.TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_FRIEND);
                Assert.Equal(1, open.GetInt(2));
                Assert.Equal(g.Ident.ToString(), open.GetString(4));
            }
        }
    }
}
