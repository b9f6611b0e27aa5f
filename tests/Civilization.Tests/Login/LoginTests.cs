using System;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Manager;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Login
{
    /// <summary>
    /// Login and role creation (jobs 1 and 2) as the player goes through them: account and
    /// password typed into the login panel, EnterGame, the server's role list and the player's
    /// add_object (NetLoginConnect), the create panel's name and start region for a new account,
    /// and the switch into the main scene.
    /// </summary>
    [Collection("Game")]
    public class LoginTests
    {
        private readonly RunningGame mGame;

        public LoginTests(RunningGame game)
        {
            mGame = game;
        }

        private static int Prop(ServerRole role, string name)
        {
            return role.Props.ContainsKey(name) ? role.Props[name].GetInt() : -1;
        }

        [Fact]
        public void NewAccountCreatesItsRoleChoosesItsRegionAndEntersTheMainScene()
        {
            mGame.InGame();

            Assert.Equal(SceneManager.SceneType.MainScene, RunningGame.Scene);
            ServerAccount account = mGame.Server.World.FindAccount(RunningGame.Account);
            ServerRole role = Assert.Single(account.Roles);
            Assert.Equal(RunningGame.RoleName, role.Name);
            Assert.NotNull(role.Province);
            Assert.Contains(role, role.Province.Cities);
            Assert.Equal(0, Prop(role, "FirstLoginFlag"));
            Assert.Equal(1, Prop(role, "IsMainCityExist"));
            Assert.Single(role.Tables[RecordNameDefine.RECORDNAME_CITY].Rows);
            Assert.Equal(RunningGame.RoleName, API.Role.Name);
            Assert.True(API.Role.IsAlreadyChooseProvince());
            Assert.True(API.Role.IsMainCityExist);
        }

        [Fact]
        public void RoleWithItsRegionGoesStraightFromLoginToTheMainScene()
        {
            mGame.InGame();
            mGame.AtLogin();
            Assert.Contains("EnterGame", mGame.Tree("UICamera/LoginPanel(Clone)"));

            int start = mGame.Log.Length;
            mGame.LogIn(RunningGame.Account, RunningGame.Password);
            Assert.True(mGame.FramesUntil(() => RunningGame.Scene == SceneManager.SceneType.MainScene, 300));

            string log = mGame.Log.Substring(start);
            Assert.Contains("on_normal_entry_game", log);
            Assert.DoesNotContain("The current scene = CreatScene", log);
            Assert.Single(mGame.Server.World.FindAccount(RunningGame.Account).Roles[0].Tables[RecordNameDefine.RECORDNAME_CITY].Rows);
        }
    }
}
