// Stand-in for the game's server: the gateway and game listeners on 127.0.0.1 (see Program.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Civilization.Core.Var;
using ClientNet;

namespace GameServerStandIn
{
    /// <summary>
    /// Listens for the gateway's text exchange on the given port and for game sockets on a port of
    /// its own, which the gateway's answer names. Each game socket is a GameSession whose requests
    /// the ServerWorld answers.
    /// </summary>
    public class GameServer
    {
        private readonly string mServerName;
        private readonly string mMinVersion;
        private TcpListener mGateway;
        private TcpListener mGame;
        private readonly List<TcpClient> mClients = new List<TcpClient>();
        private volatile bool mStopped;

        public ServerWorld World { get; private set; }

        public int GatewayPort { get; private set; }

        public int GamePort { get; private set; }

        public ChatServer Chat { get; private set; }

        public GameServer(string serverName, string minVersion)
        {
            mServerName = serverName;
            mMinVersion = minVersion ?? string.Empty;
            Chat = new ChatServer();
            World = new ServerWorld(Chat);
        }

        /// <summary>
        /// gatewayPort 0 takes a free port; the game port is always a free one.
        /// </summary>
        public void Start(int gatewayPort)
        {
            mGateway = new TcpListener(IPAddress.Loopback, gatewayPort);
            mGateway.Start();
            GatewayPort = ((IPEndPoint)mGateway.LocalEndpoint).Port;
            mGame = new TcpListener(IPAddress.Loopback, 0);
            mGame.Start();
            GamePort = ((IPEndPoint)mGame.LocalEndpoint).Port;
            Chat.Start();
            StartThread("gateway-accept", () => Accept(mGateway.AcceptTcpClient, ServeGateway));
            StartThread("game-accept", () => Accept(mGame.AcceptTcpClient, ServeGame));
            StartThread("chat-accept", () => Accept(Chat.Accept, Chat.Serve));
        }

        public void Stop()
        {
            mStopped = true;
            mGateway.Stop();
            mGame.Stop();
            Chat.Stop();
            lock (mClients)
            {
                foreach (TcpClient client in mClients)
                {
                    client.Close();
                }
                mClients.Clear();
            }
        }

        private static void StartThread(string name, ThreadStart start)
        {
            Thread thread = new Thread(start);
            thread.IsBackground = true;
            thread.Name = name;
            thread.Start();
        }

        private void Accept(Func<TcpClient> accept, Action<TcpClient> serve)
        {
            while (!mStopped)
            {
                TcpClient client;
                try
                {
                    client = accept();
                }
                catch (Exception)
                {
                    return;
                }
                lock (mClients)
                {
                    mClients.Add(client);
                }
                StartThread("session", () =>
                {
                    try
                    {
                        serve(client);
                    }
                    catch (Exception e)
                    {
                        if (!mStopped)
                            Console.WriteLine("GameServer: session ended: " + e.Message);
                    }
                    finally
                    {
                        client.Close();
                        lock (mClients)
                        {
                            mClients.Remove(client);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// One command a line: "svrlist VERSION" is answered "svrlist NAME IP PORT BUSY" naming
        /// the game listener, or "version_error" for a client older than the lowest version let in.
        /// </summary>
        private void ServeGateway(TcpClient client)
        {
            NetworkStream stream = client.GetStream();
            StreamReader reader = new StreamReader(stream, new UTF8Encoding(false));
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;
                string answer;
                if (words[0] == "svrlist")
                {
                    string version = words.Length > 1 ? words[1] : string.Empty;
                    if (VersionAllowed(version))
                        answer = "svrlist " + mServerName + " 127.0.0.1 " + GamePort + " " + World.Busy;
                    else
                        answer = "version_error";
                }
                else
                {
                    answer = "unknown_command " + words[0];
                }
                byte[] data = new UTF8Encoding(false).GetBytes(answer + "\n");
                stream.Write(data, 0, data.Length);
            }
        }

        private bool VersionAllowed(string version)
        {
            if (string.IsNullOrEmpty(mMinVersion))
                return true;
            Version client;
            Version least;
            if (Version.TryParse(version, out client) && Version.TryParse(mMinVersion, out least))
                return client >= least;
            return false;
        }

        private void ServeGame(TcpClient client)
        {
            client.NoDelay = true;
            GameSession session = new GameSession(client.GetStream());
            World.Connected(session);
            try
            {
                while (true)
                {
                    int code;
                    VarStore args = NetMessage.Read(session.Stream, out code);
                    if (args == null)
                        break;
                    World.Handle(session, (GameSender.Request)code, args);
                }
            }
            finally
            {
                World.Disconnected(session);
            }
        }
    }

    /// <summary>
    /// One game socket: who logged in on it and which role plays on it.
    /// </summary>
    public class GameSession
    {
        private readonly object mWriteLock = new object();

        public NetworkStream Stream { get; private set; }

        public ServerAccount Account;

        public ServerRole Role;

        public GameSession(NetworkStream stream)
        {
            Stream = stream;
        }

        public void Send(int code, VarStore args)
        {
            lock (mWriteLock)
            {
                try
                {
                    NetMessage.Write(Stream, code, args);
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException)
                {
                    // A client that has gone hears nothing more; its own session ends as its socket
                    // closes, not the session whose request wrote to it.
                }
            }
        }
    }
}
