/*
 * Runs a line-based TCP exchange on its own background thread. Connect checks the address and
 * starts Run. Run connects, publishes the client and stream under mLock, raises the connected or
 * failed callback, then parses and hands on each line until the stream ends. Send writes from any
 * thread under the same lock. Disconnect closes the client, which ends the read on the socket
 * thread.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Civilization.Core.Var;
using Civilization.Launch.Helpers;

namespace ClientNet
{
    public delegate void TextSockEvent(TextSock sock);

    /// <summary>
    /// args is passed by ref, so a handler may replace the VarStore it was given.
    /// </summary>
    public delegate void TextSockReceive(TextSock sock, ref VarStore args);

    /// <summary>
    /// A text exchange with the gateway over TCP: each command and each answer is one UTF-8 line
    /// of words split by spaces. An answer is handed on as a VarStore, a word that reads as a
    /// whole number as an int and any other word as a string. The callbacks run on the socket's
    /// own thread, so their users only note what happened (NetGatewayConnect polls it).
    /// </summary>
    public class TextSock
    {
        private readonly TextSockEvent mOnConnected;
        private readonly TextSockEvent mOnConnectFailed;
        private readonly TextSockReceive mOnReceive;
        /// <summary>
        /// Guards mClient and mStream, which the socket thread sets and Send and Disconnect read or
        /// clear.
        /// </summary>
        private readonly object mLock = new object();
        private TcpClient mClient;
        private NetworkStream mStream;
        private string mAddress = string.Empty;
        /// <summary>
        /// Set by Disconnect so the read failure that closing causes is not logged as a warning.
        /// </summary>
        private bool mClosed;

        public TextSock(TextSockEvent onConnected, TextSockEvent onConnectFailed, TextSockReceive onReceive)
        {
            mOnConnected = onConnected;
            mOnConnectFailed = onConnectFailed;
            mOnReceive = onReceive;
        }

        /// <summary>
        /// Starts connecting and returns at once; false when the address cannot be used.
        /// </summary>
        public bool Connect(string addr, int port)
        {
            // Port must be in 1..65535. For example, port 0 or 70000 returns false and starts no
            // thread.
            if (string.IsNullOrEmpty(addr) || port <= 0 || port > 65535)
                return false;
            mAddress = addr + ":" + port;
            // Each call starts a new thread. Whether the connection succeeds is reported later
            // through the callbacks, not by this return value.
            Thread thread = new Thread(() => Run(addr, port));
            // A background thread does not keep the process alive while the connection is open.
            thread.IsBackground = true;
            thread.Name = "TextSock";
            thread.Start();
            return true;
        }

        private void Run(string addr, int port)
        {
            TcpClient client = new TcpClient();
            try
            {
                client.Connect(addr, port);
                lock (mLock)
                {
                    mClient = client;
                    mStream = client.GetStream();
                }
            }
            catch (Exception e)
            {
                LogHelper.LogWarning("TextSock connect ", mAddress, " failed: ", e.Message);
                // On failure the client is disposed and never stored, so mStream stays null and
                // Send returns false.
                client.Dispose();
                if (mOnConnectFailed != null)
                    mOnConnectFailed(this);
                return;
            }

            // Raised after the stream is published and outside the lock, so a handler may call
            // Send at once.
            if (mOnConnected != null)
                mOnConnected(this);

            try
            {
                StreamReader reader = new StreamReader(client.GetStream(), new UTF8Encoding(false));
                string line;
                // ReadLine returns null when the far end closes, which ends the loop and the
                // thread without a warning.
                while ((line = reader.ReadLine()) != null)
                {
                    VarStore args = Parse(line);
                    if (mOnReceive != null)
                        mOnReceive(this, ref args);
                }
            }
            catch (Exception e)
            {
                if (!mClosed)
                    LogHelper.LogWarning("TextSock read ", mAddress, " failed: ", e.Message);
            }
        }

        private static VarStore Parse(string line)
        {
            VarStore args = VarStore.CreateVarStore();
            // Runs of spaces yield no empty words. For example, "  ok  12 -3 " gives the words ok,
            // 12 and -3.
            string[] words = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < words.Length; i++)
            {
                int value;
                // With AllowLeadingSign and the invariant culture, "-3" and "+3" become ints,
                // while "3.0", "1,000" and values beyond the int range fail and stay strings.
                if (int.TryParse(words[i], System.Globalization.NumberStyles.AllowLeadingSign, System.Globalization.CultureInfo.InvariantCulture, out value))
                    args.AddInt(value);
                else
                    args.AddString(words[i]);
            }
            return args;
        }

        public bool Send(string command)
        {
            // The newline ends the command, since the exchange is one line per command.
            byte[] data = new UTF8Encoding(false).GetBytes(command + "\n");
            lock (mLock)
            {
                // Null before the connection is made and after Disconnect, so Send then returns
                // false without writing.
                if (mStream == null)
                    return false;
                try
                {
                    mStream.Write(data, 0, data.Length);
                    return true;
                }
                catch (Exception e)
                {
                    LogHelper.LogWarning("TextSock send ", mAddress, " failed: ", e.Message);
                    return false;
                }
            }
        }

        public void Disconnect()
        {
            lock (mLock)
            {
                mClosed = true;
                if (mClient != null)
                {
                    // Closing the client ends the blocked read in Run; mClosed, set just before,
                    // keeps that from being logged.
                    mClient.Close();
                    mClient = null;
                    mStream = null;
                }
            }
        }

        public override string ToString()
        {
            return "TextSock " + mAddress;
        }
    }
}
