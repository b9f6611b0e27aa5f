/*
 * Tests the launcher's start-up: reading the launch settings, loading the notice board, and
 * checking and downloading content from a local HTTP server made for the test. Static state such
 * as the saved language key, Application.userRoot and LaunchInfo.LocalAssetVersion is changed and
 * then restored, so later tests see the defaults. Asynchronous work only moves forward while Pump
 * ticks the engine, until a condition holds or ten seconds pass.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Civilization.Launch;
using Civilization.Launch.Utils;
using Civilization.Lanuch.DownLoad;
using UnityEngine;
using Xunit;
using Lang = Civilization.Launch.Language.Language;

namespace Civilization.Tests.Core
{
    [Collection("Frames")]
    public class StartTests
    {
        [Fact]
        public void SettingsFilePointsTheClientAtThisMachine()
        {
            // The saved choice is deleted first, so the file's language is the one
            // LoadLaunchSettings picks.
            PlayerPrefs.DeleteKey(Lang.PrefsKey);
            ConfigUpdater.LoadLaunchSettings();

            Assert.True(LaunchInfo.bWin);
            Assert.False(LaunchInfo.bQQ);
            // The gateway lets in clients from this version on.
            Assert.Equal("1.3.0", Config.LocalNumberVersion);
            Assert.Equal(Lang.LanguageType.ChinaZh_Hans, Lang.LanguageVersion);
            Assert.Equal(string.Empty, Config.GetResServerPath(true));
            Assert.Equal("ChinaZh_Hant", Config.LanguageInfo[2]);
            Assert.Equal("Exit", LaunchInfo.GetUdpateLangage("ExitBtn"));

            // A language the player picked in the settings panel wins over the file's.
            Assert.True(Lang.SetLanguageType((int)Lang.LanguageType.English));
            ConfigUpdater.LoadLaunchSettings();
            Assert.Equal(Lang.LanguageType.English, Lang.LanguageVersion);
            // Resetting both the saved key and the static language leaves later tests on the
            // default.
            PlayerPrefs.DeleteKey(Lang.PrefsKey);
            Lang.LanguageVersion = Lang.LanguageType.ChinaZh_Hans;
        }

        [Fact]
        public void NoticeBoardIsLoadedBeforeTheUpdaterGoesOn()
        {
            ConfigUpdater.LoadLaunchSettings();
            ConfigUpdater updater = new GameObject("Updater").AddComponent<ConfigUpdater>();
            bool called = false;
            // called is checked with no pumping, so the callback runs before
            // LoadUpadaterConfigFile returns.
            updater.LoadUpadaterConfigFile(() => called = true);

            Assert.True(called);
            Config.ActivityInfo welcome = Config.AnnouncementDic[1];
            Assert.Equal(1, welcome.Type);
            Assert.True(welcome.IsNew);
            // Marks the announcement read while ActivityDic's entry 1 stays unread, so the two
            // dictionaries do not share that entry.
            Config.SetActivityRead(1, 1);
            Assert.True(welcome.IsRead);
            Assert.False(Config.ActivityDic[1].IsRead);
        }

        [Fact]
        public void ContentIsDownloadedOnlyWhenTheServerHasANewerVersion()
        {
            string userRoot = Application.userRoot;
            string assetVersion = LaunchInfo.LocalAssetVersion;
            // A fresh temp folder as userRoot keeps downloads apart from other files. Local
            // version "1" equals the first patchbase's version, so no update is expected; finally
            // restores both values even when an assertion throws.
            Application.userRoot = Path.Combine(Path.GetTempPath(), "civ-start-" + Guid.NewGuid().ToString("N"));
            LaunchInfo.LocalAssetVersion = "1";
            try
            {
                CheckAndDownload();
            }
            finally
            {
                Application.userRoot = userRoot;
                LaunchInfo.LocalAssetVersion = assetVersion;
            }
        }

        /// <summary>
        /// One server answers with two patchbase texts in turn. Version 1 equals the local version,
        /// so there is no update. Version 2 lists pack1 with size 5, so an update of 5 is reported;
        /// StartUpdate then downloads "12345", writes it to the asset-bundle path and raises the
        /// local version to 2.
        /// </summary>
        private static void CheckAndDownload()
        {
            // The lambda captures patchbase, so assigning it later changes what the server returns
            // without restarting it.
            string patchbase = "version=1\n";
            using (ContentServer server = new ContentServer(path =>
            {
                if (path == "/content/patchbase.ini") return patchbase;
                if (path == "/content/ChinaZh_Hans/pack1") return "12345";
                return null;
            }))
            {
                DownLoadAssetBundleManager manager = DownLoadAssetBundleManager.Instance;
                bool? update = null;
                float size = 0;
                // The result callback gives the update flag and the size, and any error fails the
                // test.
                manager.CheckUpdateAssetBundle(server.Url + "content/", (u, s, e) => { update = u; size = s; }, e => Assert.Fail(e), true, "ChinaZh_Hans");
                Pump(() => update.HasValue);
                Assert.False(update.Value);

                patchbase = "version=2\nappversion=1.3.0\nfile=pack1 5\n";
                update = null;
                manager.CheckUpdateAssetBundle(server.Url + "content/", (u, s, e) => { update = u; size = s; }, e => Assert.Fail(e), false, "ChinaZh_Hans");
                Pump(() => update.HasValue);
                Assert.True(update.Value);
                Assert.Equal(5f, size);
                uint pending;
                string url, version;
                Assert.True(CheckUpdateUtils.CheckUpdate(out pending, out url, out version));
                Assert.Equal("2", version);

                update = null;
                float lastProgress = 0;
                // update was reset to null, and the callback registered by the check sets it to
                // false when the download ends, with progress reported up to 100.
                manager.StartUpdate((speed, progress, bytes) => lastProgress = progress, null);
                Pump(() => update.HasValue);
                Assert.False(update.Value);
                Assert.Equal(100f, lastProgress);
                Assert.Equal("12345", File.ReadAllText(LaunchInfo.GetAssetbundletPath("pack1")));
                Assert.Equal("2", manager.GetLocalVersion());
                // Once version 2 is local, nothing is pending and CheckNewVersion does not report
                // a newer client.
                Assert.False(CheckUpdateUtils.CheckUpdate(out pending, out url, out version));
                bool newClient = true;
                CheckUpdateUtils.CheckNewVersion(r => newClient = r);
                Assert.False(newClient);
            }
        }

        [Fact]
        public void AnUnreachableContentServerIsReported()
        {
            string error = null;
            int port;
            // Port 0 makes the OS choose a free port, and stopping the listener at once leaves
            // nothing listening there, so the request gets no answer.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            DownLoadAssetBundleManager.Instance.CheckUpdateAssetBundle("http://127.0.0.1:" + port + "/", (u, s, e) => Assert.Fail("no answer expected"), e => error = e, false, "ChinaZh_Hans");
            Pump(() => error != null);
            Assert.Equal("WLS_ERROR", error);
        }

        /// <summary>
        /// Ticks the engine by 0.02 seconds per pass and sleeps 5 ms so that engine and HTTP
        /// callbacks can run. After ten seconds of wall time it stops, and the last assert fails
        /// with "timed out".
        /// </summary>
        private static void Pump(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!done() && DateTime.Now < end)
            {
                Engine.Tick(0.02f);
                Thread.Sleep(5);
            }
            Assert.True(done(), "timed out");
        }

        /// <summary>
        /// Serves each request path through the given function on a free loopback port. A null
        /// result becomes a 404 with an empty body.
        /// </summary>
        private sealed class ContentServer : IDisposable
        {
            private readonly HttpListener mListener = new HttpListener();
            private readonly Func<string, string> mFiles;

            public string Url { get; private set; }

            public ContentServer(Func<string, string> files)
            {
                mFiles = files;
                TcpListener free = new TcpListener(IPAddress.Loopback, 0);
                free.Start();
                int port = ((IPEndPoint)free.LocalEndpoint).Port;
                free.Stop();
                Url = "http://127.0.0.1:" + port + "/";
                mListener.Prefixes.Add(Url);
                mListener.Start();
                // Only one request is awaited at a time, and OnRequest re-arms the wait for the
                // next one.
                mListener.BeginGetContext(OnRequest, null);
            }

            private void OnRequest(IAsyncResult ar)
            {
                HttpListenerContext context;
                try
                {
                    context = mListener.EndGetContext(ar);
                    // The next wait starts before this response is written. Once Dispose closes
                    // the listener, EndGetContext throws, and the catch ends the chain.
                    mListener.BeginGetContext(OnRequest, null);
                }
                catch (Exception)
                {
                    return;
                }
                // AbsolutePath keeps its leading slash, as in "/content/patchbase.ini", and that
                // is the form the lookup function compares.
                string body = mFiles(context.Request.Url.AbsolutePath);
                context.Response.StatusCode = body == null ? 404 : 200;
                byte[] data = Encoding.UTF8.GetBytes(body ?? string.Empty);
                context.Response.OutputStream.Write(data, 0, data.Length);
                context.Response.Close();
            }

            public void Dispose()
            {
                mListener.Close();
            }
        }
    }
}
