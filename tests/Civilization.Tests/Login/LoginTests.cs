/*
 * Drives the shared running game through login and role creation by typing and clicking UI paths,
 * then checks the client's scene and API.Role against the server's world. Every test in the "Game"
 * collection shares one RunningGame, so each test first puts the game where it needs it with
 * InGame or AtLogin. Tests that log in with other accounts end with AtLogin so the next test finds
 * the login panel. Log checks search only text written after a length taken just before the
 * action, so earlier tests' output is ignored. Province capacities are shared world state, so the
 * test that lowers them restores them in a finally block.
 */
using System;
using System.Collections.Generic;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Manager;
using Civilization.Lanuch.SystemText;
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
        /// <summary>
        /// The fixture shared by the whole collection; its scene, log and server world carry over
        /// from test to test.
        /// </summary>
        private readonly RunningGame mGame;

        public LoginTests(RunningGame game)
        {
            mGame = game;
        }

        /// <summary>
        /// Returns -1 when the role lacks the property, so a missing property fails the assertion
        /// that compares it instead of throwing. For example, a role without "FirstLoginFlag" gives
        /// -1, and Assert.Equal(0, -1) fails.
        /// </summary>
        private static int Prop(ServerRole role, string name)
        {
            return role.Props.ContainsKey(name) ? role.Props[name].GetInt() : -1;
        }

        [Fact]
        public void NewAccountCreatesItsRoleChoosesItsRegionAndEntersTheMainScene()
        {
            // InGame leaves the fixture account logged in and its role in the main scene. The
            // assertions below check that the server side and the client's API.Role describe that
            // same role.
            mGame.InGame();

            Assert.Equal(SceneManager.SceneType.MainScene, RunningGame.Scene);
            ServerAccount account = mGame.Server.World.FindAccount(RunningGame.Account);
            // Assert.Single checks that the account has exactly one role and returns that role.
            ServerRole role = Assert.Single(account.Roles);
            Assert.Equal(RunningGame.RoleName, role.Name);
            Assert.Equal(1, Prop(role, "PhotoID"));
            Assert.NotNull(role.Province);
            // The role must be listed among its own province's cities, not only point to the
            // province.
            Assert.Contains(role, role.Province.Cities);
            // The flag reads 0 once a region is chosen; the wanderer test shows it still at 1 for
            // a role that left before choosing.
            Assert.Equal(0, Prop(role, "FirstLoginFlag"));
            Assert.Equal(1, Prop(role, "IsMainCityExist"));
            // Exactly one city row: the main city made when the region was chosen.
            Assert.Single(role.Tables[RecordNameDefine.RECORDNAME_CITY].Rows);
            Assert.Equal(RunningGame.RoleName, API.Role.Name);
            Assert.True(API.Role.IsAlreadyChooseProvince());
            Assert.True(API.Role.IsMainCityExist);
        }

        [Fact]
        public void RoleWithItsRegionGoesStraightFromLoginToTheMainScene()
        {
            // Entering first makes sure the role exists with its region. AtLogin then returns to
            // the login panel, so the next login is a repeat entry.
            mGame.InGame();
            mGame.AtLogin();
            Assert.Contains("EnterGame", mGame.Tree("UICamera/LoginPanel(Clone)"));

            // Marks where this login's log output starts.
            int start = mGame.Log.Length;
            mGame.LogIn(RunningGame.Account, RunningGame.Password);
            // Waits up to 300 frames for the switch to the main scene.
            Assert.True(mGame.FramesUntil(() => RunningGame.Scene == SceneManager.SceneType.MainScene, 300));

            string log = mGame.Log.Substring(start);
            Assert.Contains("on_normal_entry_game", log);
            // A role that already has its region must never pass through the create scene.
            Assert.DoesNotContain("The current scene = CreatScene", log);
            // The repeat entry must not add a second city row.
            Assert.Single(mGame.Server.World.FindAccount(RunningGame.Account).Roles[0].Tables[RecordNameDefine.RECORDNAME_CITY].Rows);
        }
        /// <summary>
        /// Prefix ends in "/" so control names can be appended directly.
        /// </summary>
        private const string Account = "UICamera/LoginPanel(Clone)/UI/ChildAccountPanel/";
        private const string MessageBox = "UICamera/MessagePanel(Clone)";

        [Fact]
        public void EmptyAccountEndsInTheClientsOwnPromptWithoutAskingTheServer()
        {
            mGame.AtLogin();
            int start = mGame.Log.Length;
            // Switches the login panel to its account panel, where the inputs and SureAccount
            // live.
            mGame.Run("click UICamera/LoginPanel(Clone)/UI/ChildLoginPanel/SnailAccount");
            // "type" with no text leaves the account input empty, while the password below is
            // filled.
            mGame.Run("type " + Account + "AccountInput");
            mGame.Run("type " + Account + "PasswordInput secret");
            mGame.Run("click " + Account + "SureAccount");
            mGame.Frames(10);

            // The prompt key is in the UI tree and the scene is still login. No "ConnectTo ::"
            // line after the start mark shows that no connection was tried.
            Assert.Contains("sys_account_password_is_empty", mGame.Tree("UICamera"));
            Assert.Equal(SceneManager.SceneType.LoginScene, RunningGame.Scene);
            Assert.DoesNotContain("ConnectTo ::", mGame.Log.Substring(start));
        }

        /// <summary>
        /// The prompt is a tip of the system tips panel, whose items take their curves from the
        /// panel's prefab: a second tip lifts the first into the next slot, and each fades out
        /// and clears its text.
        /// </summary>
        [Fact]
        public void PromptTipRisesAsTheNextComesAndFadesOut()
        {
            mGame.AtLogin();
            int start = mGame.Log.Length;
            // Two confirms with an empty account, 10 frames apart, raise two prompts, so the first
            // tip should be lifted by the second.
            mGame.Run("click UICamera/LoginPanel(Clone)/UI/ChildLoginPanel/SnailAccount");
            mGame.Run("type " + Account + "AccountInput");
            mGame.Run("click " + Account + "SureAccount");
            mGame.Frames(10);
            mGame.Run("click " + Account + "SureAccount");
            mGame.Frames(10);

            SystemTextItem[] items = UnityEngine.GameObject.Find("UICamera/SystemTipsPanel(Clone)").GetComponentsInChildren<SystemTextItem>();
            // Index 1 is the slot the first tip moves to when the second arrives; its height is
            // checked against the prefab's curve, within one decimal place.
            SystemTextItem first = Array.Find(items, i => i.Index == 1);
            Assert.NotNull(first);
            Assert.Equal(54f, first.transform.localPosition.y, 1);
            Assert.Equal("sys_account_password_is_empty", first.Content);
            // The newer tip holds slot 0.
            Assert.NotNull(Array.Find(items, i => i.Index == 0));

            // Waits up to 120 frames until every tip reports Index -1, then checks that the prompt
            // text is gone from the tree.
            Assert.True(mGame.FramesUntil(() => Array.TrueForAll(items, i => i.Index == -1), 120));
            Assert.DoesNotContain("sys_account_password_is_empty", mGame.Tree("UICamera"));
            Assert.DoesNotContain("Exception", mGame.Log.Substring(start));
            // No exception, and no log line naming posCurve, during the whole sequence.
            Assert.DoesNotContain("posCurve", mGame.Log.Substring(start));
        }

        [Fact]
        public void WrongPasswordIsRefusedWithTheClientsPromptAndLeavesTheGameAtLogin()
        {
            // The fixture role is created first, so the account exists and only the password is
            // wrong.
            mGame.InGame();
            mGame.AtLogin();
            mGame.LogIn(RunningGame.Account, "not-" + RunningGame.Password);
            // Waits up to 200 frames for the message box to show the error code text.
            Assert.True(mGame.FramesUntil(() => mGame.Tree(MessageBox).Contains("ErrorCode51002"), 200));

            // Closing the box must leave the game on the login scene with EnterGame still shown.
            mGame.Run("click " + MessageBox + "/hideNode/Bg/Close");
            mGame.Frames(10);
            Assert.Equal(SceneManager.SceneType.LoginScene, RunningGame.Scene);
            Assert.Contains("EnterGame", mGame.Tree("UICamera/LoginPanel(Clone)"));
        }

        [Fact]
        public void TakenRoleNameIsRefusedAndTheCreatePanelLetsThePlayerTryAgain()
        {
            mGame.InGame();
            mGame.AtLogin();
            // "rival" has no role yet, so its login opens the create panel's name step.
            mGame.LogIn("rival", "rival-pw");
            Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera/CreatPowerPanel(Clone)/NameNode").Contains("SureAccount"), 300));

            // Types the name InGame already gave the fixture role, so the server refuses it as
            // taken.
            mGame.Run("type UICamera/CreatPowerPanel(Clone)/NameNode/Creat/name " + RunningGame.RoleName);
            mGame.Run("click UICamera/CreatPowerPanel(Clone)/NameNode/Creat/SureAccount");
            // The message box shows the code from the server's ERROR_ROLE_NAME_USED constant.
            Assert.True(mGame.FramesUntil(() => mGame.Tree(MessageBox).Contains("ErrorCode" + ServerWorld.ERROR_ROLE_NAME_USED), 200));
            mGame.Run("click " + MessageBox + "/hideNode/Bg/Close");
            mGame.Frames(5);

            Assert.Equal(SceneManager.SceneType.CreatScene, RunningGame.Scene);
            // The name step's confirm button is still there for another try, and the server
            // created no role for rival.
            Assert.Contains("SureAccount [button]", mGame.Tree("UICamera/CreatPowerPanel(Clone)/NameNode"));
            Assert.Empty(mGame.Server.World.FindAccount("rival").Roles);
            // Back to login so the shared game goes on from there.
            mGame.AtLogin();
        }
        [Fact]
        public void RoleThatLeftBeforeChoosingItsRegionComesBackToTheProvinceMap()
        {
            const string create = "UICamera/CreatPowerPanel(Clone)";
            mGame.AtLogin();
            mGame.LogIn("wanderer", "wanderer-pw");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(create).Contains("SureAccount"), 300));
            // Names the role. ButtonSure appearing below means the region map is up, and AtLogin
            // then leaves before a region is chosen.
            mGame.Run("type " + create + "/NameNode/Creat/name Wanderer");
            mGame.Run("click " + create + "/NameNode/Creat/SureAccount");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(create).Contains("ButtonSure"), 300));
            mGame.AtLogin();

            mGame.LogIn("wanderer", "wanderer-pw");
            // The second login goes straight to the map; the name step never appears.
            Assert.True(mGame.FramesUntil(() => mGame.Tree(create).Contains("ButtonSure"), 300));
            Assert.DoesNotContain("SureAccount", mGame.Tree(create));
            Assert.True(mGame.FramesUntil(() => mGame.Tree(create + "/MapNode/SelectArea").Contains("[toggle on]"), 300));
            // The map names its four regions (WorldTextsBorn) over the provinces' states.
            Assert.True(mGame.FramesUntil(() => mGame.Tree(create + "/MapNode/Image/DragMap/Attach/TextTags").Contains("\"SuperRegion4\""), 100), mGame.Tree(create + "/MapNode"));
            // The log never reports these map objects as already existing, so opening the map a
            // second time did not build them again.
            Assert.DoesNotContain("WorldTextsBornHas Exist", mGame.Log);
            Assert.DoesNotContain("CreateRole_ProvinceStateHas Exist", mGame.Log);
            // On the server the role stays without a province, and its first-login flag is still
            // 1.
            ServerRole role = Assert.Single(mGame.Server.World.FindAccount("wanderer").Roles);
            Assert.Null(role.Province);
            Assert.Equal(1, Prop(role, "FirstLoginFlag"));
            // The shared game goes on with the fixture's role only.
            mGame.AtLogin();
        }
        [Fact]
        public void FullProvinceIsRefusedWithTheClientsPromptAndTheRoleStaysOnTheMap()
        {
            const string create = "UICamera/CreatPowerPanel(Clone)";
            mGame.AtLogin();
            mGame.LogIn("latecomer", "latecomer-pw");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(create).Contains("SureAccount"), 300));
            mGame.Run("type " + create + "/NameNode/Creat/name Latecomer");
            mGame.Run("click " + create + "/NameNode/Creat/SureAccount");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(create).Contains("ButtonSure"), 300));

            // Saves each province's capacity, then sets it to the current city count so every
            // province is full.
            List<ServerProvince> provinces = mGame.Server.World.Provinces;
            int[] capacities = provinces.ConvertAll(p => p.Capacity).ToArray();
            provinces.ForEach(p => p.Capacity = p.Cities.Count);
            try
            {
                // Choosing a region now meets only full provinces, and the client shows its
                // ProvinceIsFull prompt.
                mGame.ChooseStartRegion();
                Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera").Contains("CreateRole_ProvinceIsFull"), 100));
            }
            finally
            {
                // Restored in finally so a failed assertion cannot leave the shared world full for
                // later tests.
                for (int i = 0; i < provinces.Count; i++)
                    provinces[i].Capacity = capacities[i];
            }
            Assert.Equal(SceneManager.SceneType.CreatScene, RunningGame.Scene);
            // The refused role stays in the create scene with no province.
            Assert.Null(Assert.Single(mGame.Server.World.FindAccount("latecomer").Roles).Province);
            mGame.AtLogin();
        }
    }
}
