using Civilization.Core.Helpers;
using Civilization.GameLogic;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.UI;
using Civilization.Tests.Support;
using Civilization.Tests.World;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.UI.Extends;
using Xunit;

namespace Civilization.Tests.War
{
    /// <summary>
    /// The world tile's menu over the role's cities, as the war tests use it: a tap on a city opens
    /// the menu once the city's tile has come, and a menu button is pressed by its text.
    /// </summary>
    public static class WarMenu
    {
        public const string Menu = "UICamera/RedeployPanel(Clone)";

        /// <summary>The role's main city, the game in the world scene.</summary>
        public static ServerWorld.WorldCity MainCity(RunningGame game)
        {
            ToWorld(game);
            return game.Server.World.WorldCities().Find(c => c.Owner.Name == RunningGame.RoleName && c.Main);
        }

        /// <summary>
        /// The world scene from the HUD's city button; the button takes a click once its cooldown
        /// since the city's entry has passed, so it is clicked again until the scene switches.
        /// </summary>
        public static void ToWorld(RunningGame game)
        {
            game.InGame();
            for (int i = 0; i < 4 && RunningGame.Scene == SceneManager.SceneType.MainCityScene; i++)
            {
                game.FramesUntil(() => game.Tree("UICamera/MainPanel(Clone)").Contains("CityButton"), 200);
                game.Run("click UICamera/MainPanel(Clone)/RightBottomPart/CityButton");
                game.FramesUntil(() => RunningGame.Scene == SceneManager.SceneType.MainScene, 100);
            }
            WorldSceneTests.ToWorld(game);
        }

        /// <summary>Opens the menu over the tile, its details shown.</summary>
        public static void Open(RunningGame game, int x, int y)
        {
            ToWorld(game);
            if (API.UIService.StateRunning<RedeployPanelService>())
                API.UIService.Close<RedeployPanelService>();
            Assert.True(game.FramesUntil(() => WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)x, (ushort)y) != null, 200));
            TileMenuTests.TapTile(x, y);
            Assert.True(game.FramesUntil(() => game.Tree(Menu).Contains("durability [slider"), 200), game.Tree("UICamera"));
            game.Frames(10);
        }

        /// <summary>
        /// The path of the menu's button whose text is the key (RedeployButton and the button's
        /// id), or null when the menu shows none.
        /// </summary>
        public static string Button(string key)
        {
            Transform btns = GameObject.Find("UICamera").transform.Find("RedeployPanel(Clone)/UI/SubGo/btns");
            int index = 0;
            for (int i = 0; btns != null && i < btns.childCount; i++)
            {
                Transform child = btns.GetChild(i);
                if (!child.gameObject.activeSelf || child.name != "Button(Clone)")
                    continue;
                CText text = API.UITools.GetChild<CText>("Text", child.gameObject);
                if (text != null && text.text == key)
                    return Menu + "/UI/SubGo/btns/Button(Clone)[" + index + "]";
                index++;
            }
            return null;
        }

        /// <summary>
        /// Presses the menu's button of that key, once the menu shows it.
        /// </summary>
        public static void Press(RunningGame game, string key)
        {
            Assert.True(game.FramesUntil(() => Button(key) != null, 100), game.Tree(Menu));
            game.Click(Button(key));
        }
    }
}
