using UnityEngine;
using Civilization.Launch.Helpers;

/// <summary>
/// Receiver of the channel SDK's messages (named in MethodDefine) on the main thread. Nothing in the
/// game listens to these names, so CallBack only writes the message and its fields to the log.
/// </summary>
public class PlatformCallBack : MonoBehaviour
{
    protected void CallBack(string method, params string[] args)
    {
        LogHelper.Log("PlatformCallBack::CallBack ", method, " ", args == null ? string.Empty : string.Join(",", args));
    }
}
