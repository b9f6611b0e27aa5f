using UnityEngine;
using Civilization.Core.Helpers;
using Civilization.Launch;
using Civilization.Launch.Utils;

/// <summary>
/// Holds one instance of each platform service, each created with its callbacks registered, the
/// game's payment front, and the log collector that is started before login.
/// </summary>
public class SdkHelper : BaseHelper
{
    public GamePay Gamepay { get; private set; }
    public PaySevice Pay { get; private set; }
    public LoginService Login { get; private set; }
    public AidedService Aided { get; private set; }
    public AbroadService Abroad { get; private set; }
    public TrackInService Track { get; private set; }
    public TrackChannelService TrackChannel { get; private set; }
    public ReplayKitService ReplayKit { get; private set; }
    public InitSdkService InitSdk { get; private set; }

    private LogCollector mLogCollector;

    public SdkHelper()
    {
        Gamepay = new GamePay();
        Pay = CreateService<PaySevice>();
        Login = CreateService<LoginService>();
        Aided = CreateService<AidedService>();
        Abroad = CreateService<AbroadService>();
        Track = CreateService<TrackInService>();
        TrackChannel = CreateService<TrackChannelService>();
        ReplayKit = CreateService<ReplayKitService>();
        InitSdk = CreateService<InitSdkService>();
    }

    private T CreateService<T>() where T : IPlatformService, new()
    {
        T service = new T();
        service.CreateService();
        return service;
    }

    /// <summary>
    /// Starts the log collector in its pre-login mode, making it on first use.
    /// </summary>
    public void LoginBefore()
    {
        if (mLogCollector == null)
        {
            GameObject go = new GameObject(typeof(LogCollector).Name);
            Civilization.GameDontDestroys.Instance.DontDestroyOnLoad(go);
            mLogCollector = go.AddComponent<LogCollector>();
        }
        mLogCollector.LoginBefore();
    }

    /// <summary>
    /// Turns the log collector over to the logged-in role when the catcher is enabled; on phones
    /// only when ErrorLogPhoneOpen is set as well.
    /// </summary>
    public void LogCollectorInit(string roleName, string sceneId, string account, bool phoneOpen, bool enableCatcher)
    {
        if (!enableCatcher || mLogCollector == null)
        {
            return;
        }
        if ((LaunchInfo.bAndroid || LaunchInfo.bIPhone) && !phoneOpen)
        {
            return;
        }
        mLogCollector.AwakeInit(Application.version, Application.productName, roleName, string.Empty, string.Empty, string.Empty,
            System.DateTime.Now.ToString(), string.Empty, Config.gameId, Time.realtimeSinceStartup.ToString(), sceneId, account,
            Config.ChannelID, string.Empty, string.Empty, "false", string.Empty);
    }
}
