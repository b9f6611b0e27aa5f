/*
 * Drives the shared running game's UI through the path from a chat line to another lord's panel. A
 * second player joins the in-process server and says a line in world chat. The test clicks that
 * line's portrait to open the player's card, then the card's portrait to open the lord panel.
 * There it checks the name, level, nobility and a medal against values set on the server
 * beforehand. Panels are found by path under UICamera and read through mGame.Tree text dumps, and
 * all three are closed at the end so no panel service is left running for other tests.
 */
using System.Linq;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Chat;
using Civilization.GameLogic.Service;
using Civilization.Tests.Social;
using Civilization.Tests.Support;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Xunit;

namespace Civilization.Tests.Profile
{
    /// <summary>
    /// Another lord's panel (job 43): from a chat line's portrait, the player's card, and from its
    /// portrait the lord panel of that player, with the rank and the medals the server holds for
    /// it (125/220).
    /// </summary>
    [Collection("Game")]
    public class OtherLordTests
    {
        private const string Card = "UICamera/RoleInfoPanel(Clone)";
        private const string OtherLord = "UICamera/OtherLordPanel(Clone)";

        private readonly RunningGame mGame;

        public OtherLordTests(RunningGame game)
        {
            mGame = game;
        }

        /// <summary>
        /// Returns null when the chat list isn't open or the line isn't among the rendered ones.
        /// Otherwise it returns the line's root, the grandparent of the text whose parent is named
        /// Content, which holds the Head button.
        /// </summary>
        private static Transform ChatLine(string content)
        {
            GameObject list = GameObject.Find("UICamera/ChatPanel(Clone)/Right/LoopVerticalScrollRect");
            if (list == null)
                return null;
            CText line = list.GetComponentsInChildren<CText>().FirstOrDefault(t => t.text == content && t.transform.parent.name == "Content");
            return line == null ? null : line.transform.parent.parent;
        }

        [Fact]
        public void AnotherLordsPanelShowsTheRankAndTheMedalsTheServerHoldsForIt()
        {
            mGame.InGame();
            GameChat.Ready(mGame);
            using (OtherPlayer gamma = new OtherPlayer(mGame.Server, "lord-gamma", "LordGamma", 7))
            {
                ServerRole other = mGame.Server.World.FindRole("LordGamma");
                // Set on the server before the panel opens, so the panel can only show Nobility_5
                // by reading it from there.
                other.SetProp("PlayerNobility", VAR_TYPE.VAR_TYPE_INT, 5);
                // The medal it shows, as its 348 would have set it.
                ServerTable medals = other.Tables[ServerWorld.MEDAL_TABLE];
                // The medal row is rebuilt value by value with column 3 replaced by the short 1,
                // keeping every other column as it was.
                int row = medals.Rows.FindIndex(r => r.GetString(0) == "Medal1002");
                VarStore shown = VarStore.CreateVarStore();
                for (int c = 0; c < medals.Rows[row].GetCount(); c++)
                {
                    if (c == 3)
                        shown.AddShort(1);
                    else
                        shown.AddVar(medals.Rows[row].GetVar(c));
                }
                medals.Rows[row] = shown;

                Social.Hud.Click(mGame, Social.Hud.Chat);
                gamma.Say("greetings, neighbour");
                // The data service must hold the line before the UI is searched for it, up to 200
                // frames.
                Assert.True(mGame.FramesUntil(() => API.DataService.Get<ChatDataService>().GetChatDataList(ChatTypeData.CHATROOMTYPE_WORLD).Any(l => l.Context == "greetings, neighbour"), 200));
                // When the line isn't rendered yet, NewMsg is clicked so that it appears before
                // its portrait is clicked.
                if (ChatLine("greetings, neighbour") == null)
                    mGame.Run("click UICamera/ChatPanel(Clone)/NewMsg");
                ChatLine("greetings, neighbour").Find("Head").GetComponent<Button>().onClick.Invoke();
                Assert.True(mGame.FramesUntil(() => mGame.Tree(Card + "/Top/Info").Contains("Name \"LordGamma\""), 100));

                mGame.Run("click " + Card + "/Top/HeadBg");
                Assert.True(mGame.FramesUntil(() => mGame.Tree(OtherLord).Contains("Text \"Nobility_5\""), 100));
                string panel = mGame.Tree(OtherLord);
                Assert.Contains("Name \"LordGamma\"", panel);
                // Level 7 is the one given to OtherPlayer above.
                Assert.Contains("Value \"7\"", mGame.Tree(OtherLord + "/Main/Info/Level"));
                Assert.True(mGame.FramesUntil(() => mGame.Tree(OtherLord + "/Main/PlayerCollections").Contains("name \"Medal1002\""), 30));

                // Closing goes innermost first: the lord panel, then the card, then the chat.
                mGame.Run("click " + OtherLord + "/UIFrame/btnClose");
                mGame.Run("click " + Card + "/Close");
                mGame.Run("click UICamera/ChatPanel(Clone)/Close");
                Assert.False(API.UIService.StateRunning<OtherLordPanelService>());
                Assert.False(API.UIService.StateRunning<RoleInfoPanelService>());
            }
        }
    }
}
