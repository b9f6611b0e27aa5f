/*
 * Tests the player card and player reports. A line from another role in the world chat is found in
 * the chat panel, and its portrait opens the card, which is filled from the server's answer about
 * that role. The report sent from that card is checked field by field in the server's Reports
 * list. A second test sends report and profile requests directly as PLAYER custom messages.
 * Unknown names must get no profile, and reports against them must not be kept. Report counts are
 * taken before each test, because the Reports list is shared with the rest of the collection.
 */
using System.Linq;
using Civilization.GameLogic;
using Civilization.GameLogic.Chat;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.Tests.Support;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Xunit;

namespace Civilization.Tests.Social
{
    [Collection("Game")]
    public class PlayersTests
    {
        private readonly RunningGame game;

        public PlayersTests(RunningGame game)
        {
            this.game = game;
        }

        /// <summary>The chat panel's line with this text.</summary>
        private static Transform ChatLine(string content)
        {
            // Returns null when the chat panel or its list is not there, so callers can test for
            // the line without the panel being open.
            GameObject list = GameObject.Find("UICamera/ChatPanel(Clone)/Right/LoopVerticalScrollRect");
            if (list == null)
                return null;
            foreach (CText text in list.GetComponentsInChildren<CText>())
            {
                // A text whose parent is named "Content" is the line's message text, not its name
                // or another label. Its grandparent is the whole line, which holds the Head
                // button.
                if (text.text == content && text.transform.parent.name == "Content")
                    return text.transform.parent.parent;
            }
            return null;
        }

        [Fact]
        public void PlayerSeenInChatIsLookedUpOnTheServerAndReported()
        {
            game.InGame();
            GameChat.Ready(game);
            using (OtherPlayer beta = new OtherPlayer(game.Server, "look-beta", "LookBeta", 7))
            {
                ServerRole other = game.Server.World.FindRole("LookBeta");
                // A guild name is set on the server so the card's Guild field has something to
                // wait for. This shows that the card was filled from the server.
                other.SetProp("GuildName", Civilization.Core.Var.VAR_TYPE.VAR_TYPE_WIDESTR, "Wolves");
                int reports = game.Server.World.Reports.Count;
                Hud.Click(game, Hud.Chat);
                beta.Say("anyone here?");
                // Someone else's line comes in under the new-message button.
                Assert.True(game.FramesUntil(() => API.DataService.Get<ChatDataService>().GetChatDataList(ChatTypeData.CHATROOMTYPE_WORLD).Any(l => l.Context == "anyone here?"), 200));
                // The line may be held back behind the new-message button, so the button is
                // clicked only when the line is not in the list yet.
                if (ChatLine("anyone here?") == null)
                    game.Run("click UICamera/ChatPanel(Clone)/NewMsg");
                Assert.NotNull(ChatLine("anyone here?"));

                // The portrait of the line opens the player's card, filled from the server.
                ChatLine("anyone here?").Find("Head").GetComponent<Button>().onClick.Invoke();
                // The wait is on the Guild field because the card's values come later than the
                // panel itself. The name and the level of 7 given to OtherPlayer are checked after
                // it.
                Assert.True(game.FramesUntil(() => game.Tree("UICamera/RoleInfoPanel(Clone)/Top/Info").Contains("Guild \"Wolves\""), 100));
                string card = game.Tree("UICamera/RoleInfoPanel(Clone)/Top/Info");
                Assert.Contains("Name \"LookBeta\"", card);
                Assert.Contains("Level \"7\"", card);

                game.Run("click UICamera/RoleInfoPanel(Clone)/Buttons/InformPlayer");
                Assert.True(game.FramesUntil(() => GameObject.Find("UICamera/InformPlayerPanel(Clone)") != null, 30));
                game.Run("type UICamera/InformPlayerPanel(Clone)/UIFrame/Input spam in world");
                game.Run("click UICamera/InformPlayerPanel(Clone)/UIFrame/InformBtn");
                // The report only goes out after the confirmation's Yes button. Until then Reports
                // must not grow.
                Assert.True(game.FramesUntil(() => GameObject.Find("UICamera/MessagePanel(Clone)/hideNode/Bg/Yes") != null, 30));
                game.Run("click UICamera/MessagePanel(Clone)/hideNode/Bg/Yes");
                Assert.True(game.FramesUntil(() => game.Server.World.Reports.Count > reports, 100));
                ServerReport report = game.Server.World.Reports.Last();
                Assert.Equal("LookBeta", report.Against);
                Assert.Equal("spam in world", report.Text);
                // The report also carries the chat line it was made from, besides the reported
                // name, the typed text and the sender.
                Assert.Equal("anyone here?", report.Quote);
                Assert.Equal(API.Role.Name, report.From.Name);
                Assert.False(API.UIService.StateRunning<InformPlayerPanelService>());

                game.Run("click UICamera/RoleInfoPanel(Clone)/Close");
                game.Run("click UICamera/ChatPanel(Clone)/Close");
                Assert.False(API.UIService.StateRunning<RoleInfoPanelService>());
            }
        }
    

        [Fact]
        public void UnknownNamesGetNoProfileAndReportsAgainstThemAreNotKept()
        {
            game.InGame();
            using (OtherPlayer beta = new OtherPlayer(game.Server, "ask-beta", "AskBeta", 3))
            {
                int reports = game.Server.World.Reports.Count;
                // Sub-request 3 reports an unknown name. The report goes out before the profile
                // requests.
                Civilization.Core.Var.VarStore report = Civilization.Core.Var.VarStore.CreateVarStore();
                report.AddInt(3);
                report.AddWideStr("NobodyAtAll");
                report.AddInt(1);
                report.AddWideStr("text");
                report.AddWideStr(string.Empty);
                beta.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_PLAYER, report);
                // The unknown name is asked about first and the client's own role second, so an
                // answer to the unknown name would be taken first.
                foreach (string name in new[] { "NobodyAtAll", API.Role.Name })
                {
                    Civilization.Core.Var.VarStore ask = Civilization.Core.Var.VarStore.CreateVarStore();
                    ask.AddInt(2);
                    ask.AddWideStr(name);
                    beta.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_PLAYER, ask);
                }
                // Only the known name is answered: the first profile to come is the player's.
                Civilization.Core.Var.VarStore profile = beta.TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_SERVER_PLAYER);
                // The first profile taken names the client's role, so the unknown name got no
                // answer, and the report against it did not add to Reports.
                Assert.Equal(2, profile.GetInt(2));
                Assert.Equal(API.Role.Name, profile.GetWideStr(4));
                Assert.Equal(reports, game.Server.World.Reports.Count);
            }
        }
    }
}
