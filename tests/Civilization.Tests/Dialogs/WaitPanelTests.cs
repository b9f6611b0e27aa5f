using System.Net;
using System.Net.Sockets;
using Civilization.Core.Net;
using Civilization.GameLogic.Service;
using Civilization.Tests.Support;
using Xunit;

namespace Civilization.Tests.Dialogs
{
    /// <summary>
    /// The waiting cover (job 54) that a login puts up while it connects: when the gateway takes
    /// the connection but never answers, the cover lifts by itself after its ten seconds.
    /// </summary>
    [Collection("Game")]
    public class WaitPanelTests
    {
        private const string Login = "UICamera/LoginPanel(Clone)/UI/";
        private const string ChooseServer = "UICamera/ChooseServerPanel(Clone)/UI/";

        private readonly RunningGame mGame;

        public WaitPanelTests(RunningGame game)
        {
            mGame = game;
            mGame.AtLogin();
            if (mGame.Tree("UICamera").Contains("BillboardPanel(Clone)"))
                mGame.Click("UICamera/BillboardPanel(Clone)/btnClose");
        }

        private void ChooseLocal()
        {
            mGame.Click(Login + "ChildLoginPanel/SelectServer");
            mGame.Click(ChooseServer + "Menu/Cell(Clone)[1]/Background");
            mGame.Click(ChooseServer + "ServerScrollView/Cell(Clone)/bg");
        }

        [Fact]
        public void TheConnectCoverLiftsAfterItsTimeWhenTheGatewayNeverAnswers()
        {
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            ServerInfo local = ServerStateManager.GetInstance().GetServerByServerId("1");
            int port = local.Port;
            try
            {
                local.Port = ((IPEndPoint)silent.LocalEndpoint).Port;
                ChooseLocal();
                Assert.Equal(local.Port, LoginDataManager.Instance.SvrPort);

                mGame.LogIn(RunningGame.Account, RunningGame.Password);
                Assert.True(mGame.FramesUntil(() => mGame.Tree("UICamera").Contains("SystemWaitPanel(Clone)"), 30));
                Assert.True(mGame.FramesUntil(() => silent.Pending(), 30));

                mGame.Frames(240);
                Assert.Contains("SystemWaitPanel(Clone)", mGame.Tree("UICamera"));
                Assert.True(mGame.FramesUntil(() => !mGame.Tree("UICamera").Contains("SystemWaitPanel(Clone)"), 90), mGame.Tree("UICamera"));
                Assert.Contains("LoginPanel(Clone)", mGame.Tree("UICamera"));
            }
            finally
            {
                local.Port = port;
                silent.Stop();
                ChooseLocal();
            }
            Assert.Equal(mGame.Server.GatewayPort, LoginDataManager.Instance.SvrPort);
        }
    }
}
