using System.IO;
using Xunit;

namespace Civilization.Tests.Player
{
    /// <summary>
    /// The start (job 0): from the host's first scene, GameStartInit runs the launch chain, the data
    /// load and the scene switch into the login scene, which shows the login panel with the server
    /// that the settings name.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void FirstSceneReachesTheLoginPanelWithTheServerFromTheSettings()
        {
            StringWriter output = new StringWriter();
            PlayerHost host = new PlayerHost(output);
            host.CreateFirstScene();
            host.Execute("frames 90");
            while (host.FramesToRun > 0)
            {
                host.Frame(1f / 30f);
            }
            host.Execute("tree UICamera");
            string tree = output.ToString();
            Assert.DoesNotContain("no GameStartInit", tree);
            Assert.Contains("LoginPanel(Clone)", tree);
            Assert.Contains("ServerInfo \"Local\"", tree);
        }
    }
}
