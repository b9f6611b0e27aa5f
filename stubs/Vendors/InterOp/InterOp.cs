// Stand-in for the UWP host's native interop bridge (InterOp and its message ids). There is no
// native host here: Init keeps the game's callback, and a message to the native side reaches
// nobody, so no callback ever comes back.
using System;

/// <summary>
/// Ids of the messages the native side sends back to the game (V_Main).
/// </summary>
public enum InterOpCommand
{
    InitCallBack = 0,
    LoginCallBack = 1,
    PayCallBack = 2,
    PlayADCallBack = 3,
    GetPushToken = 4,
    CloseBlockPanel = 5,
}

public static class InterOp
{
    private static Func<int, string, string> mCallback;

    public static void Init(Func<int, string, string> callback)
    {
        mCallback = callback;
    }

    public static void SendMessageToNative(int messageID, string message)
    {
    }
}
