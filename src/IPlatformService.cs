using System;
using System.Collections.Generic;
using Civilization.Launch.Helpers;

/// <summary>
/// Base of the services that talk to the platform SDK. A service registers a handler per callback
/// name in CreateService; a message from the native side is then handed to Execute, which runs the
/// handler registered under its name.
/// </summary>
public abstract class IPlatformService
{
    public delegate void PlatformHandler(string data);

    private Dictionary<string, PlatformHandler> mHandlerDic = new Dictionary<string, PlatformHandler>();

    /// <summary>
    /// Writes each callback to the log as it arrives.
    /// </summary>
    public bool Track { get; set; }

    public virtual void CreateService()
    {
    }

    /// <summary>
    /// A later registration under the same name replaces the earlier one.
    /// </summary>
    protected void RegisterHandler(string name, PlatformHandler handler)
    {
        if (string.IsNullOrEmpty(name) || handler == null)
        {
            return;
        }
        mHandlerDic[name] = handler;
    }

    /// <summary>
    /// Runs the handler registered under name; false when there is none.
    /// </summary>
    public bool Execute(string name, string data)
    {
        PlatformHandler handler;
        if (name == null || !mHandlerDic.TryGetValue(name, out handler))
        {
            return false;
        }
        if (Track)
        {
            LogHelper.LogWarning("IPlatformService::Execute ", name, " ", data);
        }
        handler(data);
        return true;
    }

    /// <summary>
    /// Android sends its results packed in one string, fields joined by ','. Null or empty data
    /// gives null.
    /// </summary>
    protected string[] GetAndroidStr(string data)
    {
        if (string.IsNullOrEmpty(data))
        {
            return null;
        }
        return data.Split(',');
    }

    protected bool isDelegateNotEmpty(Delegate handler)
    {
        return handler != null;
    }
}
