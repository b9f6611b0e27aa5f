using UnityEngine;

/// <summary>
/// Start-up, user and language settings of the platform SDK, and the channel's own exit. No
/// platform SDK runs in this build: the settings have nowhere to go, and the channel exit quits at
/// once.
/// </summary>
public class InitSdkService : IPlatformService
{
    public void InitPlatformSDKEnvironment(string messageName, string appId, string appKey, string gameId, string mediaId, string channelId, bool debugModel)
    {
    }

    public void SetUserInfoAfterLogged(string accountId, string roleId)
    {
    }

    public void SetPlatformLanguage(int language)
    {
    }

    public void ChannelExitGame()
    {
        Application.Quit();
    }
}
