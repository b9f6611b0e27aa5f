/*
 * Runs the chat connection on a background thread and hands results to the main thread through a
 * queue. Connect starts a thread that connects, publishes the socket under mSendLock, and reads
 * framed messages until the stream ends. Each queued item carries the generation of the connect
 * that made it. Disconnect and each new Connect advance the generation, so ProcessMessage drops
 * leftovers from older links. ProcessMessage must be called regularly to clear Busy after a loss,
 * report events and run message callbacks.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using Civilization.Core.Var;
using Civilization.Launch.Helpers;
using ClientNet;

namespace Fm_ChatNet
{
    /// <summary>
    /// The chat server connection over TCP, in the game socket's framing (ClientNet.NetMessage).
    /// Connecting and reading run on a thread of their own and only queue what comes;
    /// ProcessMessage, on the main thread, hands each message to the callback registered for its
    /// code and tells the owner, in order, when the link is made or lost.
    /// </summary>
    public class ChatSock
    {
        public delegate void ChatCallBack(VarStore args);

        public enum SockEvent
        {
            None,
            Connected,
            Closed,
        }

        private struct ChatItem
        {
            /// <summary>
            /// The mGeneration value of the Connect that queued this item; ProcessMessage skips
            /// items whose value is no longer current.
            /// </summary>
            public int Generation;
            public SockEvent Event;
            public int Code;
            public VarStore Args;
        }

        /// <summary>
        /// The only channel from the reading thread to the main thread; ProcessMessage empties it.
        /// </summary>
        private readonly ConcurrentQueue<ChatItem> mQueue = new ConcurrentQueue<ChatItem>();
        /// <summary>
        /// One callback per message code; registering a code again replaces its callback. Only
        /// ProcessMessage calls these callbacks.
        /// </summary>
        private readonly Dictionary<int, ChatCallBack> mCallbacks = new Dictionary<int, ChatCallBack>();
        /// <summary>
        /// Guards the socket fields and mBusy. It also guards the generation check that decides
        /// whether a finished connect may publish its socket.
        /// </summary>
        private readonly object mSendLock = new object();
        private TcpClient mClient;
        private NetworkStream mStream;
        /// <summary>
        /// Advanced by every Connect and every Disconnect.
        /// </summary>
        private int mGeneration;
        private volatile bool mBusy;
        private readonly Action<SockEvent> mOnSockEvent;

        public ChatSock(Action<SockEvent> onSockEvent)
        {
            mOnSockEvent = onSockEvent;
        }

        /// <summary>
        /// True from the start of a connect until the link is lost or dropped.
        /// </summary>
        public bool Busy
        {
            get { return mBusy; }
        }

        public void RegistCallback(int code, ChatCallBack callBack)
        {
            mCallbacks[code] = callBack;
        }

        public void UnRegistCallback(int code)
        {
            mCallbacks.Remove(code);
        }

        public bool Connect(string addr, int port)
        {
            // Refuses while a link is being made or is open, and for an empty address or a port
            // outside 1 to 65535.
            if (mBusy || string.IsNullOrEmpty(addr) || port <= 0 || port > 65535)
                return false;
            // The new generation is taken before the thread starts, so everything still queued by
            // an older link becomes stale at once.
            int generation = Interlocked.Increment(ref mGeneration);
            mBusy = true;
            Thread thread = new Thread(() => Run(addr, port, generation));
            thread.IsBackground = true;
            thread.Name = "ChatSock";
            thread.Start();
            return true;
        }

        private void Run(string addr, int port, int generation)
        {
            TcpClient client = new TcpClient();
            NetworkStream stream;
            try
            {
                client.NoDelay = true;
                // A blocking connect; it runs on the worker thread, so the main thread never waits
                // for it.
                client.Connect(addr, port);
                stream = client.GetStream();
            }
            catch (Exception e)
            {
                LogHelper.LogWarning("ChatSock connect ", addr, ":", port, " failed: ", e.Message);
                client.Dispose();
                // A failed connect queues Closed, which ProcessMessage turns into Busy false and
                // reports to the owner.
                Enqueue(generation, SockEvent.Closed);
                return;
            }
            lock (mSendLock)
            {
                // A Disconnect or a newer Connect made while connecting advanced the generation,
                // so this socket is closed quietly and no event is queued.
                if (generation != mGeneration)
                {
                    client.Dispose();
                    return;
                }
                mClient = client;
                mStream = stream;
            }
            Enqueue(generation, SockEvent.Connected);
            try
            {
                while (true)
                {
                    int code;
                    VarStore args = NetMessage.Read(stream, out code);
                    // A null message ends the read loop, and Closed is queued below.
                    if (args == null)
                        break;
                    mQueue.Enqueue(new ChatItem { Generation = generation, Code = code, Args = args });
                }
            }
            catch (Exception e)
            {
                // Disconnect closes the client and makes the blocked read throw, so only a failure
                // on the current link is logged.
                if (generation == mGeneration)
                    LogHelper.LogWarning("ChatSock read failed: ", e.Message);
            }
            // Queued whatever ended the loop; after a Disconnect its stale generation makes
            // ProcessMessage ignore it.
            Enqueue(generation, SockEvent.Closed);
        }

        private void Enqueue(int generation, SockEvent sockEvent)
        {
            mQueue.Enqueue(new ChatItem { Generation = generation, Event = sockEvent });
        }

        /// <summary>
        /// Drops the link; nothing it queued is raised afterwards.
        /// </summary>
        public void Disconnect()
        {
            lock (mSendLock)
            {
                // Advancing the generation makes every queued or later item from the old thread
                // stale. Closing the client ends that thread's blocking read.
                Interlocked.Increment(ref mGeneration);
                if (mClient != null)
                    mClient.Close();
                mClient = null;
                mStream = null;
                mBusy = false;
            }
        }

        public bool Send(int code, VarStore args)
        {
            // Packing is done outside the lock to keep the time the lock is held short.
            byte[] data = NetMessage.Pack(code, args);
            lock (mSendLock)
            {
                // Before the connect finishes, or after the link is dropped, nothing is sent and
                // false is returned.
                if (mStream == null)
                    return false;
                try
                {
                    mStream.Write(data, 0, data.Length);
                    return true;
                }
                catch (Exception e)
                {
                    LogHelper.LogWarning("ChatSock send failed: ", e.Message);
                    // Closing the client after a failed write ends the reading thread, which then
                    // queues Closed so ProcessMessage clears the state.
                    mClient.Close();
                    return false;
                }
            }
        }

        /// <summary>
        /// Raises what was queued since the last call.
        /// </summary>
        public void ProcessMessage()
        {
            ChatItem item;
            // Drains everything queued so far, in arrival order, on the calling thread.
            while (mQueue.TryDequeue(out item))
            {
                if (item.Generation != mGeneration)
                    continue;
                if (item.Event == SockEvent.Closed)
                {
                    // State is cleared before the owner hears Closed, so the owner can call
                    // Connect again from inside its handler.
                    lock (mSendLock)
                    {
                        if (mClient != null)
                            mClient.Close();
                        mClient = null;
                        mStream = null;
                        mBusy = false;
                    }
                }
                // Connected and Closed go only to the owner, never to the message callbacks.
                if (item.Event != SockEvent.None)
                {
                    if (mOnSockEvent != null)
                        mOnSockEvent(item.Event);
                    continue;
                }
                ChatCallBack callBack;
                // A message whose code has no callback is dropped.
                if (mCallbacks.TryGetValue(item.Code, out callBack) && callBack != null)
                    callBack(item.Args);
            }
        }
    }
}
