// Stand-in for the parts of Google's Play Asset Delivery and Play Core plugins for Unity
// (Google.Play.AssetDelivery, Google.Play.Common, Google.Play.Core) that the plugin's internal classes in
// src build on. They run on Android only, through the Java objects of the Unity stand-in.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Google.Play.Common.Internal
{
    public abstract class PlayAsyncOperationImpl<TResult, TError>
    {
        public bool IsDone { get; protected set; }

        public TError Error { get; protected set; }

        public abstract bool IsSuccessful { get; }
    }
}

namespace Google.Play.Core.Internal
{
    public static class PlayCoreHelper
    {
        public static string ConvertJavaString(AndroidJavaObject javaString)
        {
            if (javaString == null) return null;
            using (javaString)
            {
                return javaString.Call<string>("toString");
            }
        }
    }

    /// <summary>
    /// Runs events raised on Java threads on Unity's main thread, in the next frame's Update.
    /// </summary>
    public class PlayCoreEventHandler : MonoBehaviour
    {
        private static readonly Queue<Action> pending = new Queue<Action>();
        private static PlayCoreEventHandler instance;

        public static void HandleEvent(Action action)
        {
            lock (pending) pending.Enqueue(action);
            if (instance == null)
            {
                GameObject go = new GameObject("PlayCoreEventHandler");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<PlayCoreEventHandler>();
            }
        }

        private void Update()
        {
            while (true)
            {
                Action action;
                lock (pending)
                {
                    if (pending.Count == 0) return;
                    action = pending.Dequeue();
                }
                action();
            }
        }
    }
}

namespace Google.Play.AssetDelivery
{
    public enum AssetDeliveryErrorCode
    {
        NoError = 0,
    }

    public enum AssetPackStorageMethod
    {
        StorageFiles = 0,
        ApkAssets = 1,
    }

    public abstract class AssetLocation
    {
        public string Path { get; protected set; }

        public ulong Offset { get; protected set; }

        public ulong Size { get; protected set; }
    }

    public class AssetPackState
    {
        public string Name { get; private set; }

        public AssetPackState(AndroidJavaObject packState)
        {
            Name = packState.Call<string>("name");
        }
    }
}
