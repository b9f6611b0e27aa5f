/*
 * Tests the player's own profile and city flows in the shared running game. Clicks go through
 * mGame.Run by UI path, and results are checked both on the server's role (Role(), its props and
 * tables) and in the client's API state, polled with FramesUntil. Requests sent directly with
 * SendCustom check that the server refuses bad input and leaves both sides unchanged. All tests
 * run against one game, so each closes the panels it opened, and the upgrade test puts the city's
 * level and timer back.
 */
using System.Linq;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.Tests.Support;
using Civilization.Tests.War;
using Civilization.Tests.WorldMap;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Profile
{
    /// <summary>
    /// The lord's own profile (job 43): the lord panel, the portrait changed from it (557/1006) and the
    /// frame put on it (316).
    /// </summary>
    [Collection("Game")]
    public class ProfileTests
    {
        private const string Lord = "UICamera/LordPanel(Clone)";
        private const string Portrait = "UICamera/ChangePortraitPanel(Clone)";
        private const string Cells = Portrait + "/Left/Common/TopScrollRect";
        private const string Frames = "UICamera/ChangeFramePanel(Clone)";

        private readonly RunningGame mGame;

        public ProfileTests(RunningGame game)
        {
            mGame = game;
        }

        private ServerRole Role()
        {
            // The test account's first role on the server.
            return mGame.Server.World.FindAccount(RunningGame.Account).Roles[0];
        }

        private int ServerPhoto()
        {
            // A role with no PhotoID prop counts as portrait 1.
            return Role().Props.TryGetValue("PhotoID", out IVar v) ? v.GetInt() : 1;
        }

        /// <summary>The portrait cells' frame buttons, as the tree lists them: true where one may be picked.</summary>
        private bool[] Pickable()
        {
            // For example, four cells with the current portrait second give false in that place
            // and true in the other three.
            return mGame.Tree(Cells).Split('\n').Where(l => l.Contains("Frame [button")).Select(l => !l.Contains("disabled")).ToArray();
        }

        /// <summary>
        /// The portrait panel is closed before the lord panel it was opened from.
        /// </summary>
        private void CloseAll()
        {
            if (mGame.Tree("UICamera").Contains("ChangePortraitPanel(Clone)"))
                mGame.Run("click " + Portrait + "/Close");
            // The newline and two-space indent match only LordPanel as a direct child of UICamera,
            // so OtherLordPanel(Clone), which also contains the name, doesn't count.
            if (mGame.Tree("UICamera").Contains("\n  LordPanel(Clone)"))
                mGame.Run("click " + Lord + "/UIFrame/btnClose");
        }

        [Fact]
        public void APortraitPickedFromTheLordPanelBecomesTheRolesOnTheServerAndInTheList()
        {
            mGame.InGame();
            int before = ServerPhoto();
            mGame.Run("click UICamera/MainPanel(Clone)/LeftTopPart/Portrait/btnPortrait");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Lord).Contains("Value \"" + API.Role.Name + "\""), 30));
            mGame.Run("click " + Lord + "/Main/BtnSkin");
            // The cells load after the panel opens, so the wait is for all four before the one
            // disabled cell is counted.
            Assert.True(mGame.FramesUntil(() => Pickable().Length == 4, 30));
            // The role's own portrait is the one cell that can't be picked.
            Assert.Equal(1, Pickable().Count(p => !p));
            Assert.Contains("BtnChange [button disabled]", mGame.Tree(Portrait + "/Right"));

            // The first cell that may be picked, which is never the current portrait.
            int pick = System.Array.IndexOf(Pickable(), true);
            mGame.Run("click " + Cells + "/Cell(Clone)[" + pick + "]/Frame");
            Assert.Contains("BtnChange [button]", mGame.Tree(Portrait + "/Right"));
            mGame.Run("click " + Portrait + "/Right/BtnChange");

            // The server's PhotoID must change and the client's RoleIconID must follow it.
            Assert.True(mGame.FramesUntil(() => ServerPhoto() != before && API.Role.RoleIconID == ServerPhoto(), 100));
            // The picked cell becomes the disabled one, and still only one cell is disabled.
            Assert.True(mGame.FramesUntil(() => !Pickable()[pick], 30));
            Assert.Equal(1, Pickable().Count(p => !p));
            Assert.Contains("BtnChange [button disabled]", mGame.Tree(Portrait + "/Right"));

            CloseAll();
            Assert.False(API.UIService.StateRunning<ChangePortraitPanelService>());
            Assert.False(API.UIService.StateRunning<LordPanelService>());
        }

        [Fact]
        public void APortraitOutsideTheSystemOnesIsRefused()
        {
            mGame.InGame();
            int before = ServerPhoto();
            VarStore args = VarStore.CreateVarStore();
            // Portrait 99 is outside the system ones; twenty frames give any reply time to arrive
            // before both sides are checked unchanged.
            args.AddInt(1);
            args.AddInt(99);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_SET_PHOTO, args);
            mGame.Frames(20);
            Assert.Equal(before, ServerPhoto());
            Assert.Equal(before, API.Role.RoleIconID);
        }

        private const string Upgrade = "UICamera/UpgradeCityPanel(Clone)";

        private long Res(int type)
        {
            return ServerWorld.ResourceOf(Role(), type);
        }

        private void OpenUpgrade()
        {
            // The tile menu's city upgrade opens the panel so, with the city's uid.
            VarStore city = VarStore.CreateVarStore();
            // The panel is opened with the city's uid as its only argument, and the wait below
            // lasts until its description has loaded.
            city.AddString(API.Role.MainCityUID);
            API.UIService.Open<UpgradeCityPanelService>(city);
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Upgrade).Contains("Des \"UpgradeCityDes_"), 60));
        }

        [Fact]
        public void TheMainCitysUpgradeSpendsItsCostAndCountsDownAndItsCancelGivesTheCostBack()
        {
            mGame.InGame();
            long crop = Res(1), wood = Res(2);
            // An UpgradeEnd of -1 means no upgrade is running.
            Assert.Equal(-1, mGame.Server.World.GrowthOf(Role()).UpgradeEnd);
            OpenUpgrade();
            string tree = mGame.Tree(Upgrade);
            Assert.Contains("Des \"UpgradeCityDes_1\"", tree);
            Assert.Contains("Text \"UpgradeCityPanel003     1/1\"", tree);
            // The cost is shown against the crop held in invariant N0 form; for example, 25000
            // held gives "1,000/25,000".
            Assert.Contains("Text \"1,000/" + crop.ToString("N0", System.Globalization.CultureInfo.InvariantCulture) + "\"", tree);
            Assert.Contains("Text \"UIFacility2\"", tree);

            mGame.Run("click " + Upgrade + "/NextLevel/CButton");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Upgrade).Contains("Text \"BuildDetail004\""), 60));
            // The upgrade takes 1000 of each of the two resources.
            Assert.Equal(crop - 1000, Res(1));
            Assert.Equal(wood - 1000, Res(2));
            Assert.True(mGame.Server.World.GrowthOf(Role()).UpgradeEnd > ServerWorld.Now());
            Assert.Contains("Timer \"00:", mGame.Tree(Upgrade));

            // While it runs, the button cancels it.
            mGame.Run("click " + Upgrade + "/NextLevel/CButton");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Upgrade).Contains("Text \"UIFacility2\""), 60));
            Assert.Equal(crop, Res(1));
            Assert.Equal(wood, Res(2));
            Assert.Equal(-1, mGame.Server.World.GrowthOf(Role()).UpgradeEnd);

            mGame.Run("click " + Upgrade + "/Close");
            Assert.False(API.UIService.StateRunning<UpgradeCityPanelService>());
        }

        [Fact]
        public void AnUpgradeWhoseTimeIsUpRaisesTheLevelAndTheNextNeedsACastleTheCityLacks()
        {
            mGame.InGame();
            ServerWorld.CityGrowth growth = mGame.Server.World.GrowthOf(Role());
            Assert.Equal(1, growth.Level);
            VarStore city = VarStore.CreateVarStore();
            city.AddString(API.Role.MainCityUID);
            try
            {
                // The upgrade is started by the message itself, so the panel is first opened only
                // after its time is set to have run out.
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_ASK_CCG_UPLEVEL, city);
                Assert.True(mGame.FramesUntil(() => growth.UpgradeEnd > 0, 60));
                long crop = Res(1);
                // Moving the end one unit before now lets the level rise to 2 without waiting.
                growth.UpgradeEnd = ServerWorld.Now() - 1;

                OpenUpgrade();
                Assert.True(mGame.FramesUntil(() => mGame.Tree(Upgrade).Contains("Des \"UpgradeCityDes_2\""), 60));
                string tree = mGame.Tree(Upgrade);
                Assert.Equal(2, growth.Level);
                // The castle stands at level 1; level 3 is needed.
                Assert.Contains("Text \"UpgradeCityPanel003     3/<color=#FF0000>1</color>\"", tree);
                // The next level's castle requirement isn't met, so the click is refused with
                // ERROR_RESOURCE_LACK, no upgrade starts and no crop is spent.
                mGame.Refused(ServerWorld.ERROR_RESOURCE_LACK, () => mGame.Run("click " + Upgrade + "/NextLevel/CButton"));
                Assert.Equal(-1, growth.UpgradeEnd);
                Assert.Equal(crop, Res(1));
            }
            finally
            {
                if (API.UIService.StateRunning<UpgradeCityPanelService>())
                    mGame.Run("click " + Upgrade + "/Close");
                // The shared game's city goes back to the level the other tests find.
                growth.Level = 1;
                growth.UpgradeEnd = -1;
            }
        }

        private string ServerCityName(string uid)
        {
            // The city row is found by uid in column 0, and its name is read from column 1 as a
            // wide string.
            return Role().Tables[RecordNameDefine.RECORDNAME_CITY].Rows.Find(r => r.GetString(0) == uid).GetWideStr(1);
        }

        private string ClientCityName(string uid)
        {
            return API.DataService.Get<CityInfoService>().GetCityByUID(uid).strName;
        }

        /// <summary>
        /// The branch city's tile menu's rename button, once the server allows it, opens the rename
        /// panel, which refuses an empty name; the name typed is the city's on the server and in the
        /// client's city list.
        /// </summary>
        [Fact]
        public void ACityRenamedFromItsTileMenuBearsTheNameOnTheServerAndInTheClientsCityList()
        {
            ServerWorld.WorldCity city = CityMoveTests.BranchCity(mGame);
            string before = ServerCityName(city.Uid);
            // The new name differs from the current one, so the rename always changes something,
            // even when run twice.
            string name = before == "Rivermouth" ? "Harbourtown" : "Rivermouth";
            CityMoveTests.OpenMenu(mGame, new IntVector2(city.X, city.Y));
            WarMenu.Press(mGame, "RedeployButton20");
            string panel = "UICamera/RenameCityPanel(Clone)/ChangeName/";
            Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera/RenameCityPanel(Clone)").Contains("Sure"), 100), mGame.Tree("UICamera"));
            // Confirming with no name typed raises the UIRedeploy38 tip and keeps the panel open.
            mGame.Run("click " + panel + "Sure");
            Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera/SystemTipsPanel(Clone)").Contains("UIRedeploy38"), 30));
            Assert.True(API.UIService.StateRunning<RenameCityPanelService>());
            mGame.Run("type " + panel + "name " + name);
            // Confirming with a name closes the panel at once; the server and the client's city
            // list then have to agree on the new name.
            mGame.Run("click " + panel + "Sure");
            Assert.False(API.UIService.StateRunning<RenameCityPanelService>());
            Assert.True(mGame.FramesUntil(() => ServerCityName(city.Uid) == name && ClientCityName(city.Uid) == name, 100));
            // The redeploy panel left open along the menu path is closed.
            API.UIService.Close<RedeployPanelService>();
        }

        [Fact]
        public void ABlankNameOrACityNotTheRolesLeavesTheNamesAsTheyWere()
        {
            mGame.InGame();
            string before = ServerCityName(API.Role.MainCityUID);
            // A blank name for the role's own city, and a name for a city uid the role doesn't
            // hold; both are sent before the single wait.
            foreach (string[] request in new[] { new[] { API.Role.MainCityUID, "  " }, new[] { "nobody_city", "Elsewhere" } })
            {
                VarStore args = VarStore.CreateVarStore();
                args.AddInt(1);
                args.AddString(request[0]);
                args.AddWideStr(request[1]);
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_SUBCITY_NAME_CHANGE, args);
            }
            mGame.Frames(20);
            Assert.Equal(before, ServerCityName(API.Role.MainCityUID));
            Assert.Equal(before, ClientCityName(API.Role.MainCityUID));
        }

        private int ServerFrame()
        {
            // A role with no HeadFrameID prop counts as frame 0.
            return Role().Props.TryGetValue("HeadFrameID", out IVar v) ? v.GetInt() : 0;
        }

        [Fact]
        public void AFrameFreeToAllIsPutOnThePortraitAndAHeldOnlyFrameShowsHowToGetIt()
        {
            mGame.InGame();
            mGame.Run("click UICamera/MainPanel(Clone)/LeftTopPart/Portrait/btnPortrait");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Lord).Contains("BtnSkin"), 30));
            mGame.Run("click " + Lord + "/Main/BtnSkin");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Portrait).Contains("BtnHeadFrame"), 30));
            mGame.Run("click " + Portrait + "/BtnHeadFrame");
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Frames).Contains("Text \"HeadFrame_2\""), 30));
            // Frame 1 must not already be on the role, or the change below would show nothing.
            Assert.NotEqual(1, ServerFrame());

            // The first cell is frame 1, which is free to all, so its change button is enabled.
            mGame.Run("click " + Frames + "/TopScrollRect/Cell(Clone)[0]/HeadBg");
            Assert.Contains("BtnChange [button]", mGame.Tree(Frames + "/Right"));
            mGame.Run("click " + Frames + "/Right/BtnChange");
            // Both the server's HeadFrameID and the client's HeadFrame must become 1.
            Assert.True(mGame.FramesUntil(() => ServerFrame() == 1 && API.Role.HeadFrame == 1, 100));
            Assert.True(mGame.FramesUntil(() => mGame.Tree(Frames + "/Right").Contains("BtnChange [button disabled]"), 30));

            // Frame 2 comes by an item: not held, its way to get it shows instead of the button.
            mGame.Run("click " + Frames + "/TopScrollRect/Cell(Clone)[1]/HeadBg");
            string right = mGame.Tree(Frames + "/Right");
            Assert.Contains("Desc \"HeadFrameDesc_2\"", right);
            Assert.DoesNotContain("BtnChange", right);

            mGame.Run("click " + Frames + "/Close");
            CloseAll();
            Assert.False(API.UIService.StateRunning<ChangeFramePanelService>());
            Assert.False(API.UIService.StateRunning<LordPanelService>());
        }

        [Fact]
        public void AFrameTheRoleDoesNotHoldOrThatIsUnknownIsRefused()
        {
            mGame.InGame();
            int before = ServerFrame();
            foreach (int frame in new[] { 2, 99 })
            {
                VarStore args = VarStore.CreateVarStore();
                // Frame 2 isn't held by the role and 99 is unknown; neither may change the frame
                // on either side.
                args.AddInt(2);
                args.AddInt(frame);
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_HEAD_FRAME, args);
            }
            mGame.Frames(20);
            Assert.Equal(before, ServerFrame());
            Assert.Equal(before, API.Role.HeadFrame);
        }
    }
}
