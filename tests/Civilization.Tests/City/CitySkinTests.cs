using System.Linq;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.Tests.Support;
using GameServerStandIn;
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
            OpenSkins();
            string panel = mGame.Tree(Skin);
            mGame.Run("click " + Skin + "/UIFrame/Close");
            mGame.Run("click " + Lord + "/UIFrame/btnClose");

            // Two inner styles in the table; the role's own (the European, 0) is selected and in use.
            Assert.Equal(2, panel.Split('\n').Count(l => l.Contains("Item(Clone)")));
            Assert.Contains("Desc \"StyleName_01\"", panel);
            Assert.Contains("BtnChange [button disabled]", panel);
        }

        /// <summary>
        /// On the outer tab, the priced style is bought once the role has the silver (with none,
        /// the server refuses and the buy button stays), then used as the role's outer city style.
        /// </summary>
        [Fact]
        public void AnOuterStyleIsBoughtForSilverThenUsed()
        {
            OpenSkins();
            mGame.Run("toggle " + Skin + "/UIFrame/ToggleGroup/Outer");
            mGame.Frames(1);
            mGame.Run("click " + Skin + "/MainPart/DisplayNode/List/Viewport/Content/loopGrid/Item(Clone)[1]");
            Assert.Contains("Desc \"OuterStyleName_21\"", mGame.Tree(Skin));
            ServerRole role = mGame.Server.World.FindAccount(RunningGame.Account).Roles[0];
            ServerTable capital = role.Tables[ServerWorld.CAPITAL_REC];
            int row = capital.Rows.FindIndex(r => r.GetInt(0) == ServerWorld.CAPITAL_SILVER);
            VarStore silver = capital.Rows[row];
            VarStore none = VarStore.CreateVarStore();
            none.AddInt(ServerWorld.CAPITAL_SILVER);
            none.AddString(silver.GetString(1));
            none.AddInt64(0L);
            capital.Rows[row] = none;
            try
            {
                Buy();
                Assert.Contains("BtnGoTo", mGame.Tree(Skin + "/MainPart/Prop"));
            }
            finally
            {
                capital.Rows[row] = silver;
            }
            Buy();
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Skin + "/MainPart/Prop").Contains("BtnChange [button]"), 30));
            Assert.Equal(silver.GetInt64(2) - 100, ServerWorld.CapitalOf(role, ServerWorld.CAPITAL_SILVER));
            mGame.Run("click " + Skin + "/MainPart/Prop/BtnChange");
            Assert.True(mGame.FramesUntil(() => API.Role.OuterCityStyle == 2, 30));
            mGame.Run("click " + Skin + "/UIFrame/Close");
        }

        /// <summary>The lord panel's skin button; the list once the earlier one's items have gone.</summary>
        private void OpenSkins()
        {
            mGame.InGame();
            mGame.Run("click UICamera/MainPanel(Clone)/LeftTopPart/Portrait/btnPortrait");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Lord).Contains("BtnPortrait"), 30));
            mGame.Run("click " + Lord + "/Main/BtnPortrait");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Skin).Contains("Item(Clone)"), 30));
            mGame.Frames(1);
        }

        private void Buy()
        {
            mGame.Run("click " + Skin + "/MainPart/Prop/BtnGoTo");
            mGame.Run("click UICamera/MessagePanel(Clone)/hideNode/Bg/Yes");
            mGame.Frames(10);
        }
    }
}
