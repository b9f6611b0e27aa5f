/*
 * Checks the login scene's side panels: server chooser, notice board, user contract and the login
 * guards they affect. Each test works by clicking UI paths and reading the text of the UI tree,
 * and it also reads LoginDataManager, Config and PlayerPrefs. The constructor runs before every
 * test: it returns the shared game to login and closes the notice board if it is showing. Tests
 * that change shared state, such as the contract answer or a server's state, set it back at the
 * end; the server-state test does so in a finally block so a failed assertion cannot leave it
 * changed.
 */
using Civilization.Core.Net;
using Civilization.GameLogic.Service;
using Civilization.Launch.Utils;
using Civilization.Tests.Support;
using UnityEngine;
using Xunit;

namespace Civilization.Tests.Login.Panels
{
    /// <summary>
    /// The panels the login panel opens besides the login itself (job 1): choose server, notice
    /// board and user contract, reached by the player's clicks on the login panel.
    /// </summary>
    [Collection("Game")]
    public class LoginScenePanelsTests
    {
        /// <summary>
        /// Path prefixes end in "/" so child names append directly.
        /// </summary>
        private const string Login = "UICamera/LoginPanel(Clone)/UI/";
        private const string ChooseServer = "UICamera/ChooseServerPanel(Clone)/UI/";
        private const string Board = "UICamera/BillboardPanel(Clone)/";

        private readonly RunningGame mGame;

        public LoginScenePanelsTests(RunningGame game)
        {
            mGame = game;
            mGame.AtLogin();
            // The notice board can be open on arrival at login. Closing it gives every test the
            // same start and lets the notice-board tests open it themselves.
            if (mGame.Tree("UICamera").Contains("BillboardPanel(Clone)"))
                mGame.Click(Board + "btnClose");
        }

        /// <summary>A tap, then a few frames for what it opens or closes.</summary>
        private void Toggle(string path)
        {
            // Uses the "toggle" command for toggles rather than a click, then gives two frames for
            // what it changes.
            mGame.Run("toggle " + path);
            mGame.Frames(2);
        }

        [Fact]
        public void ChoosingTheRecommendedServerPutsItOnTheLoginPanel()
        {
            // The chooser's menu lists the past-login and recommended groups.
            mGame.Click(Login + "ChildLoginPanel/SelectServer");
            string menu = mGame.Tree(ChooseServer + "Menu");
            Assert.Contains("\"uilogin_PastLogin\"", menu);
            Assert.Contains("\"uilogin_RecommendLogin\"", menu);

            // The second menu cell lists the Local server in the scroll view.
            mGame.Click(ChooseServer + "Menu/Cell(Clone)[1]/Background");
            Assert.Contains("name \"Local\"", mGame.Tree(ChooseServer + "ServerScrollView"));

            mGame.Click(ChooseServer + "ServerScrollView/Cell(Clone)/bg");
            string tree = mGame.Tree("UICamera");
            Assert.DoesNotContain("ChooseServerPanel(Clone)", tree);
            Assert.Contains("ServerInfo \"Local\"", tree);
            Assert.Equal("1", LoginDataManager.Instance.strCurrentSvrID);
            Assert.Equal(mGame.Server.GatewayPort, LoginDataManager.Instance.SvrPort);
        }

        [Fact]
        public void TheNoticeBoardShowsTheEntryThePlayerPicks()
        {
            // Takes the first activity in ActivityDic's enumeration order.
            Config.ActivityInfo activity = null;
            foreach (Config.ActivityInfo info in Config.ActivityDic.Values)
            {
                activity = info;
                break;
            }
            Assert.NotNull(activity);

            mGame.Click(Login + "Btns/btnNotice");
            Assert.Contains("BillboardPanel(Clone)", mGame.Tree("UICamera"));
            int announcements = Config.AnnouncementDic.Count;
            // The left list shows all announcements before activities, so the cell index equal to
            // the announcement count is the first activity. With 3 announcements, for example,
            // cell [3] is the first activity.
            mGame.Click(Board + "LeftScroll/Cell(Clone)[" + announcements + "]/BtnActivity");
            string board = mGame.Tree(Board + "RightPart");
            Assert.Contains("Title \"" + activity.Name + "\"", board);
            Assert.Contains("Content \"" + activity.Text + "\"", board);

            mGame.Click(Board + "btnClose");
            Assert.DoesNotContain("BillboardPanel(Clone)", mGame.Tree("UICamera"));
        }

        [Fact]
        public void TheUserContractOpensFromTheLoginPanelAndCloses()
        {
            mGame.Click(Login + "Privacy/ContractBtn");
            Assert.Contains("UserContractPanel(Clone)", mGame.Tree("UICamera"));
            mGame.Run("click UICamera/UserContractPanel(Clone)/btnClose");
            Assert.DoesNotContain("UserContractPanel(Clone)", mGame.Tree("UICamera"));
        }

        /// <summary>
        /// Entering the game without the contract accepted only shows the contract prompt; the
        /// toggle keeps the player's answer in PlayerPrefs.
        /// </summary>
        [Fact]
        public void AContractNotAcceptedBlocksTheLoginAndTheAnswerIsKept()
        {
            // Remembers the player's answer and turns it off if it was on, so the refusal path
            // runs.
            bool before = LoginDataManager.Instance.IsAgreeUserContract;
            if (before)
                Toggle(Login + "Privacy/Toggle");
            Assert.False(LoginDataManager.Instance.IsAgreeUserContract);

            // With the contract not accepted, EnterGame only shows the UI_Privacy03 message and
            // opens no wait panel.
            mGame.Click(Login + "ChildLoginPanel/EnterGame");
            string tree = mGame.Tree("UICamera");
            Assert.Contains("content \"UI_Privacy03\"", tree);
            Assert.DoesNotContain("SystemWaitPanel(Clone)", tree);
            mGame.Run("click UICamera/MessagePanel(Clone)/hideNode/Bg/Close");
            Assert.DoesNotContain("\n  MessagePanel(Clone)", mGame.Tree("UICamera"));

            // Turning the toggle on stores "1" under the contract key; the original answer is then
            // put back if it was off.
            Toggle(Login + "Privacy/Toggle");
            Assert.Equal("1", PlayerPrefs.GetString(LoginDataManager.IsAgreeUserContractStr));
            Assert.True(LoginDataManager.Instance.IsAgreeUserContract);
            if (!before)
                Toggle(Login + "Privacy/Toggle");
        }
        /// <summary>
        /// The same three clicks as the recommended-server test, used to refresh the login panel's
        /// server label.
        /// </summary>
        private void ChooseLocal()
        {
            mGame.Click(Login + "ChildLoginPanel/SelectServer");
            mGame.Click(ChooseServer + "Menu/Cell(Clone)[1]/Background");
            mGame.Click(ChooseServer + "ServerScrollView/Cell(Clone)/bg");
        }

        /// <summary>
        /// A server the list reports under maintenance is marked so on the login panel once
        /// chosen, and entering it only tells the player so.
        /// </summary>
        [Fact]
        public void AServerUnderMaintenanceIsMarkedAndCannotBeEntered()
        {
            // Saves server "1"'s state and the contract answer; both are restored in finally.
            ServerInfo local = ServerStateManager.GetInstance().GetServerByServerId("1");
            ServerState state = local.State;
            bool agreed = LoginDataManager.Instance.IsAgreeUserContract;
            try
            {
                local.State = ServerState.weihu;
                ChooseLocal();
                // Once chosen, the label shows the server name followed by the maintenance key.
                Assert.Contains("ServerInfo \"Local[uilogin_weihu]\"", mGame.Tree(Login + "ChildLoginPanel"));

                // Accepts the contract first so the contract prompt cannot come up instead of the
                // maintenance one.
                if (!agreed)
                    Toggle(Login + "Privacy/Toggle");
                mGame.Click(Login + "ChildLoginPanel/EnterGame");
                string tree = mGame.Tree("UICamera");
                Assert.Contains("content \"UI_LOGIN_WEIHU_ERROR\"", tree);
                Assert.DoesNotContain("SystemWaitPanel(Clone)", tree);
                mGame.Click("UICamera/MessagePanel(Clone)/hideNode/Bg/Close");
            }
            finally
            {
                local.State = state;
                // Choosing Local again after its state is restored refreshes the label, which is
                // checked after the finally block.
                ChooseLocal();
                if (LoginDataManager.Instance.IsAgreeUserContract != agreed)
                    Toggle(Login + "Privacy/Toggle");
                // The enter button's own three seconds pass before the next test.
                mGame.Frames(100);
            }
            Assert.Contains("ServerInfo \"Local\"", mGame.Tree(Login + "ChildLoginPanel"));
        }

        /// <summary>
        /// The server a player entered the game on is the one the choose-server panel opens on,
        /// under the servers logged into before.
        /// </summary>
        [Fact]
        public void TheServerLastEnteredIsListedUnderPastLogins()
        {
            // Entering the game puts server "1" first in LastSvrIDList.
            mGame.InGame();
            mGame.AtLogin();
            Assert.Equal("1", LoginDataManager.Instance.LastSvrIDList[0]);

            mGame.Click(Login + "ChildLoginPanel/SelectServer");
            // The menu's first cell, the past logins, opens checked and lists Local.
            Assert.Contains("Checkmark", mGame.Tree(ChooseServer + "Menu/Cell(Clone)"));
            Assert.Contains("name \"Local\"", mGame.Tree(ChooseServer + "ServerScrollView"));
            mGame.Click(ChooseServer + "CloseBtn");
            Assert.DoesNotContain("ChooseServerPanel(Clone)", mGame.Tree("UICamera"));
        }

        /// <summary>
        /// A new announcement shows its New mark until the player opens it.
        /// </summary>
        [Fact]
        public void ANewEntryLosesItsMarkOnceOpened()
        {
            // Counts the announcements ahead of the first new one, which gives its cell index. If
            // the third announcement is the first new one, cell is 2.
            int cell = 0;
            Config.ActivityInfo fresh = null;
            foreach (Config.ActivityInfo info in Config.AnnouncementDic.Values)
            {
                if (info.IsNew)
                {
                    fresh = info;
                    break;
                }
                cell++;
            }
            Assert.NotNull(fresh);
            // Marks it unread in case an earlier run opened it, so the New mark is shown.
            fresh.IsRead = false;

            mGame.Click(Login + "Btns/btnNotice");
            string entry = Board + "LeftScroll/Cell(Clone)[" + cell + "]/BtnActivity";
            Assert.Contains("New", mGame.Tree(entry));
            mGame.Click(entry);
            // Opening the entry clears its mark in the UI and sets IsRead.
            Assert.DoesNotContain("New", mGame.Tree(entry));
            Assert.True(fresh.IsRead);
            mGame.Click(Board + "btnClose");
        }
    }
}
