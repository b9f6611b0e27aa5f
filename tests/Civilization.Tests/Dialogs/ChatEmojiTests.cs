using System.Linq;
using Civilization.GameLogic;
using Civilization.GameLogic.Service;
using Civilization.Tests.Social;
using Civilization.Tests.Support;
using Xunit;

namespace Civilization.Tests.Dialogs
{
    /// <summary>
    /// Chat's emoji (job 54): the chat panel's emoji button opens the emoji list of the game
    /// config's ChatEmoji; one picked goes into the line being written, and the line goes to the
    /// room with it and comes back with the emoji's picture.
    /// </summary>
    [Collection("Game")]
    public class ChatEmojiTests
    {
        private const string Chat = "UICamera/ChatPanel(Clone)/";

        private readonly RunningGame mGame;

        public ChatEmojiTests(RunningGame game)
        {
            mGame = game;
        }

        [Fact]
        public void AnEmojiPickedFromTheListGoesIntoTheLineAndToTheRoom()
        {
            mGame.InGame();
            GameChat.Ready(mGame);
            mGame.Click(Social.Hud.Chat);
            mGame.Click(Chat + "Right/Input/EmojiBtn");
            Assert.Equal(3, mGame.Tree(Chat + "EmojiPanel/EmojiScroll").Split("Cell(Clone)").Length - 1);
            mGame.Run("type " + Chat + "Right/Input/CInputField hi");
            mGame.Click(Chat + "EmojiPanel/EmojiScroll/Cell(Clone)[1]");
            Assert.Contains("[input \"hi[Emoji_02]\"]", mGame.Tree(Chat + "Right/Input/CInputField"));
            mGame.Click(Chat + "Right/Input/SendBtn");
            Assert.True(mGame.FramesUntil(() => mGame.Server.Chat.RoomLines(1).LastOrDefault().Value == "hi[Emoji_02]", 200));
            // The room's line shows the emoji as the atlas's picture.
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Chat + "Right").Contains("Text \"hi<quad name=Emoji_02 "), 60));
            // The world channel's cooldown passes before the next line.
            ChatDataService chat = API.DataService.Get<ChatDataService>();
            Assert.True(mGame.FramesUntil(() => chat.WroldChatCD <= 0, 600));
            mGame.Click(Chat + "Close");
            Assert.False(API.UIService.StateRunning<ChatPanelService>());
        }
    }
}
