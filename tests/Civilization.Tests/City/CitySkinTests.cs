using System.Linq;
using Civilization.Tests.Support;
using Xunit;

namespace Civilization.Tests.City
{
    /// <summary>
    /// The city skins as the lord panel opens them: the skin panel lists the styles of the style
    /// table for the tab, with the one the role uses selected.
    /// </summary>
    [Collection("Game")]
    public class CitySkinTests
    {
        private readonly RunningGame mGame;

        public CitySkinTests(RunningGame game)
        {
            mGame = game;
        }

        private const string Lord = "UICamera/LordPanel(Clone)";
        private const string Skin = "UICamera/ChangeSkinPanel(Clone)";

        [Fact]
        public void TheLordPanelsSkinButtonListsTheInnerStylesWithTheOneInUseSelected()
        {
            mGame.InGame();
            mGame.Run("click UICamera/MainPanel(Clone)/LeftTopPart/Portrait/btnPortrait");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Lord).Contains("BtnPortrait"), 30));
            mGame.Run("click " + Lord + "/Main/BtnPortrait");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Skin).Contains("Item(Clone)"), 30));
            string panel = mGame.Tree(Skin);
            mGame.Run("click " + Skin + "/UIFrame/Close");
            mGame.Run("click " + Lord + "/UIFrame/btnClose");

            // Two inner styles in the table; the role's own (the European, 0) is selected and in use.
            Assert.Equal(2, panel.Split('\n').Count(l => l.Contains("Item(Clone)")));
            Assert.Contains("Desc \"StyleName_01\"", panel);
            Assert.Contains("BtnChange [button disabled]", panel);
        }
    }
}
