/*
 * Runs the launch-time resource update. Awake attaches a ConfigUpdater. Start loads the updater
 * config, and its callback sets up the mobile SDK and resource paths, then asks
 * DownLoadAssetBundleManager to check the asset bundles. The finish callback decides from size,
 * free space and network type whether to download silently, ask the player through GuideUI, or
 * quit; when nothing is pending, it loads the resource config and game data. Progress callbacks
 * drive the GuideUI rate and text, and a first download error retries once with the other address
 * form. Once game data is ready, the component sends a scene-switch event and destroys its own
 * GameObject.
 */
using UnityEngine;
using static Civilization.GameLogic.API;
using Civilization.Launch.Define;
using Civilization.Launch.Utils;
using Civilization.Launch.Helpers;
using Civilization.Launch.Guide;
using Civilization.GameLogic.Define;
using Civilization.Launch;
using Civilization.Lanuch.Utils;
using Civilization.Lanuch.DownLoad;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Guide;
using Civilization.GameLogic.DataCenter;

namespace Civilization.GameLogic.Guide
{
    /// <summary>
    /// Lives on a launch GameObject and is destroyed with it when OnCompleteGameDataInit finishes,
    /// so its state covers only one update pass.
    /// </summary>
    public class Updater : MonoBehaviour
    {
        /// <summary>
        /// Added in Awake so it exists before Start calls LoadUpadaterConfigFile on it.
        /// </summary>
        private ConfigUpdater configUpdater;
        /// <summary>
        /// Set when DownLoadABFinish reports an update and cleared when it later reports
        /// completion.
        /// </summary>
        private bool mbHasUpdate;
        private float mfSumUpdateSize;
        /// <summary>
        /// Count of download errors: 0 lets DownLoadABError retry once, and any later error shows
        /// the error box because nothing here resets it.
        /// </summary>
        private int isFirstError;
        /// <summary>
        /// These localized texts stay empty until InitDownText fills them at the start of each
        /// CheckResUpdate.
        /// </summary>
        private string mStrDownLoading = string.Empty;
        private string mStrDownLoadSpeed = string.Empty;
        private string mStrHasDownLoad = string.Empty;
        private string mStrMaxDownLoad = string.Empty;
        private string mStrExtracting = string.Empty;
        private string mStrDownLoadComplete = string.Empty;
        private string mShowDownloadInfo = string.Empty;

        /// <summary>
        /// Address form passed to the Config path getters: true on the first check, false on the
        /// error retry, and flipped by OnUpdateResourceRetry.
        /// </summary>
        private bool mbDomainAddress = true;

        /// <summary>
        /// Holds the last status text or error message set by the download callbacks.
        /// </summary>
        private string contentTest = string.Empty;
        private void Awake()
        {
            // Unity runs Awake before Start, so the component is ready when Start uses it.
            configUpdater = gameObject.AddComponent<ConfigUpdater>();
        }

        private void Start()
        {
            LogHelper.LogWarning("Updater  Start");

            // Common UI is set up before the config load so that later GuideUI boxes and progress
            // can be shown.
            API.CommonUI.Init();
            Singleton<GameDataCollection>.Instance.StartCollect(DataCollectionEvent.resource_update);
            // Everything else waits for this callback: the SDK, the paths and the bundle check all
            // run only after the updater config has loaded.
            configUpdater.LoadUpadaterConfigFile(OnGameConfigLoadCallback);
        }

        private void OnGameConfigLoadCallback()
        {
            InitMobileSDK();
            TileMapResDefine.InitPath();
            ResourceDefine.InitAllPath();
            // The first check always uses the domain address form; DownLoadABError falls back to
            // false.
            CheckResUpdate(true);
        }

        private void InitMobileSDK()
        {
            // Platform SDK setup comes first, because the tracking, device-ID and crash calls
            // below go through the same SDK helper.
            Core.Helpers.Helper.Sdk.InitSdk.InitPlatformSDKEnvironment("MessageName", Config.appid, Config.appkey, Config.gameId, Config.mediaId, Config.ChannelID, Config.debugModel);
            //SDK - Track
            if (LaunchInfo.bAndroid)
            {
                // Android passes its own dump URL and true; every other platform uses the iOS URL
                // and false.
                Core.Helpers.Helper.Sdk.Track.MobileTrackActionInit(Config.gameId, Config.ChannelID, Config.NewDumpUrl_Android, true);
            }
            else
            {
                Core.Helpers.Helper.Sdk.Track.MobileTrackActionInit(Config.gameId, Config.ChannelID, Config.NewDumpUrl_IOS, false);
            }
            Core.Helpers.Helper.Sdk.Track.MobileTrackEngineStart();
            Core.Helpers.Helper.Sdk.Track.MobileTrackInitChannel();

            // Device ID and IDFA are read from the SDK only after its initialization above, and
            // are stored in Config.
            Config.SetDeviceCid(Core.Helpers.Helper.Sdk.Aided.GetDeviceID());
            Config.SetDeviceIDFA(Core.Helpers.Helper.Sdk.Aided.GetIDFA());

            Core.Helpers.Helper.Sdk.Track.MobileTrackCrashInit(Config.errorLogUrl, Config.errorLogUrlId, Config.NativeErrorUrl, Config.gameId,
                Config.strChannelName, string.Empty, string.Empty, Config.ChannelID, false, "System.Log");
            // Starts every tracked event here, then immediately ends activation, enter_forward and
            // game_launch as successful, since launch has reached this point.
            Singleton<GameDataCollection>.Instance.DataCollect(Net.GameNetData.ServerId, Net.GameNetData.ServerIp, Net.GameNetData.SnailAccount, Net.GameNetData.RoleName);
            Singleton<GameDataCollection>.Instance.StartCollect(DataCollectionEvent.enter_forward);
            Singleton<GameDataCollection>.Instance.StartCollect(DataCollectionEvent.enter_back);
            Singleton<GameDataCollection>.Instance.StartCollect(DataCollectionEvent.activation);
            Singleton<GameDataCollection>.Instance.StartCollect(DataCollectionEvent.game_launch);
            Singleton<GameDataCollection>.Instance.StartCollect(DataCollectionEvent.resource_load);
            Singleton<GameDataCollection>.Instance.StartCollect(DataCollectionEvent.create_role);
            Singleton<GameDataCollection>.Instance.StartCollect(DataCollectionEvent.login);
            Singleton<GameDataCollection>.Instance.StartCollect(DataCollectionEvent.enter_game);
            Singleton<GameDataCollection>.Instance.StartCollect(DataCollectionEvent.quit_game);
            Singleton<GameDataCollection>.Instance.StartCollect(DataCollectionEvent.offline);
            Singleton<GameDataCollection>.Instance.StartCollect(DataCollectionEvent.register);
            Singleton<GameDataCollection>.Instance.EndCollect(DataCollectionEvent.activation, true);
            Singleton<GameDataCollection>.Instance.EndCollect(DataCollectionEvent.enter_forward, true);
            Singleton<GameDataCollection>.Instance.EndCollect(DataCollectionEvent.game_launch, true);

            //违规检测
            if (Config.accInfo.Count >= 2)
            {
                // Passes the lists under keys "1" and "2" of Config.accInfo as arrays, and only
                // when the dictionary holds at least two entries.
                Core.Helpers.Helper.Sdk.Aided.StartIllegalAppWatcher(Config.accInfo["1"].ToArray(), Config.accInfo["2"].ToArray());
            }
            Core.Helpers.Helper.Sdk.Aided.StartRemotePushService("1234567890", Config.pushServiceIP, Config.pushServicePOST);

            //facebook
            Core.Helpers.Helper.Sdk.Abroad.InitFacebookShare();
            // Network endpoint tooling is set up last, after all SDK services.
            Core.Net.IPEndPointTool.InitInternet();
        }

        private void OnCheckVersionUpdate(string message)
        {
            // Only logs the version-check result; it does not affect the update flow.
            LogHelper.LogWarning("StartGuide::OnCheckVersionUpdate:", message);
        }

        private void InitDownText()
        {
            mStrDownLoading = API.StringHelper.StringBuilder(LaunchInfo.GetUdpateLangage("UpdateRemoteConfig"));
            mStrDownLoadSpeed = API.StringHelper.StringBuilder(LaunchInfo.GetUdpateLangage("DownLoadSpeed"));
            mStrHasDownLoad = API.StringHelper.StringBuilder(LaunchInfo.GetUdpateLangage("HasDownLoad"));
            mStrMaxDownLoad = API.StringHelper.StringBuilder(LaunchInfo.GetUdpateLangage("MaxDownLoad"));
            mStrExtracting = API.StringHelper.StringBuilder(LaunchInfo.GetUdpateLangage("Extracting"));
            mStrDownLoadComplete = API.StringHelper.StringBuilder(LaunchInfo.GetUdpateLangage("DownloadComplete"));
        }
        /// <summary>
        /// Can be re-entered with the other address form by the first error or by
        /// OnUpdateResourceRetry, which reloads the texts and re-reads the paths each time.
        /// </summary>
        private void CheckResUpdate(bool bDomainAddress)
        {
            InitDownText();

            mbDomainAddress = bDomainAddress;

            var cdnPath = Config.GetABCdnPath(mbDomainAddress);

            var remotePath = Config.GetRemoatepatchbasePath(mbDomainAddress);

            // Runs before the bundle check so that a first-install cache clear happens before the
            // manager compares local bundles.
            bool clearCache = CheckFirstInstall();

            LogHelper.LogWarning("patchbase.ini version folder remote address:" + remotePath, " clear cache = ", clearCache);

            //AssetBundles
            var language = Launch.Language.Language.GetDownloadCountryName();
            // The manager reports back through DownLoadABFinish or DownLoadABError; clearCache and
            // the download country name shape what it checks.
            DownLoadAssetBundleManager.Instance.CheckUpdateAssetBundle(remotePath,
                DownLoadABFinish, DownLoadABError, clearCache, language);
        }

        /// <summary>
        /// Android卸载重装，ios开机会自动清理cache文件，重新生成ResClient文件客户端版本是1。
        /// 为了玩家反应，客户端第一次安装时清理AB包
        /// </summary>
        private bool CheckFirstInstall()
        {
            bool bInstall = API.Setting.GetClientVersion(Config.InstallationVersion);
            // On a true result, cached bundles are cleared before the installation version is
            // recorded.
            if (bInstall)
            {
                Core.Helpers.BundleHelper.ClearLocalCacheAB();
                API.Setting.SetClientVersion(Config.InstallationVersion);
            }
            return bInstall;
        }

        /// <summary>
        /// Handles both outcomes of the check: isUpdate true means bundles are pending, and false
        /// means nothing is pending or a download or extract step has finished.
        /// </summary>
        private void DownLoadABFinish(bool isUpdate, float sumUpdateSize = 0, bool isExtract = false)
        {
            if (isUpdate)
            {
                contentTest = "begin download！";
                LogHelper.LogWarning(contentTest);
                mbHasUpdate = true;
                // Clamps the size to at least 0.01, so a zero-sized report never reaches the size
                // prompts as zero.
                if (sumUpdateSize < 0.01f)
                {
                    sumUpdateSize = 0.01f;
                }
                mfSumUpdateSize = sumUpdateSize;
                // Converts to mega units with two decimals, e.g. 10485760 gives 10.00, the value
                // shown in the download prompt.
                double fileSize = System.Math.Round(sumUpdateSize / 1024 / 1024, 2);
                float restSize = Core.Helpers.Helper.Sdk.Aided.GetRestSDCardSpace();
                // Raw sizes under 5120 start downloading without any prompt or space check.
                if (sumUpdateSize < 5120)
                {
                    LogHelper.LogWarning("====== update u3d1");
                    DownLoadAssetBundleManager.Instance.StartUpdate(DownLoadABProgress, ExtractABProgress);
                    return;
                }
                else if (fileSize < restSize - 300)
                {
                    int netWorkType = Core.Helpers.Helper.Sdk.Aided.GetNetworkType();
                    // Network type 0 shows a no-connection box whose confirm tries the download
                    // anyway, and type 1 downloads at once. Any other type asks the player with
                    // the size, and declining enters the game with local data.
                    if (netWorkType == 0)
                    {
                        string text = LaunchInfo.GetUdpateLangage("CantConnectToHost");
                        GuideUI.Instance.ShowMBox(3, text, OnYesDownLoadAssets, OnNoDownLoadAssets, LaunchInfo.GetUdpateLangage("ExitBtn"));
                    }
                    else if (netWorkType == 1)
                    {
                        LogHelper.LogWarning("====== update u3d2");
                        OnYesDownLoadAssets();
                        return;
                    }
                    else
                    {
                        string showInfo = string.Format(LaunchInfo.GetUdpateLangage("promptisdownloadassets"), fileSize);
                        GuideUI.Instance.ShowMBox(4, showInfo, OnYesDownLoadAssets, OnNoDownLoadAssetsAndEnterGame, LaunchInfo.GetUdpateLangage("ExitBtn"));
                    }
                    return;
                }
                else
                {
                    string text = LaunchInfo.GetUdpateLangage("promptisdownloadassetsARM");
                    // Not enough space: the box's only action is OnNoDownLoadAssets, so confirming
                    // quits the game.
                    GuideUI.Instance.ShowMBox(1, text, OnNoDownLoadAssets, null, LaunchInfo.GetUdpateLangage("ExitBtn"));
                }
            }
            else
            {
                // When an extract step finished or no whole package is needed, the manager is told
                // no update runs; otherwise whole packages keep downloading in the background
                // while the game loads.
                if (isExtract)
                {
                    LogHelper.LogWarning("other pack download complete");
                    DownLoadAssetBundleManager.Instance.UnUpdate();
                }
                else if (DownLoadAssetBundleManager.Instance.IsNeedUpdateGamePackage())
                {
                    //如果需要下载游戏的whole资源包,需要后台下载
                    DownLoadAssetBundleManager.Instance.UpdateGameWholePackagesOnBackground();
                }
                else
                {
                    DownLoadAssetBundleManager.Instance.UnUpdate();
                }

                if (mbHasUpdate)
                {
                    mbHasUpdate = false;
                }
                // Starts resource_load tracking and SDK pre-login before the resource config load
                // below.
                OnGameUpdaterCallBack();

                contentTest = "download complete";

                //加载Resource和Table
                BundleHelper.LoadResourceConfig(() =>
                {
                    GameDataInit g = new GameDataInit();
                    g.Init(OnCompleteGameDataInit);
                });
            }
        }

        private void OnGameUpdaterCallBack()
        {
            Singleton<GameDataCollection>.Instance.StartCollect(DataCollectionEvent.resource_load);
            Core.Helpers.Helper.Sdk.LoginBefore();
        }

        private void OnYesDownLoadAssets()
        {
            // Sets up the updater UI at 0% with versions before starting, so the first progress
            // callback has a screen to update.
            GuideUI.Instance.Create(GuideUI.GuideState.Updater);
            GuideUI.Instance.ShowRate(true);
            GuideUI.Instance.SetRate(0);
            GuideUI.Instance.ShowInfo(mStrDownLoading);
            GuideUI.Instance.SetVersion(DownLoadAssetBundleManager.Instance.GetLocalVersion(), DownLoadAssetBundleManager.Instance.GetServerVersion());
            DownLoadAssetBundleManager.Instance.StartUpdate(DownLoadABProgress, ExtractABProgress);
        }

        private void OnNoDownLoadAssets()
        {
            // Ends resource_update as failed and quit_game as done before exiting. QQ builds exit
            // through the QQ helper and do nothing if it is null; other builds set ForceQuit and
            // then quit the application.
            Singleton<GameDataCollection>.Instance.EndCollect(DataCollectionEvent.resource_update, false);
            Singleton<GameDataCollection>.Instance.EndCollect(DataCollectionEvent.quit_game, true);
            if (LaunchInfo.bQQ)
            {
                if (Core.Helpers.Helper.mQQMsgHelper != null)
                {
                    Core.Helpers.Helper.mQQMsgHelper.GameExit();
                }
            }
            else
            {
                ForceQuit = true;
                Application.Quit();
            }
        }

        /// <summary>
        /// Skips the download and loads the resource config and game data with the bundles already
        /// on the device.
        /// </summary>
        private void OnNoDownLoadAssetsAndEnterGame()
        {
            //加载Resource和Table
            BundleHelper.LoadResourceConfig(() =>
            {
                GameDataInit g = new GameDataInit();
                g.Init(OnCompleteGameDataInit);
            });
        }

        private void DownLoadABError(string error)
        {
            // The first error retries the whole check with the non-domain address form instead of
            // showing anything to the player.
            if (isFirstError == 0)
            {
                //逻辑出错次数加1
                isFirstError++;

                CheckResUpdate(false);
            }
            else
            {
                contentTest = error;
                LogHelper.LogWarning(error);
                // Looks up the localized text under "DownloadErrorCode_" plus the error string;
                // confirming runs this class's OnErrorQuit and the other button runs
                // LaunchUtils.OnErrorQuit.
                GuideUI.Instance.ShowMBox(3, LaunchInfo.GetUdpateLangage(API.StringHelper.StringBuilder("DownloadErrorCode_", error)), OnErrorQuit, LaunchUtils.OnErrorQuit, string.Empty);
            }
        }

        /// <summary>
        /// Same exit steps as OnNoDownLoadAssets: tracking is ended first, then the QQ or
        /// application quit.
        /// </summary>
        private void OnErrorQuit()
        {
            Singleton<GameDataCollection>.Instance.EndCollect(DataCollectionEvent.resource_update, false);
            Singleton<GameDataCollection>.Instance.EndCollect(DataCollectionEvent.quit_game, true);
            if (LaunchInfo.bQQ)
            {
                if (Core.Helpers.Helper.mQQMsgHelper != null)
                {
                    Core.Helpers.Helper.mQQMsgHelper.GameExit();
                }
            }
            else
            {
                ForceQuit = true;
                Application.Quit();
            }
        }

        private void DownLoadABProgress(float curUpdateSpeed, float curProgress, float curUpdateSize)
        {
            // Zero progress is skipped, which also keeps the total-size estimate below from
            // dividing by zero.
            if (Equals(curProgress, 0.0f))
                return;

            // Scales speed and size down by 1,000,000, a decimal factor unlike the 1024-based
            // rounding in DownLoadABFinish.
            curUpdateSpeed = curUpdateSpeed * 0.001f * 0.001f;
            curUpdateSize = curUpdateSize * 0.001f * 0.001f;

            // The third value estimates the total by treating progress as a percent, e.g. 25 done
            // at progress 50 gives 25 * 100 / 50 = 50.00.
            mShowDownloadInfo = string.Format(LaunchInfo.GetUdpateLangage("DownLoadInfo"),
                GetSubFloat(curUpdateSpeed), GetSubFloat(curUpdateSize), GetSubFloat((curUpdateSize * 100f) / curProgress));
            GuideUI.Instance.ShowInfo(mShowDownloadInfo);
            // The rate bar takes a whole percent, so 49.9 shows as 49.
            GuideUI.Instance.SetRate((int)curProgress);
        }

        private string GetSubFloat(float fVal)
        {
            // Two decimals with at least one integer digit, e.g. 0.5 becomes "0.50".
            return fVal.ToString("#0.00");
        }

        private void ExtractABProgress(float fProgress, float fSinglePackageProgress)
        {
            // Shows the extracting text followed by the overall percent, and sets the bar from the
            // same value.
            GuideUI.Instance.ShowInfo(API.StringHelper.StringBuilder(mStrExtracting, fProgress, "%"));
            GuideUI.Instance.SetRate((int)fProgress);
        }

        public void OnUpdateResourceRetry()
        {
            // Rechecks with the opposite address form from the one the last check used.
            CheckResUpdate(!mbDomainAddress);
        }

        private static System.Action sPendingAction;
        private void OnCompleteGameDataInit()
        {
            // Both tracked events end as successful, whether the game data came after a download
            // or straight from local bundles.
            Singleton<GameDataCollection>.Instance.EndCollect(DataCollectionEvent.resource_update, true);
            Singleton<GameDataCollection>.Instance.EndCollect(DataCollectionEvent.resource_load, true);

            LogHelper.LogWarning("Updater  OnCompleteGameDataInit");
            LogHelper.LogWarning("Config.ClientInstallUrl = ", Config.ClientInstallUrl);
            Core.Helpers.Helper.Sdk.Aided.CheckNewVersionUpdate(Config.ClientInstallUrl, OnCheckVersionUpdate);
            Core.Helpers.Helper.GUI.SetPrefabPath(ResourceDefine.UIPath);
            API.Scene.Init();
            API.GameFunc.Init();
            // The scene and GUI prefab path are set up before the updater UI is hidden and the
            // scene switch is sent.
            GuideUI.Instance.Hide();

            var store = Core.Var.VarStore.CreateVarStore();
            // The event payload carries the integer 1 for the Scene_Switch listeners.
            store.AddInt(1);
            API.Event.Send(Launch.Event.EventDefine.Scene_Switch, store);
            // Removes this GameObject at once, together with the ConfigUpdater added in Awake; the
            // static API call after it still runs because this method keeps executing.
            DestroyImmediate(gameObject);
            API.CommonUI.InitDelayService();
        }
    }
}
