using System;
using Civilization.GameLogic.Manager;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.City
{
    /// <summary>
    /// The way into the main city from the world's HUD, and back out to the world after each test,
    /// as the other tests expect to find the game.
    /// </summary>
    public abstract class CityTestsBase : IDisposable
    {
        protected readonly RunningGame game;

        // The world's map finishes a few frames after its HUD shows.
        private const int WorldSettleFrames = 30;

        protected CityTestsBase(RunningGame game)
        {
            this.game = game;
        }

        /// <summary>The world's HUD up again.</summary>
        private bool WorldReady()
        {
            return game.Tree("UICamera/MainPanel(Clone)/LeftTopPart").Contains("worldnode");
        }

        public void Dispose()
        {
            if (RunningGame.Scene != SceneManager.SceneType.MainCityScene)
                return;
            game.Run("click UICamera/MainPanel(Clone)/RightBottomPart/CityButton");
            game.FramesUntil(() => RunningGame.Scene == SceneManager.SceneType.MainScene && WorldReady(), 300);
            game.Frames(WorldSettleFrames);
        }

        protected const string BuildFunc = "UICamera/BuildFunctionPanel(Clone)/Root/";

        /// <summary>A tap on the building of a plot (an open menu closed first); its menu, once laid out.</summary>
        protected string TapBuilding(string name)
        {
            if (game.Tree("UICamera").Contains("BuildFunctionPanel(Clone)"))
                game.Run("click " + BuildFunc.Replace("Root/", "BG"));
            game.Run("click BuildRoot/" + name);
            game.Frames(3);
            return game.Tree(BuildFunc.TrimEnd('/'));
        }

        /// <summary>The menu entry of a function, as Func_id_index.</summary>
        protected static string FuncPath(string menu, int funcId)
        {
            int at = menu.IndexOf("Func_" + funcId + "_", StringComparison.Ordinal);
            int end = menu.IndexOfAny(new[] { '\n', '\r', ' ' }, at);
            return menu.Substring(at, end - at);
        }

        protected ServerRole Role
        {
            get { return game.Server.World.FindAccount(RunningGame.Account).Roles[0]; }
        }

        /// <summary>
        /// Into the game, then the HUD's city button, until the city's buildings stand.
        /// </summary>
        protected void EnterCity()
        {
            game.InGame();
            if (RunningGame.Scene != SceneManager.SceneType.MainCityScene)
            {
                Assert.True(game.FramesUntil(() => game.Tree("UICamera/MainPanel(Clone)/RightBottomPart").Contains("CityButton"), 200));
                game.Run("click UICamera/MainPanel(Clone)/RightBottomPart/CityButton");
            }
            Assert.True(game.FramesUntil(() => game.Tree("BuildRoot").Contains("Build_12_"), 300), game.Tree(""));
        }
    }
}
