using UnityEngine;
using System;
using API = Civilization.GameLogic.API;

/// <summary>
/// Receives messages from native code, moves them onto the game's main thread and hands them to the
/// single listener set through SetMessageDelegate.
/// </summary>
public class V_Main : MonoBehaviour
{

    /// <summary>
    /// Holds only one listener; each SetMessageDelegate call replaces the previous one instead of
    /// adding to it.
    /// </summary>
    private onSendMessage OnSendMessage;
    //A static instance of the V_Main class, please usingV_Main.Instance method to get its instance.
    static public V_Main Instance;
    public delegate void onSendMessage(string methodName, string data);
    public void SetMessageDelegate(onSendMessage message)
    {
        // Passing null removes the listener, and later messages are dropped without error.
        OnSendMessage = message;
    }

    void Start()
    {
        //V_Main exists in the singleton pattern.
        if (V_Main.Instance == null)
        {
            // Only the first instance registers the native callback, so InterOp.Init runs at most
            // once per process.
            V_Main.Instance = this;
            //Initialized the message protocol instance
            InterOp.Init(Fun_OnReceiveNativeMessage);
        }
        //V_Main does not need to be destroy when loading a new Scene.
        DontDestroyOnLoad(gameObject);
    }

    //Native Message Call Back 
    private string Fun_OnReceiveNativeMessage(int messageID, string message)
    {
        string resultMsg = null;
        // The native callback may arrive on a non-Unity thread, so the work is queued rather than
        // run here; the switch therefore runs later, after this method has returned.
        ThreadDispatcherUtils.Instance().Enqueue(() =>
        {
            // Unknown message IDs match no case and are ignored.
            switch ((InterOpCommand)messageID)
            {
                // InitCallBack and PlayADCallBack are received but deliberately do nothing.
                case InterOpCommand.InitCallBack:

                    break;
                case InterOpCommand.LoginCallBack:
                    F_ReceiveFromNative(LoginCallbackDefine.UWP_ON_LOGIN_CALLBACK, message);
                    break;
                case InterOpCommand.PayCallBack:
                    F_ReceiveFromNative(PaymentCallbackDefine.UWP_ON_PAY, message);
                    break;
                case InterOpCommand.PlayADCallBack:
                    break;
                case InterOpCommand.CloseBlockPanel:
                    // Unity UI may only be touched on the main thread, which is why this runs
                    // inside the queued block.
                    API.CommonUI.CloseWaitPanel();
                    break;
                case InterOpCommand.GetPushToken:
                    F_ReceiveFromNative(LoginCallbackDefine.UWP_ON_GET_PUSH_TOKEN, message);
                    break;
            }
        });
        // Always null: the queued block cannot set a value before this return.
        return resultMsg;
    }

    /// <summary>
    /// The returned string is not used by the only caller shown.
    /// </summary>
    private string F_ReceiveFromNative(string command, string message)
    {
        // message must not be null, since GetHashCode on null throws NullReferenceException before
        // anything is queued.
        String result = "U3D return:" + message.GetHashCode();
        // Queued once more, so the listener runs on a later pass of the Unity thread than the
        // switch that chose the command.
        ActionHelper.Instance.QueueOnU3DThread((obj =>
        {
            //call the delegate function out side the library
            if (OnSendMessage != null)
            {
                // The listener is read when the action runs, not when it is queued, so one set in
                // between still receives the message.
                OnSendMessage(command, message);
            }
        }), null);
        return result;
    }
}
