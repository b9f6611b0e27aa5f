using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.Tests.Social;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Alliance
{
    /// <summary>
    /// The rest of the alliance's home: the leader's rights panel (posts and their rights), the
    /// posts given to members, the groups their holders lead, the settings and the log.
    /// </summary>
    [Collection("Game")]
    public class AllianceHomeTests : System.IDisposable
    {
        public const string Button = "UICamera/MainPanel(Clone)/RightBottomPart/LayoutGroup/CorrdButton";
        public const string Home = "UICamera/AlliancePanel(Clone)";
        private const string Author = "UICamera/AllianceAuthor(Clone)";
        private const string Member = "UICamera/AllianceMember(Clone)";
        private const string Manager = "UICamera/AllianceManager(Clone)";
        private const string Assign = "UICamera/AllianceAssign(Clone)";
        private const string Group = "UICamera/AllianceGroup(Clone)";
        private const string Setting = "UICamera/AllianceSetting(Clone)";
        private const string Log = "UICamera/AllianceLogPanel(Clone)";
        public const string Message = "UICamera/MessagePanel(Clone)";

        private readonly RunningGame game;

        public AllianceHomeTests(RunningGame game)
        {
            this.game = game;
        }

        /// <summary>An alliance that a failed test left the role in stands in no later test's way.</summary>
        public void Dispose()
        {
            Leave(game);
        }

        public static bool Open(string path)
        {
            return UnityEngine.GameObject.Find(path) != null;
        }

        /// <summary>A request of 301 from another player; the answer's values from the sub-command on.</summary>
        public static VarStore Ask(OtherPlayer player, params object[] values)
        {
            VarStore args = VarStore.CreateVarStore();
            foreach (object value in values)
            {
                if (value is int)
                    args.AddInt((int)value);
                else
                    args.AddWideStr((string)value);
            }
            player.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, args);
            return player.TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_GUILD);
        }

        /// <summary>
        /// The test's role founds an alliance of that name and the other player joins it: it
        /// applies, and the leader takes it in.
        /// </summary>
        public static ServerAlliance FoundWith(RunningGame game, string name, OtherPlayer other)
        {
            game.InGame();
            // An alliance that an earlier test's failure left the role in is left first.
            Leave(game);
            Assert.True(string.IsNullOrEmpty(API.Role.GuildName), "the role is in " + API.Role.GuildName);
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(0);
            args.AddWideStr(name);
            args.AddWideStr(name.Substring(0, 3));
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, args);
            Assert.True(game.FramesUntil(() => API.Role.GuildName == name, 100));
            ServerAlliance alliance = game.Server.World.FindAlliance(name);
            if (other != null)
            {
                Assert.Equal(1, Ask(other, 3, name).GetInt(3));
                VarStore accept = VarStore.CreateVarStore();
                accept.AddInt(5);
                accept.AddWideStr(other.Name);
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, accept);
                Assert.True(game.FramesUntil(() => alliance.Members.Count == 2, 100));
            }
            return alliance;
        }

        /// <summary>The HUD's alliance button opens the home; then one of its buttons (a path under the home, or one of its row of buttons).</summary>
        public static void OpenFromHome(RunningGame game, string button)
        {
            if (!Open(Home))
                Social.Hud.Click(game, Button);
            Assert.True(game.FramesUntil(() => Open(Home), 100), game.Tree("UICamera"));
            game.Run("click " + Home + (button.Contains("/") ? "/" : "/Main/Btns/BtnGroup/") + button);
        }

        /// <summary>The leader dismisses the alliance (or, asked with 10, a member quits it) and the panels close.</summary>
        public static void Dismiss(RunningGame game, int request = 12)
        {
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(request);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, args);
            Assert.True(game.FramesUntil(() => string.IsNullOrEmpty(API.Role.GuildName), 100));
            game.Frames(10);
            foreach (string panel in new[] { Manager, Assign, Group, Member, Author, Setting, Log, Home })
            {
                if (Open(panel + "/UIFrame/btnClose"))
                    game.Run("click " + panel + "/UIFrame/btnClose");
            }
            // A role in no alliance that asks for its own is shown the founding panel.
            game.Frames(10);
            if (Open("UICamera/CreatAlliancePanel(Clone)/UI/BtnClose"))
                game.Run("click UICamera/CreatAlliancePanel(Clone)/UI/BtnClose");
            Assert.True(game.FramesUntil(() => Open("UICamera/MainPanel(Clone)") && !Open("UICamera/CreatAlliancePanel(Clone)"), 60), game.Tree("UICamera"));
        }

        /// <summary>The role leaves the alliance it is in, if any: its leader dismisses it, a member quits.</summary>
        public static void Leave(RunningGame game)
        {
            if (string.IsNullOrEmpty(API.Role.GuildName))
                return;
            ServerAlliance alliance = game.Server.World.FindAlliance(API.Role.GuildName);
            Dismiss(game, alliance != null && alliance.Leader.Name != API.Role.Name ? 10 : 12);
        }

        [Fact]
        public void LeaderGivesAPostRightsAndAGroupSetsTheThresholdAndReadsItInTheLog()
        {
            game.InGame();
            using (OtherPlayer other = new OtherPlayer(game.Server, "home-deputy", "HomeDeputy"))
            {
                ServerAlliance alliance = FoundWith(game, "Homestead", other);
                ServerRole deputy = game.Server.World.FindRole(other.Name);

                // Rights: the posts of the table, the leader's first with every right fixed on.
                OpenFromHome(game, "BtnPosition");
                // The home shows the leader's portrait in the first post's place (PosPic).
                Assert.True(game.FramesUntil(() => game.Tree(Home + "/Background/Member").Contains("RoleItem(Clone)") && game.Tree(Home + "/Background/Member").Contains("txtName \"" + RunningGame.RoleName + "\""), 60), game.Tree(Home + "/Background"));
                Assert.DoesNotContain("PosPicHas Exist", game.Log);
                Assert.True(game.FramesUntil(() => game.Tree(Author + "/OfficialPosition/Scroll").Contains("AlliancePosition2"), 100), game.Tree("UICamera"));
                Assert.True(game.FramesUntil(() => game.Tree(Author + "/Authorization/Scroll").Contains("[toggle on disabled]"), 100), game.Tree(Author));
                // The deputy's post: its group-leading right (7) taken away.
                game.Run("click " + Author + "/OfficialPosition/Scroll/Cell(Clone)[1]");
                Assert.True(game.FramesUntil(() => !game.Tree(Author + "/Authorization/Scroll").Contains("disabled"), 100), game.Tree(Author));
                game.Frames(15);
                Assert.Contains("[toggle on]", game.Tree(Author + "/Authorization/Scroll/Cell(Clone)[6]"));
                game.Run("toggle " + Author + "/Authorization/Scroll/Cell(Clone)[6]/CToggle");
                game.Run("click " + Author + "/Authorization/BtnConfirm");
                ServerPosition post = alliance.Positions.Find(p => p.Id == 2);
                Assert.True(game.FramesUntil(() => (post.Rights & (1 << 6)) == 0, 100));
                // ... and given back, once the post's rights have come again after the change (the
                // panel's changes cleared), which the toggle, off already, does not show.
                System.Collections.IList changes = (System.Collections.IList)typeof(Civilization.GameLogic.UI.AllianceAuthor)
                    .GetField("mPrivModifyList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Helper.GUI.GetPanel<Civilization.GameLogic.UI.AllianceAuthor>());
                Assert.True(game.FramesUntil(() => changes.Count == 0 && game.Tree(Author + "/Authorization/Scroll/Cell(Clone)[6]").Contains("[toggle off]"), 100), game.Tree(Author));
                game.Frames(15);
                game.Run("toggle " + Author + "/Authorization/Scroll/Cell(Clone)[6]/CToggle");
                game.Run("click " + Author + "/Authorization/BtnConfirm");
                Assert.True(game.FramesUntil(() => (post.Rights & (1 << 6)) != 0, 100));

                // A post of the leader's naming.
                game.Run("click " + Author + "/OfficialPosition/BtnCustomize");
                game.Run("type " + Author + "/CreatPosition/Input Quartermaster");
                game.Run("click " + Author + "/CreatPosition/BtnSure");
                Assert.True(game.FramesUntil(() => game.Tree(Author + "/OfficialPosition/Scroll").Contains("\"Quartermaster\""), 100), game.Tree(Author));
                Assert.Contains(alliance.Positions, p => p.Name == "Quartermaster" && p.Type == 1);
                game.Run("click " + Author + "/UIFrame/btnClose");
                Assert.True(game.FramesUntil(() => !Open(Author), 60));

                // Posts: the member's row in the member panel, its manager, the deputy's post.
                game.Run("click " + Home + "/Main/Btns/BtnGroup/BtnMember");
                Assert.True(game.FramesUntil(() => game.Tree(Member + "/Member/Scroll").Split("Cell(Clone)").Length == 3, 100), game.Tree("UICamera"));
                string[] rows = game.Tree(Member + "/Member/Scroll").Split("Cell(Clone)");
                int row = System.Array.FindIndex(rows, r => r.Contains("AllianceMemberIdentityID0")) - 1;
                game.Run("click " + Member + "/Member/Scroll/Cell(Clone)[" + row + "]/Layout/Manager");
                Assert.True(game.FramesUntil(() => game.Tree(Manager + "/Btns").Contains("AllianceManager009"), 60), game.Tree("UICamera"));
                string[] buttons = game.Tree(Manager + "/Btns").Split("Button(Clone)");
                int assign = System.Array.FindIndex(buttons, b => b.Contains("AllianceManager009")) - 1;
                game.Run("click " + Manager + "/Btns/Button(Clone)[" + assign + "]");
                Assert.True(game.FramesUntil(() => game.Tree(Assign + "/Positions/Scroll").Contains("AllianceAssign002"), 100), game.Tree("UICamera"));
                game.Run("click " + Assign + "/Positions/Scroll/Cell(Clone)[0]/Button");
                Assert.True(game.FramesUntil(() => Open(Message + "/hideNode/Bg/Yes"), 60), game.Tree("UICamera"));
                game.Run("click " + Message + "/hideNode/Bg/Yes");
                // The post's holder first, then the holder's post and rights.
                Assert.True(game.FramesUntil(() => post.Holder == deputy && deputy.Props["GuildRight"].GetInt() == post.Rights, 100));
                Assert.Equal(2, deputy.Props["GuildPosition"].GetInt());
                Assert.Equal(post.Rights, deputy.Props["GuildRight"].GetInt());
                // The member panel shows the post given.
                Assert.True(game.FramesUntil(() => game.Tree(Member + "/Member/Scroll").Contains("AlliancePosition2"), 100), game.Tree("UICamera"));
                if (Open(Assign))
                    game.Run("click " + Assign + "/UIFrame/btnClose");
                if (Open(Manager))
                    game.Run("click " + Manager + "/UIFrame/btnClose");

                // Groups: the deputy leads the group of its post, and takes a recruit into it.
                using (OtherPlayer recruit = new OtherPlayer(game.Server, "home-recruit", "HomeRecruit"))
                {
                    Assert.Equal(1, Ask(recruit, 3, "Homestead").GetInt(3));
                    VarStore accept = VarStore.CreateVarStore();
                    accept.AddInt(5);
                    accept.AddWideStr(recruit.Name);
                    Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, accept);
                    Assert.True(game.FramesUntil(() => alliance.Members.Count == 3, 100));
                    Assert.Equal(1, Ask(other, 18, recruit.Name).GetInt(3));
                    Assert.Equal("2;;0", game.Server.World.FindRole(recruit.Name).Props["GroupName"].GetWideStr());
                }
                game.Run("click " + Member + "/TabGroup/TabButtonGroup");
                Assert.True(game.FramesUntil(() => game.Tree(Member + "/Group/Scroll").Contains("\"HomeDeputy\""), 100), game.Tree(Member));
                string[] groups = game.Tree(Member + "/Group/Scroll").Split("Cell(Clone)");
                int group = System.Array.FindIndex(groups, g => g.Contains("\"HomeDeputy\"")) - 1;
                Assert.Contains("Number \"2\"", groups[group + 1]);
                game.Run("click " + Member + "/Group/Scroll/Cell(Clone)[" + group + "]/Name");
                Assert.True(game.FramesUntil(() => game.Tree(Group).Split("Cell(Clone)").Length == 3, 100), game.Tree("UICamera"));
                game.Run("click " + Group + "/UIFrame/btnClose");
                game.Run("click " + Member + "/UIFrame/btnClose");
                Assert.True(game.FramesUntil(() => !Open(Member), 60));

                // Settings: applicants from level 5 up.
                OpenFromHome(game, "BtnSetting");
                Assert.True(game.FramesUntil(() => Open(Setting + "/Setting/Item1/Slider"), 60), game.Tree("UICamera"));
                game.Run("toggle " + Setting + "/Setting/Item1/CToggle");
                UnityEngine.GameObject.Find(Setting + "/Setting/Item1/Slider").GetComponent<UnityEngine.UI.Slider>().value = 5;
                game.Run("click " + Setting + "/UIFrame/btnClose");
                Assert.True(game.FramesUntil(() => alliance.ApplyLevel == 5, 100));

                // The log: the post made, the post given, the member moved.
                OpenFromHome(game, "BtnNote");
                Assert.True(game.FramesUntil(() => game.Tree(Log).Contains("AllianceLogType014"), 100), game.Tree("UICamera"));
                Assert.Contains("AllianceLogType013", game.Tree(Log));
                Assert.Contains("AllianceLogType005", game.Tree(Log));
                game.Run("click " + Log + "/UIFrame/btnClose");

                Dismiss(game);
                // The members leave after the leader, each its group last.
                Assert.True(game.FramesUntil(() => deputy.Props["GroupName"].GetWideStr() == string.Empty, 60));
            }
        }

        private static ServerRole Role(RunningGame game)
        {
            return game.Server.World.FindRole(API.Role.Name);
        }

        [Fact]
        public void AMemberWithoutTheRightChangesNoPostAndAnApplicantBelowTheLevelIsTurnedAway()
        {
            game.InGame();
            using (OtherPlayer leader = new OtherPlayer(game.Server, "home-lead", "HomeLead"))
            using (OtherPlayer member = new OtherPlayer(game.Server, "home-member", "HomeMember"))
            using (OtherPlayer low = new OtherPlayer(game.Server, "home-low", "HomeLow"))
            {
                Assert.Equal(1, Ask(leader, 0, "Keep", "KEP").GetInt(3));
                Assert.Equal(1, Ask(member, 3, "Keep").GetInt(3));
                Assert.Equal(1, Ask(leader, 5, member.Name).GetInt(3));
                ServerAlliance alliance = game.Server.World.FindAlliance("Keep");
                ServerRole held = game.Server.World.FindRole(member.Name);

                // No right to make, change or give posts, nor to lead a group.
                Assert.Equal(new[] { 15, 0 }, Result(Ask(member, 17, "Usurper")));
                Assert.Equal(new[] { 21, 0 }, Result(Ask(member, 16, 3, 1, 1)));
                Assert.Equal(new[] { 14, 0 }, Result(Ask(member, 15, member.Name, 2)));
                Assert.Equal(new[] { 28, 0 }, Result(Ask(member, 18, leader.Name)));
                // Not the leader's post, nor one already held.
                Assert.Equal(new[] { 14, 0 }, Result(Ask(leader, 15, leader.Name, 1)));
                Assert.Equal(new[] { 14, 1 }, Result(Ask(leader, 15, member.Name, 3)));
                Assert.Equal(new[] { 14, 0 }, Result(Ask(leader, 15, leader.Name, 3)));
                Assert.Equal(3, held.Props["GuildPosition"].GetInt());
                Assert.Equal(alliance.Positions.Find(p => p.Id == 3).Rights, held.Props["GuildRight"].GetInt());
                // The leader's post keeps every right.
                Assert.Equal(new[] { 21, 0 }, Result(Ask(leader, 16, 1, 1, 1)));
                Assert.Equal(3, alliance.Positions.Count);

                // Leaving the alliance gives up the post.
                Assert.Equal(new[] { 10, 1 }, Result(Ask(member, 10)));
                Assert.Null(alliance.Positions.Find(p => p.Id == 3).Holder);
                Assert.Equal(0, held.Props["GuildRight"].GetInt());

                // Below the alliance's lowest level, an application is refused.
                VarStore setting = VarStore.CreateVarStore();
                setting.AddInt(66);
                setting.AddInt(10);
                setting.AddInt(1);
                leader.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, setting);
                Assert.True(game.FramesUntil(() => alliance.ApplyLevel == 10, 100));
                Assert.Equal(new[] { 2, 0 }, Result(Ask(low, 3, "Keep")));
                Assert.Equal(1, alliance.CloseDiplomacy);
                Assert.Equal(new[] { 12, 1 }, Result(Ask(leader, 12)));
            }
        }

        private static int[] Result(VarStore answer)
        {
            return new[] { answer.GetInt(2), answer.GetInt(3) };
        }
    }
}
