/*
 * Drives the alliance flow end to end: the tests click through the client's alliance panels, or
 * send sub-commands of the guild custom message directly, then check both the client's role and
 * the server's alliance and role records. Send issues the local client's requests. Ask issues
 * another player's request and reads back the reply's sub-command (int 2) and result (int 3),
 * which the assertions here expect as 1 when a request goes through and 0 when it is refused.
 * Found, OpenMembers and Dismiss are the shared steps, and Dismiss must run while the member panel
 * lists the leader's row. Dispose runs after every test, so an alliance left behind by a failed
 * assertion does not carry over into the shared game.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Service;
using Civilization.Tests.Social;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Alliance
{
    /// <summary>
    /// The alliance: founded from the create panel that the HUD's alliance button opens, joined by
    /// another role whose application the leader accepts, and dismissed again by its leader.
    /// </summary>
    [Collection("Game")]
    public class AllianceTests : System.IDisposable
    {
        /// <summary>
        /// Scene paths of the panels, each checked with Open, so a path being found stands for its
        /// panel being open. The HUD button at Button leads to Create while the role is in no
        /// alliance and to Home once it is in one, as the first test and OpenMembers rely on.
        /// </summary>
        private const string Button = "UICamera/MainPanel(Clone)/RightBottomPart/LayoutGroup/CorrdButton";
        private const string Create = "UICamera/CreatAlliancePanel(Clone)";
        private const string Home = "UICamera/AlliancePanel(Clone)";
        private const string Member = "UICamera/AllianceMember(Clone)";
        private const string Manager = "UICamera/AllianceManager(Clone)";
        private const string Other = "UICamera/OtherAlliancePanel(Clone)";
        private const string Message = "UICamera/MessagePanel(Clone)";

        private readonly RunningGame game;

        public AllianceTests(RunningGame game)
        {
            this.game = game;
        }

        /// <summary>An alliance that a failed test left the role in stands in no later test's way.</summary>
        public void Dispose()
        {
            AllianceHomeTests.Leave(game);
        }

        /// <summary>
        /// GameObject.Find returns only active objects, so a hidden or closed panel counts as not
        /// open.
        /// </summary>
        private static bool Open(string path)
        {
            return UnityEngine.GameObject.Find(path) != null;
        }

        /// <summary>
        /// Looked up anew on every read by the client role's name, so it is the server's own record
        /// of the logged-in role, the same object that alliance.Leader and alliance.Members hold,
        /// which Assert.Same relies on.
        /// </summary>
        private ServerRole Role
        {
            get { return game.Server.World.FindRole(API.Role.Name); }
        }

        /// <summary>A request of the alliance's message (301), as the panels send it.</summary>
        private static void Send(int sub, params string[] values)
        {
            // The sub-command goes first, then each value as a wide string in the order given; Ask
            // builds the same layout for another player. No reply is awaited here, so callers poll
            // the client's state instead.
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(sub);
            foreach (string value in values)
                args.AddWideStr(value);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, args);
        }

        /// <summary>
        /// The role founds an alliance of that name (the create panel's request) unless it is in one.
        /// </summary>
        private void Found(string name)
        {
            // A role belongs to one alliance at a time, so founding from inside one would be
            // refused and the wait below would time out.
            Assert.True(string.IsNullOrEmpty(API.Role.GuildName), "the role is in " + API.Role.GuildName);
            // Sub-command 0 takes the name and its first three characters as the abbreviation,
            // e.g. "Hearth" gives "Hea"; a name shorter than three characters makes Substring
            // throw.
            Send(0, name, name.Substring(0, 3));
            // Success is seen on the client, where the role's GuildName turns to the new name
            // within 100 frames.
            Assert.True(game.FramesUntil(() => API.Role.GuildName == name, 100));
        }

        /// <summary>The HUD's alliance button, then the home's member button.</summary>
        private void OpenMembers()
        {
            Social.Hud.Click(game, Button);
            // A dump of the UICamera tree is the failure message, so a timeout shows which panels
            // were open instead.
            Assert.True(game.FramesUntil(() => Open(Home), 100), game.Tree("UICamera"));
            game.Run("click " + Home + "/Main/Btns/BtnGroup/BtnMember");
            // The wait ends only at the first member row, so a panel shown with an empty scroll
            // does not yet count as ready.
            Assert.True(game.FramesUntil(() => game.Tree(Member + "/Member/Scroll").Contains("Cell(Clone)"), 100), game.Tree("UICamera"));
        }

        /// <summary>
        /// The leader's own row in the member panel offers to dismiss; confirmed, the alliance is gone
        /// and its panels close.
        /// </summary>
        private void Dismiss()
        {
            // Clicks the Manager button of the first row, which for a leader is its own row.
            game.Run("click " + Member + "/Member/Scroll/Cell(Clone)/Layout/Manager");
            // The manager panel is ready once its Btns hold the AllianceManager005 entry; the
            // first Button(Clone) under Btns is the one then clicked.
            Assert.True(game.FramesUntil(() => game.Tree(Manager + "/Btns").Contains("AllianceManager005"), 60), game.Tree("UICamera"));
            game.Run("click " + Manager + "/Btns/Button(Clone)");
            // Confirmation goes through the message panel's Yes button, which must exist before it
            // is clicked.
            Assert.True(game.FramesUntil(() => Open(Message + "/hideNode/Bg/Yes"), 60));
            game.Run("click " + Message + "/hideNode/Bg/Yes");
            // Success means the client's GuildName is empty and both the member panel and the home
            // have closed.
            Assert.True(game.FramesUntil(() => string.IsNullOrEmpty(API.Role.GuildName) && !Open(Member) && !Open(Home), 100), game.Tree("UICamera"));
            // The manager panel may stay open after the alliance is gone; closing it leaves the
            // main panel in front for the next step.
            if (Open(Manager))
                game.Run("click " + Manager + "/UIFrame/btnClose");
            Assert.True(game.FramesUntil(() => Open("UICamera/MainPanel(Clone)"), 60));
        }

        [Fact]
        public void AllianceFoundedFromTheCreatePanelIsLedByTheRoleAndShownInItsHome()
        {
            game.InGame();
            // With the role in an alliance, the HUD button would lead to the home instead, and the
            // wait for the create panel would time out.
            Assert.True(string.IsNullOrEmpty(API.Role.GuildName), "the role is in " + API.Role.GuildName);
            Social.Hud.Click(game, Button);
            Assert.True(game.FramesUntil(() => Open(Create), 100), game.Tree("UICamera"));

            // BtnCreat opens the form, the name and abbreviation go into its two inputs, and
            // BtnSure sends the request.
            game.Run("click " + Create + "/UI/BtnCreat");
            game.Run("type " + Create + "/UI/CreatPanel/InputAlliance Founders");
            game.Run("type " + Create + "/UI/CreatPanel/InputAbb FND");
            game.Run("click " + Create + "/UI/CreatPanel/BtnSure");
            // A founded alliance replaces the create panel with its home, so both the home opening
            // and the create panel closing are checked.
            Assert.True(game.FramesUntil(() => Open(Home), 100), game.Tree("UICamera"));
            Assert.False(Open(Create));
            // Texts appear quoted in the tree dump, hence the quotes around the name.
            Assert.Contains("\"Founders\"", game.Tree(Home + "/Main/Title"));

            ServerAlliance alliance = game.Server.World.FindAlliance("Founders");
            // The leader is the server's own role object, and the founder is the alliance's only
            // member.
            Assert.Same(Role, alliance.Leader);
            Assert.Equal(new[] { Role }, alliance.Members);
            Assert.Equal("Founders", API.Role.GuildName);
            // The founder holds the right to add members, which the joining member in the fourth
            // test is shown to lack.
            Assert.True(API.Role.HasGuildRight(RolePropertyManager.EAllianceRight.GUILD_AUZ_ADD_MEMBER));

            // The leader writes the notice.
            game.Run("click " + Home + "/Main/Notice/BtnPublish");
            game.Run("type " + Home + "/Main/NoticeEditSubUI/NoticeInput Gather at dawn");
            game.Run("click " + Home + "/Main/NoticeEditSubUI/BtnPublish");
            // The message panel showing AlliancePanel7 marks the answer to the publish; it is
            // closed before the notice is checked on the server and in the home.
            Assert.True(game.FramesUntil(() => game.Tree(Message).Contains("AlliancePanel7"), 100), game.Tree("UICamera"));
            game.Run("click " + Message + "/hideNode/Bg/Close");
            Assert.Equal("Gather at dawn", alliance.Notice);
            Assert.Contains("\"Gather at dawn\"", game.Tree(Home + "/Main/Notice/NoticeTxt"));

            game.Run("click " + Home + "/Main/Btns/BtnGroup/BtnMember");
            Assert.True(game.FramesUntil(() => game.Tree(Member + "/Member/Scroll").Contains("Cell(Clone)"), 100), game.Tree("UICamera"));
            Dismiss();
            // Dismissing removes the alliance from the server's world, not just from the client.
            Assert.Null(game.Server.World.FindAlliance("Founders"));
        }
    
        [Fact]
        public void ApplicationOfAnotherRoleAcceptedFromTheApplicantsTabMakesItAMember()
        {
            game.InGame();
            Found("Hearth");
            using (OtherPlayer beta = new OtherPlayer(game.Server, "alliance-beta", "AllianceBeta"))
            {
                ServerRole other = game.Server.World.FindRole("AllianceBeta");
                VarStore apply = VarStore.CreateVarStore();
                // Sub-command 3 with the alliance name is an application; the reply's result is 1
                // when it is taken, and the server then lists the other role among the applicants.
                apply.AddInt(3);
                apply.AddWideStr("Hearth");
                beta.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, apply);
                VarStore applied = beta.TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_GUILD);
                Assert.Equal(1, applied.GetInt(3));
                ServerAlliance alliance = game.Server.World.FindAlliance("Hearth");
                Assert.Contains(other, alliance.Applicants);

                // The leader reviews the application on the Apply tab of its member panel;
                // BtnAgree on the single applicant row accepts it, and that row leaving the scroll
                // marks the end.
                OpenMembers();
                game.Run("click " + Member + "/TabGroup/TabButtonApply");
                Assert.True(game.FramesUntil(() => game.Tree(Member + "/Apply/Scroll").Contains("\"AllianceBeta\""), 100), game.Tree(Member));
                game.Run("click " + Member + "/Apply/Scroll/Cell(Clone)/BtnAgree");
                Assert.True(game.FramesUntil(() => !game.Tree(Member + "/Apply/Scroll").Contains("Cell(Clone)"), 100), game.Tree(Member));
                // Members keep join order, leader first and the accepted role second, and the
                // applicant list is emptied.
                Assert.Equal(new[] { Role, other }, alliance.Members);
                Assert.Empty(alliance.Applicants);
                Assert.Equal("Hearth", other.Props["GuildName"].GetWideStr());
                // The new member's GuildRight is 0, unlike the founder's.
                Assert.Equal(0, other.Props["GuildRight"].GetInt());

                game.Run("click " + Member + "/TabGroup/TabButtonMember");
                // Splitting the tree on Cell(Clone) yields one piece more than there are rows, so
                // a Length of 3 means two member rows.
                Assert.True(game.FramesUntil(() => game.Tree(Member + "/Member/Scroll").Split("Cell(Clone)").Length == 3, 100), game.Tree(Member));
                Dismiss();
                Assert.Null(game.Server.World.FindAlliance("Hearth"));
                // Dismissing also clears the member's GuildName on the server, not only the
                // leader's.
                Assert.Equal(string.Empty, other.Props["GuildName"].GetWideStr());
            }
        }

        [Fact]
        public void PickAllOnTheApplicantsTabTicksEveryApplicant()
        {
            game.InGame();
            Found("Kiln");
            using (OtherPlayer beta = new OtherPlayer(game.Server, "alliance-beta", "AllianceBeta"))
            {
                VarStore apply = VarStore.CreateVarStore();
                apply.AddInt(3);
                apply.AddWideStr("Kiln");
                beta.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, apply);
                Assert.Equal(1, beta.TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_GUILD).GetInt(3));

                OpenMembers();
                game.Run("click " + Member + "/TabGroup/TabButtonApply");
                Assert.True(game.FramesUntil(() => game.Tree(Member + "/Apply/Scroll").Contains("\"AllianceBeta\""), 100), game.Tree(Member));
                // The applicant's toggle starts off, and PickAll turns it on within a fixed five
                // frames, with no wait for any request.
                Assert.Contains("[toggle off]", game.Tree(Member + "/Apply/Scroll/Cell(Clone)/Toggle"));
                game.Run("toggle " + Member + "/Apply/ToggleGroup/PickAll");
                game.Frames(5);
                Assert.Contains("[toggle on]", game.Tree(Member + "/Apply/Scroll/Cell(Clone)/Toggle"));
                // Back on the member tab, so Dismiss finds the leader's own row first.
                game.Run("click " + Member + "/TabGroup/TabButtonMember");
                Assert.True(game.FramesUntil(() => game.Tree(Member + "/Member/Scroll").Contains("Cell(Clone)"), 100), game.Tree(Member));
                Dismiss();
            }
        }

        [Fact]
        public void RoleFindsAnotherAllianceOnTheCreatePanelViewsItAppliesAndJoinsWhenAccepted()
        {
            game.InGame();
            Assert.True(string.IsNullOrEmpty(API.Role.GuildName), "the role is in " + API.Role.GuildName);
            using (OtherPlayer beta = new OtherPlayer(game.Server, "alliance-gamma", "AllianceGamma"))
            {
                VarStore found = VarStore.CreateVarStore();
                found.AddInt(0);
                found.AddWideStr("Outpost");
                found.AddWideStr("OUT");
                // The other player founds Outpost itself with sub-command 0, so the local role
                // meets an alliance it did not found.
                beta.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, found);
                Assert.Equal(1, beta.TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_GUILD).GetInt(3));
                ServerAlliance alliance = game.Server.World.FindAlliance("Outpost");

                Social.Hud.Click(game, Button);
                Assert.True(game.FramesUntil(() => Open(Create), 100), game.Tree("UICamera"));
                // The name is taken: the panel says the founding failed.
                game.Run("click " + Create + "/UI/BtnCreat");
                game.Run("type " + Create + "/UI/CreatPanel/InputAlliance Outpost");
                game.Run("type " + Create + "/UI/CreatPanel/InputAbb OPT");
                game.Run("click " + Create + "/UI/CreatPanel/BtnSure");
                // A taken name is refused: the message panel shows AlliancePanel2, the role stays
                // outside any alliance, and Outpost keeps its leader.
                Assert.True(game.FramesUntil(() => game.Tree(Message).Contains("AlliancePanel2"), 100), game.Tree("UICamera"));
                game.Run("click " + Message + "/hideNode/Bg/Close");
                Assert.True(game.FramesUntil(() => !Open(Message), 30));
                // BtnClose closes only the form; the create panel stays open for the search below.
                game.Run("click " + Create + "/UI/CreatPanel/BtnClose");
                Assert.Equal(beta.Name, alliance.Leader.Name);
                Assert.True(string.IsNullOrEmpty(API.Role.GuildName));

                // A search on the partial name "Outp" is expected to list Outpost.
                game.Run("type " + Create + "/UI/Input Outp");
                game.Run("click " + Create + "/UI/BtnSearch");
                Assert.True(game.FramesUntil(() => game.Tree(Create + "/UI/Alliance").Contains("\"Outpost\""), 100), game.Tree(Create));
                // The details button opens the other alliance's panel, which names its leader.
                game.Run("click " + Create + "/UI/Alliance/Cell(Clone)/btndetails");
                Assert.True(game.FramesUntil(() => game.Tree(Other + "/Right/Info/LeaderName").Contains("\"AllianceGamma\""), 100), game.Tree("UICamera"));
                game.Run("click " + Other + "/UIFrame/btnClose");
                Assert.True(game.FramesUntil(() => !Open(Other), 60));

                // btnapply on the same row sends the application; the server listing the role as
                // an applicant is awaited before the AlliancePanel4 message.
                game.Run("click " + Create + "/UI/Alliance/Cell(Clone)/btnapply");
                Assert.True(game.FramesUntil(() => alliance.Applicants.Exists(r => r.Name == API.Role.Name), 100));
                Assert.True(game.FramesUntil(() => game.Tree(Message).Contains("AlliancePanel4"), 100), game.Tree("UICamera"));
                game.Run("click " + Message + "/hideNode/Bg/Close");
                Assert.True(game.FramesUntil(() => !Open(Message), 30));

                // Accepted by the leader, the role is in: the create panel gives way to the alliance's home.
                VarStore accept = VarStore.CreateVarStore();
                // The leader accepts with sub-command 5 and the role's name; the reply carries
                // sub-command 4, not 5, and result 1.
                accept.AddInt(5);
                accept.AddWideStr(API.Role.Name);
                beta.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, accept);
                VarStore accepted = beta.TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_GUILD);
                Assert.Equal(new[] { 4, 1 }, new[] { accepted.GetInt(2), accepted.GetInt(3) });
                // The role's open create panel gives way to the home without any click once the
                // join reaches the client.
                Assert.True(game.FramesUntil(() => !Open(Create) && game.Tree(Home + "/Main/Title").Contains("\"Outpost\""), 100), game.Tree("UICamera"));
                Assert.Equal("Outpost", API.Role.GuildName);
                Assert.Equal(new[] { beta.Name, API.Role.Name }, alliance.Members.ConvertAll(r => r.Name));
                Assert.False(API.Role.HasGuildRight(RolePropertyManager.EAllianceRight.GUILD_AUZ_ADD_MEMBER));

                // The role leaves from its own row of the member panel, the one row a member may manage.
                game.Run("click " + Home + "/Main/Btns/BtnGroup/BtnMember");
                // Two rows: the leader's and the role's.
                Assert.True(game.FramesUntil(() => game.Tree(Member + "/Member/Scroll").Split("Cell(Clone)").Length == 3, 100), game.Tree(Member));
                // rows[0] is the text before the first cell, so the cell with index i is rows[i +
                // 1].
                string[] rows = game.Tree(Member + "/Member/Scroll").Split("Cell(Clone)");
                // Exactly one row shows a Manager button, since a member manages only its own row.
                Assert.Equal(1, System.Array.FindAll(rows, r => r.Contains("Manager [button]")).Length);
                // E.g. with the button in rows[2], own is 1 and Cell(Clone)[1] is clicked.
                int own = System.Array.FindIndex(rows, r => r.Contains("Manager [button]")) - 1;
                game.Run("click " + Member + "/Member/Scroll/Cell(Clone)[" + own + "]/Layout/Manager");
                // For a member the manager panel offers AllianceManager003 instead of the leader's
                // AllianceManager005; confirming it takes the role out and closes its alliance
                // panels.
                Assert.True(game.FramesUntil(() => game.Tree(Manager + "/Btns").Contains("AllianceManager003"), 60), game.Tree("UICamera"));
                game.Run("click " + Manager + "/Btns/Button(Clone)");
                Assert.True(game.FramesUntil(() => Open(Message + "/hideNode/Bg/Yes"), 60));
                game.Run("click " + Message + "/hideNode/Bg/Yes");
                Assert.True(game.FramesUntil(() => string.IsNullOrEmpty(API.Role.GuildName) && !Open(Member) && !Open(Home), 100), game.Tree("UICamera"));
                if (Open(Manager))
                    game.Run("click " + Manager + "/UIFrame/btnClose");
                // Leaving takes only the role out; Outpost remains with its leader as sole member.
                Assert.Equal(new[] { beta.Name }, alliance.Members.ConvertAll(r => r.Name));

                VarStore dismiss = VarStore.CreateVarStore();
                // The leader then dismisses with sub-command 12, answered with 12 and result 1, so
                // no alliance is left for later tests.
                dismiss.AddInt(12);
                beta.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, dismiss);
                VarStore dismissed = beta.TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_GUILD);
                Assert.Equal(new[] { 12, 1 }, new[] { dismissed.GetInt(2), dismissed.GetInt(3) });
            }
        }

        /// <summary>A request of 301 from another player and the answer's sub-command and result.</summary>
        private static int[] Ask(OtherPlayer player, int sub, params string[] values)
        {
            // Same request layout as Send, but sent as the other player; TakeCustom yields that
            // player's guild reply, and ints 2 and 3 are returned as sub-command and result.
            VarStore args = VarStore.CreateVarStore();
            args.AddInt(sub);
            foreach (string value in values)
                args.AddWideStr(value);
            player.Custom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, args);
            VarStore answer = player.TakeCustom(ServerMsgDefine.SERVER_CUSTOMMSG_GUILD);
            return new[] { answer.GetInt(2), answer.GetInt(3) };
        }

        [Fact]
        public void OnlyTheLeaderTakesInAndDismissesAMemberQuitsAndARoleBelongsToOneAllianceAtATime()
        {
            // Played entirely by three other players, so it needs no InGame and leaves the local
            // role outside.
            using (OtherPlayer leader = new OtherPlayer(game.Server, "alliance-lead", "AllianceLead"))
            using (OtherPlayer member = new OtherPlayer(game.Server, "alliance-member", "AllianceMember"))
            using (OtherPlayer applicant = new OtherPlayer(game.Server, "alliance-applicant", "AllianceApplicant"))
            {
                Assert.Equal(new[] { 0, 1 }, Ask(leader, 0, "Ruled", "RUL"));
                ServerAlliance alliance = game.Server.World.FindAlliance("Ruled");
                Assert.Equal(new[] { 2, 1 }, Ask(member, 3, "Ruled"));
                // The same application sent twice is refused the second time, while the first one
                // stays pending.
                Assert.Equal(new[] { 2, 0 }, Ask(member, 3, "Ruled"));
                Assert.Equal(new[] { 2, 1 }, Ask(applicant, 3, "Ruled"));
                // The leader accepts member, while applicant keeps waiting.
                Assert.Equal(new[] { 4, 1 }, Ask(leader, 5, member.Name));

                // A member holds no right to take in, dismiss or found another; the leader cannot walk out.
                Assert.Equal(new[] { 4, 0 }, Ask(member, 5, applicant.Name));
                Assert.Equal(new[] { 12, 0 }, Ask(member, 12));
                Assert.Equal(new[] { 9, 0 }, Ask(member, 13, "Mutiny"));
                Assert.Equal(new[] { 0, 0 }, Ask(member, 0, "Splinter", "SPL"));
                Assert.Equal(new[] { 2, 0 }, Ask(member, 3, "Ruled"));
                // The leader's own quit (10) is refused, while the member's quit below goes
                // through.
                Assert.Equal(new[] { 10, 0 }, Ask(leader, 10));
                Assert.Equal(new[] { "AllianceLead", "AllianceMember" }, alliance.Members.ConvertAll(r => r.Name));
                Assert.Equal(new[] { "AllianceApplicant" }, alliance.Applicants.ConvertAll(r => r.Name));
                Assert.Null(game.Server.World.FindAlliance("Splinter"));

                // The member's quit clears its GuildName on the server, and the alliance's log
                // then holds the three entries listed.
                Assert.Equal(new[] { 10, 1 }, Ask(member, 10));
                ServerRole gone = game.Server.World.FindRole(member.Name);
                Assert.Equal(string.Empty, gone.Props["GuildName"].GetWideStr());
                Assert.Equal(new[] { 1, 1, 2 }, alliance.Log.ConvertAll(l => l.Type));

                // Turned away, the applicant is no longer waiting.
                Assert.Equal(new[] { 5, 1 }, Ask(leader, 6, applicant.Name));
                Assert.Empty(alliance.Applicants);
                Assert.Equal(new[] { 4, 0 }, Ask(leader, 5, applicant.Name));
                // Dismissal by the leader removes the alliance, after which an application to its
                // name is refused.
                Assert.Equal(new[] { 12, 1 }, Ask(leader, 12));
                Assert.Null(game.Server.World.FindAlliance("Ruled"));
                Assert.Equal(new[] { 2, 0 }, Ask(applicant, 3, "Ruled"));
            }
        }
}
}
