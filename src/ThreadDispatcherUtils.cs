using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs work handed over from other threads (native callbacks) on the main thread, in the order it
/// was queued, during the next Update.
/// </summary>
public class ThreadDispatcherUtils : MonoBehaviour
{
    private static ThreadDispatcherUtils mInstance = null;
    private static readonly Queue<Action> mQueue = new Queue<Action>();

    public static ThreadDispatcherUtils Instance()
    {
        if (mInstance == null)
        {
            GameObject go = new GameObject("ThreadDispatcherUtils");
            DontDestroyOnLoad(go);
            mInstance = go.AddComponent<ThreadDispatcherUtils>();
        }
        return mInstance;
    }

    public void Enqueue(Action action)
    {
        lock (mQueue)
        {
            mQueue.Enqueue(action);
        }
    }

    private void Update()
    {
        lock (mQueue)
        {
            while (mQueue.Count > 0)
            {
                mQueue.Dequeue().Invoke();
            }
        }
    }
}
