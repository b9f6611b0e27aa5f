/*
 * Keeps at most one TCP connection. Each Connect opens and reads it on a background thread, and
 * callers write to it from any thread under one lock. Every connection attempt takes a new
 * generation number, and its thread stamps everything it queues with that number. ProcessMessage
 * throws away items whose stamp is no longer current, which is how Disconnect or a new Connect
 * silences an old thread. mSendLock guards the client, the stream and a thread's generation check
 * when it installs or tears down its socket. Init must run before anything is delivered.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Civilization.Core.Var;
using Civilization.Launch.Helpers;
using OnNetSystemEvent = Civilization.Launch.Delegate.OnNetSystemEvent;

namespace ClientNet
{
    /// <summary>
    /// The game server connection over TCP, framed by NetMessage. Connecting and reading run on a
    /// thread of their own and only queue what happens; ProcessMessage, called every frame on the
    /// main thread, raises the connection events (NetEventCode.on_connected, on_connect_fail,
    /// on_close) to the callbacks registered here and hands each message to the receiver.
    /// A disconnect asked for by the client raises no on_close, and what an old connection left
    /// in the queue is dropped.
    /// </summary>
    public class GameSock : IGameSock
    {
        /// <summary>
        /// One queued entry: a socket event when IsSockEvent is set, with Code a NetEventCode;
        /// otherwise a server message with its code and body.
        /// </summary>
        private struct SockItem
        {
            public int Generation;
            public bool IsSockEvent;
            public int Code;
            public VarStore Args;
        }

        private readonly ConcurrentQueue<SockItem> mQueue = new ConcurrentQueue<SockItem>();
        private readonly Dictionary<int, OnNetSystemEvent> mCallbacks = new Dictionary<int, OnNetSystemEvent>();
        private readonly object mSendLock = new object();

        private ISockCallee mCallee;
        private GameReceiver mReceiver;
        private GameSender mSender;
        private TcpClient mClient;
        private NetworkStream mStream;
        private volatile SockState mState = SockState.Idle;
        /// <summary>
        /// Raised by every Connect and Disconnect. A reading thread keeps the value it started
        /// with, and only the thread whose value is still current may change mState or close the
        /// socket.
        /// </summary>
        private int mGeneration;
        private string mRoleName = string.Empty;

        public bool Init(ISockCallee sockcall)
        {
            mCallee = sockcall;
            mReceiver = new GameReceiver();
            mSender = new GameSender(this);
            return true;
        }

        /// <summary>
        /// Closes the socket without raising the generation, so the reading thread of a connection
        /// that is up sees its read end and queues an on_close that ProcessMessage still delivers;
        /// Disconnect drops it instead.
        /// </summary>
        public void InitUserSock()
        {
            CloseSocket();
            mState = SockState.Idle;
        }

        public IGameSender GetGameSender()
        {
            return mSender;
        }

        public IGameReceiver GetGameReceiver()
        {
            return mReceiver;
        }

        /// <summary>
        /// No UDP channel is kept.
        /// </summary>
        public IGameUdp GetGameUdp()
        {
            return null;
        }

        /// <summary>
        /// Starts connecting and returns at once; the outcome comes as on_connected or
        /// on_connect_fail. Refused while a connection is up or being made.
        /// </summary>
        public bool Connect(string addr, int port, string net_sys)
        {
            // Failed and Idle both allow a new attempt, so a failed connect can be retried
            // directly.
            if (mState == SockState.Connecting || mState == SockState.Connected)
                return false;
            if (string.IsNullOrEmpty(addr) || port <= 0 || port > 65535)
                return false;

            // The generation is raised after the old socket is closed and is captured by the new
            // thread, so anything the previous connection still queues is dropped.
            CloseSocket();
            int generation = Interlocked.Increment(ref mGeneration);
            mState = SockState.Connecting;
            Thread thread = new Thread(() => Run(addr, port, generation));
            // Runs as a background thread so that a thread blocked in connect or read does not
            // keep the process alive.
            thread.IsBackground = true;
            thread.Name = "GameSock";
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
                client.Connect(addr, port);
                stream = client.GetStream();
            }
            catch (Exception e)
            {
                LogHelper.LogWarning("GameSock connect ", addr, ":", port, " failed: ", e.Message);
                client.Dispose();
                // Only a current attempt may set Failed, because a newer Connect or Disconnect
                // owns mState. The event is queued either way and dropped later if it is stale.
                if (generation == mGeneration)
                    mState = SockState.Failed;
                PushEvent(generation, NetEventCode.on_connect_fail);
                return;
            }

            lock (mSendLock)
            {
                // A Disconnect or Connect during the blocking connect raised the generation; this
                // client is then discarded and no event is queued at all.
                if (generation != mGeneration)
                {
                    client.Dispose();
                    return;
                }
                mClient = client;
                mStream = stream;
                mState = SockState.Connected;
            }
            PushEvent(generation, NetEventCode.on_connected);

            try
            {
                while (true)
                {
                    int code;
                    // Blocks until one whole message arrives. A null result means the stream
                    // ended, and a bad length or a short body throws; either way the loop ends.
                    VarStore args = NetMessage.Read(stream, out code);
                    if (args == null)
                        break;
                    mQueue.Enqueue(new SockItem { Generation = generation, Code = code, Args = args });
                }
            }
            catch (Exception e)
            {
                // A stale thread's read fails because Disconnect or Connect closed its socket, so
                // only the current thread logs.
                if (generation == mGeneration)
                    LogHelper.LogWarning("GameSock read failed: ", e.Message);
            }

            lock (mSendLock)
            {
                // Without this check, a finished old thread would set Idle and close the socket of
                // the connection that replaced it.
                if (generation == mGeneration)
                {
                    mState = SockState.Idle;
                    CloseSocketLocked();
                }
            }
            // Queued unconditionally; only the generation check in ProcessMessage decides whether
            // it is raised.
            PushEvent(generation, NetEventCode.on_close);
        }

        private void PushEvent(int generation, int code)
        {
            mQueue.Enqueue(new SockItem { Generation = generation, IsSockEvent = true, Code = code, Args = VarStore.CreateVarStore() });
        }

        public bool Connected()
        {
            return mState == SockState.Connected;
        }

        public bool Disconnect(bool bShutDown)
        {
            // Raised before closing, so the reading thread, whose read then fails, finds itself
            // stale: it neither logs nor resets state, and its on_close is dropped.
            Interlocked.Increment(ref mGeneration);
            bool wasOpen = CloseSocket();
            mState = SockState.Idle;
            return wasOpen;
        }

        private bool CloseSocket()
        {
            lock (mSendLock)
            {
                return CloseSocketLocked();
            }
        }

        /// <summary>
        /// The caller must hold mSendLock. Returns whether there was a client to close.
        /// </summary>
        private bool CloseSocketLocked()
        {
            if (mClient == null)
                return false;
            try
            {
                // Close errors are swallowed so that the fields are still cleared and the socket
                // counts as gone.
                mClient.Close();
            }
            catch (Exception)
            {
            }
            mClient = null;
            mStream = null;
            return true;
        }

        public SockState GetState()
        {
            return mState;
        }

        public bool IsNetBlock()
        {
            return false;
        }

        public bool RegistCallBack(int iEventID, OnNetSystemEvent callBack)
        {
            if (callBack == null)
                return false;
            // One callback per event id; registering the same id again replaces the previous
            // callback.
            mCallbacks[iEventID] = callBack;
            return true;
        }

        public bool RemoveCallBack(int iEventID)
        {
            return mCallbacks.Remove(iEventID);
        }

        public bool UdpOpen(string uid, string strIp, int nPort, string strServerIP)
        {
            return false;
        }

        public bool UdpClose()
        {
            return true;
        }

        public void SetRoleName(string strRoleName)
        {
            mRoleName = strRoleName ?? string.Empty;
        }

        public void OnPause()
        {
        }

        public void OnResume()
        {
        }

        /// <summary>
        /// Writes one message to the server; false when not connected or the write failed (the
        /// reading thread then reports the close).
        /// </summary>
        public bool Send(int code, VarStore args)
        {
            // Packing happens before the lock, so building a message does not hold up other
            // senders. The lock keeps each message's bytes contiguous on the stream and stops
            // CloseSocket from nulling the stream mid-write.
            byte[] data = NetMessage.Pack(code, args);
            lock (mSendLock)
            {
                if (mStream == null || mState != SockState.Connected)
                    return false;
                try
                {
                    mStream.Write(data, 0, data.Length);
                    return true;
                }
                catch (Exception e)
                {
                    LogHelper.LogWarning("GameSock send failed: ", e.Message);
                    // Only the client is closed here. mClient, mStream and mState are left for the
                    // reading thread, whose read now fails, to clear.
                    try { mClient.Close(); } catch (Exception) { }
                    return false;
                }
            }
        }

        public string GetLocalAddress()
        {
            lock (mSendLock)
            {
                if (mClient != null && mClient.Client != null && mClient.Client.LocalEndPoint != null)
                    return mClient.Client.LocalEndPoint.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Raises, on the calling (main) thread, everything the connection queued before this call;
        /// what arrives while these are handled waits for the next call.
        /// </summary>
        public void ProcessMessage()
        {
            SockItem item;
            // The count is taken first so that a busy connection adding items cannot keep this
            // loop running within one frame.
            int count = mQueue.Count;
            while (count-- > 0 && mQueue.TryDequeue(out item))
            {
                // Stale items are still dequeued, so they are discarded rather than left in the
                // queue.
                if (item.Generation != mGeneration)
                    continue;
                if (item.IsSockEvent)
                {
                    RaiseSockEvent(item.Code, item.Args);
                }
                else if (mReceiver != null)
                {
                    mReceiver.Process(item.Code, item.Args);
                }
            }
        }

        private void RaiseSockEvent(int code, VarStore args)
        {
            if (mCallee != null)
            {
                // Any code other than on_connected or on_connect_fail maps to Closed. The callee
                // hears of the event before the callback registered for that code, and both
                // receive the same store.
                SockEventType type = code == NetEventCode.on_connected ? SockEventType.Connected
                    : code == NetEventCode.on_connect_fail ? SockEventType.ConnectFail : SockEventType.Closed;
                mCallee.OnSockEvent(type, args);
            }
            OnNetSystemEvent callBack;
            if (mCallbacks.TryGetValue(code, out callBack) && callBack != null)
            {
                callBack(args);
            }
        }
    }
}
