using Civilization.Core.Helpers;

/// <summary>
/// Stand-in for the UWP sign-in plugin's wrapper. No sign-in service is here: a login request is
/// answered at once through the login callback, and the answer is that nobody is signed in ("1").
/// </summary>
public class LoginServerUWP
{
    public static void UWPRequestToLogin()
    {
        Helper.Sdk.Login.Execute(LoginCallbackDefine.UWP_ON_LOGIN_CALLBACK, string.Empty);
    }

    public static void OnLoginFinishedResult(string data, LoginService.OnLoginHandler handler)
    {
        handler("1", string.Empty, string.Empty, string.Empty);
    }
}
