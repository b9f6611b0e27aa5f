/*
 * Runs a stored callback once on a new thread started by StartNewThread; an exception the callback
 * throws is caught and written to the Unity error log rather than escaping the thread.
 */
using System.Threading;
using UnityEngine;

/// <summary>
/// 自定义线程
/// </summary>
public class CustomThread
{
    public delegate void RunCallback();

    public RunCallback runCallback;
    private Thread m_Thread;

    public CustomThread(RunCallback callback)
    {
        runCallback = callback;
    }

    ~CustomThread()
    {
        if (m_Thread != null)
            m_Thread.Abort();
    }

    /// <summary>
    /// 启动线程
    /// </summary>
    public void StartNewThread()
    {
        m_Thread = new Thread(Run);
        m_Thread.Start();
    }

    private void Run()
    {
        // With no callback the thread ends at once.
        if (runCallback != null)
        {
            try
            {
                runCallback();
            }
            catch (System.Exception e)
            {
                Debug.LogError("Invoke thread callback error! info :" + e);
            }
        }
    }
}
